using BeldaLor.Helpers;
using BeldaLor.Pages.Workforce;

namespace BeldaLor.Pages.Timesheet
{
    /// <summary>
    /// Menu entry 266, "Request day off": the work-schedule panel, where the day off is requested
    /// for the day picked on its calendar (UserPanelWFMSolicitarFolga_Passo1/2).
    /// </summary>
    public class RequestDayOff : UserPanelWFM
    {
        public RequestDayOff(string pSeverContext) : base(pSeverContext)
        {
            Title = LocalizationExtension.getDisplayString("RequestDayOff");
        }
    }
}
