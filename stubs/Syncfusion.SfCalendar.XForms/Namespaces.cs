// Stand-in for namespaces that the app imports next to Syncfusion's calendar without using a type from
// them; a namespace exists only with a type in it.
namespace Syncfusion.SfCalendar.XForms.Popup { internal static class NamespaceHolder { } }
namespace Syncfusion.Windows.Controls.Calendar { internal static class NamespaceHolder { } }
