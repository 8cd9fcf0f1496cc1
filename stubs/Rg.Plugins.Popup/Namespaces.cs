// Stand-in for namespaces of Rg.Plugins.Popup that the app imports without using a type from
// them; a namespace exists only with a type in it.
namespace Rg.Plugins.Popup { internal static class NamespaceHolder { } }
namespace Rg.Plugins.Popup.Events { internal static class NamespaceHolder { } }
namespace Rg.Plugins.Popup.Extensions { internal static class NamespaceHolder { } }
