/*
 * Runs a change-password form inside a popup: the new password is typed twice, and the caller-set
 * TenantName, Username, current Password and Captcha are sent with it through
 * App.client.changePassword. While the request runs, the owning Popup is hidden and the view
 * model's full-page activity indicator is shown. On success the session logs in again with the new
 * password; on failure or an exception the popup and form come back.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaLor.Helpers;
using BeldaLor.Pages.Login;
using BeldaLor.Pages.PopUp;

namespace BeldaLor.Pages.Password
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePassword : ContentView
    {

        private UserLogin _viewModel;
        private Popup _popupOwner = null;

        public string Username { get; set; }

        public string Password { get; set; }

        public string TenantName { get; set; }

        public string Captcha { get; set; }

        public ChangePassword(Popup pPopupOwner, UserLogin pViewModel)
        {
            _viewModel = pViewModel;
            _popupOwner = pPopupOwner;
            Captcha = string.Empty;
            InitializeComponent();
        }

        async void submit_Clicked(object pSender, System.EventArgs pE)
        {
            // Null field texts count as empty here, so two blank fields match and the request is
            // still sent.
            if ((newPassword.Text ?? string.Empty).Equals(newPasswordConfirmation.Text ?? string.Empty))
            {
                _popupOwner.IsVisible = false;
                _viewModel.showOrHideFullPageActivityIndicator(true);

                try
                {
                    (bool operation_worked, string exceptionMessage) = await App.client.changePassword(TenantName, Username, Password, Captcha, newPassword.Text, newPasswordConfirmation.Text);

                    if (operation_worked)
                    {
                        // The view model's stored password is replaced before doLogin(false) runs,
                        // so the stored credentials and the server agree.
                        _viewModel.ViewModel.userPassword = newPassword.Text;
                        _viewModel.doLogin(false);
                        // The cancel handler is reused here to close the owning popup once the
                        // change has succeeded.
                        cancel_Clicked(pSender, pE);
                    }
                    else
                    {
                        _popupOwner.IsVisible = true;
                        _viewModel.showOrHideFullPageActivityIndicator(false);
                        ScreenUtils.showException(exceptionMessage);
                    }
                }
                catch
                {
                    _popupOwner.IsVisible = true;
                    _viewModel.showOrHideFullPageActivityIndicator(false);
                }
            }
            else
            {
                ScreenUtils.showException("PasswordsNotMatch".getDisplayString());
            }
        }

        void cancel_Clicked(object pSender, System.EventArgs pE)
        {
            // The null-conditional call does nothing when the view has no popup owner.
            _popupOwner?.closePopup();
        }
        public VisualElement getTitleElement()
        {
            return lblTitulo;
        }
    }
}
