// Stand-in for a namespace of Syncfusion's PDF viewer package that the app imports without using a type
// from it; a namespace exists only with a type in it.
namespace Syncfusion.XForms.PdfViewer { internal static class NamespaceHolder { } }
