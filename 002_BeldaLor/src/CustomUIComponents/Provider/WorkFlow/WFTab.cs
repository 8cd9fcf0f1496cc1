namespace BeldaLor.Models.WF
{
    // The binding context of a tab row that WFInspector.OpenMenu sends with the "selectedTab"
    // message; no caller reads a member of it.
    public class WFTab
    {
    }
}
