using System;
using System.Windows.Input;
using BeldaLor.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.MessageBoard
{
    /// <summary>
    /// One notice of the board, opened in a popup: its picture, title, date and text, and the
    /// button that confirms reading it or opens what it links to.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageBoardPopUp : ContentView
    {
        private readonly PopUp.Popup _popup;

        public string text { get; set; }
        public string title { get; set; }
        public byte[] headerPicture { get; set; }
        public bool showSendReceipt { get; set; }
        public DateTime postDate { get; set; }
        public string textButtonCommandMessageBoardPopUp { get; set; }
        public ICommand sendReceiptCommand { get; set; }
        public string closeText => LocalizationExtension.getDisplayString("Close");

        public MessageBoardPopUp(PopUp.Popup pPopup)
        {
            _popup = pPopup;
            InitializeComponent();
        }

        // The properties are set after construction, so they are bound once they are all known.
        public void initialize()
        {
            BindingContext = this;
        }

        private void close_Clicked(object pSender, EventArgs pE)
        {
            _popup.closePopup();
        }
    }
}
