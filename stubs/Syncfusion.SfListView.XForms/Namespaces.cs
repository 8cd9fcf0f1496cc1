// Stand-in for namespaces of Syncfusion's list view and data source packages that the app imports
// without using a type from them; a namespace exists only with a type in it.
namespace Syncfusion.SfListView.XForms { internal static class NamespaceHolder { } }
namespace Syncfusion.ListView.XForms.Control.Helper { internal static class NamespaceHolder { } }
namespace Syncfusion.DataSource.Extensions { internal static class NamespaceHolder { } }
namespace Syncfusion.Data.Extensions { internal static class NamespaceHolder { } }
