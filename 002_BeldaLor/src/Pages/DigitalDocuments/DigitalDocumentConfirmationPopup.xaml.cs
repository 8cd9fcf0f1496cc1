/*
 * Popup content view whose XAML binds to its own public properties once initialize() makes the
 * view its binding context, and which hands callers its title label.
 */
using System.Windows.Input;
using BeldaLor.Helpers;
using BeldaLor.PlatformServices;
using Plugin.Multilingual;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.DigitalDocuments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DigitalDocumentConfirmationPopup : ContentView
    {
        private readonly PopUp.Popup _owner;
        /// <summary>
        /// These auto-properties raise no change notification, so assign them before calling
        /// initialize(); later changes won't reach the bindings.
        /// </summary>
        public string title { get; set; }
        public string text { get; set; }
        public byte[] headerPicture { get; set; }
        public string headerSymbol { get; set; }
        public ICommand closeCommand { get; set; }

        IBaseUrlService _baseUrlService = DependencyService.Get<IBaseUrlService>();

        public DigitalDocumentConfirmationPopup(PopUp.Popup pOwner)
        {
            _owner = pOwner;

            InitializeComponent();
        }

        public void initialize()
        {
            // From here on, the XAML bindings resolve against this instance's properties.
            BindingContext = this;
        }

        public VisualElement getTitleElement()
        {
            return lblTitulo;
        }
    }
}
