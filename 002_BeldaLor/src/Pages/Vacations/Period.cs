namespace BeldaLor.Pages.Vacations
{
    /// <summary>
    /// One presented vacation period, its dates as text in the vacation date format; read by
    /// VacationRequest.CalendarRange.
    /// </summary>
    public class Period
    {
        public string StartDate { get; set; }
        public string EndDate { get; set; }
    }
}
