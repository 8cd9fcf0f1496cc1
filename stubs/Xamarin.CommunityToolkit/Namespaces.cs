// Stand-in for namespaces of Xamarin.CommunityToolkit that the app imports without using a type
// from them; a namespace exists only with a type in it.
namespace Xamarin.CommunityToolkit.Extensions { internal static class NamespaceHolder { } }
namespace Xamarin.CommunityToolkit.UI.Views { internal static class NamespaceHolder { } }
namespace Xamarin.CommunityToolkit.UI.Views.Options { internal static class NamespaceHolder { } }
namespace Xamarin.CommunityToolkit.Behaviors { internal static class NamespaceHolder { } }
