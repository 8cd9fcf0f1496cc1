namespace BeldaLor.PlatformServices
{
    /// <summary>
    /// Plain data holder for the about screen; every value starts null.
    /// </summary>
    public class AboutThisAppInfo
    {
        public string appName { get; set; }

        public string appSubtitle { get; set; }

        public string companyName { get; set; }

        public string copyright { get; set; }

        public string version { get; set; }

        public string sha { get; set; }

        public string buildInfo { get; set; }

        public AboutThisAppInfo()
        {
        }
    }
}
