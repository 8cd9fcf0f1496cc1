// Stand-in for Syncfusion's SfPdfViewer: a ContentView that keeps the bytes of the PDF given as
// InputFileStream, counts its pages (the "/Type /Page" objects) and shows "PDF document, N page(s)";
// while IsToolbarVisible, a "Save" button raises DocumentSaveInitiated with a copy of the document.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Syncfusion.SfPdfViewer.XForms
{
    public enum AnnotationMode { None }
    public enum ViewMode { Single, Vertical }

    public class DocumentSaveInitiatedEventArgs : EventArgs
    {
        public DocumentSaveInitiatedEventArgs(Stream saveStream) => SaveStream = saveStream;
        public Stream SaveStream { get; }
    }

    public class HandwrittenSignatureSettings
    {
        public bool FlattenSignatureOnSave { get; set; }
    }

    public class AnnotationSettings
    {
        public HandwrittenSignatureSettings HandwrittenSignature { get; } = new HandwrittenSignatureSettings();
    }

    public class SfPdfViewer : ContentView
    {
        public static readonly BindableProperty InputFileStreamProperty = BindableProperty.Create(nameof(InputFileStream), typeof(Stream), typeof(SfPdfViewer), null, propertyChanged: (b, o, n) => ((SfPdfViewer)b).Load((Stream)n));

        readonly Label info = new Label();
        readonly Button save = new Button { Text = "Save" };
        byte[] document;

        public SfPdfViewer()
        {
            // The save stream holds the loaded bytes unchanged, so annotations or filled form
            // fields are never written, unlike the Syncfusion viewer's save.
            save.Clicked += (s, e) => DocumentSaveInitiated?.Invoke(this, new DocumentSaveInitiatedEventArgs(new MemoryStream(document ?? new byte[0])));
            Content = new StackLayout { Children = { info, save } };
        }

        public Stream InputFileStream { get => (Stream)GetValue(InputFileStreamProperty); set => SetValue(InputFileStreamProperty, value); }
        public int PageCount { get; private set; }
        public bool IsToolbarVisible { get => save.IsVisible; set => save.IsVisible = value; }
        public AnnotationMode AnnotationMode { get; set; }
        public ViewMode ViewMode { get; set; }
        public bool EnableFormFilling { get; set; }
        public bool ShowPageNumber { get; set; }
        public double ZoomPercentage { get; set; }
        public AnnotationSettings AnnotationSettings { get; } = new AnnotationSettings();
        public event EventHandler<DocumentSaveInitiatedEventArgs> DocumentSaveInitiated;

        void Load(Stream stream)
        {
            document = null;
            if (stream != null)
            {
                if (stream.CanSeek) stream.Position = 0;
                var copy = new MemoryStream();
                stream.CopyTo(copy);
                if (stream.CanSeek) stream.Position = 0;
                document = copy.ToArray();
            }
            // Pages are counted by a text search of the raw bytes, so pages listed only inside
            // compressed object streams are not counted, whereas the Syncfusion viewer parses and
            // renders them.
            PageCount = document == null ? 0 : Regex.Matches(new string(document.Select(b => (char)b).ToArray()), @"/Type\s*/Page(?![A-Za-z])").Count;
            info.Text = document == null ? "" : $"PDF document, {PageCount} page(s)";
        }
    }
}
