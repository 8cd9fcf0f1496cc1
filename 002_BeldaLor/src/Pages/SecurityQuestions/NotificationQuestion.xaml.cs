/*
 * A view shown inside a popup: its button closes that popup and opens a Questions page built from
 * the owning login's server context, and callers can get its title label.
 */
using BeldaLor.Pages.Login;
using BeldaLor.Pages.PopUp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.SecurityQuestions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationQuestion : ContentView
    {
        readonly Popup _Popup;
        readonly UserLogin _Owner;

        public NotificationQuestion(Popup pPopup, UserLogin pOwner)
        {
            this._Popup = pPopup;
            this._Owner = pOwner;
            InitializeComponent();
        }

        private void BtCadastrar_Clicked(object sender, System.EventArgs e)
        {
            // The popup is closed before the Questions page is pushed.
            this._Popup.closePopup();
            App.pushPage(new Questions(_Owner.serverContext), null);
        }


        /// <summary>
        /// Returns the title label declared in the XAML.
        /// </summary>
        public VisualElement getTitleElement()
        {
            return this.lblTitulo;
        }

    }
}
