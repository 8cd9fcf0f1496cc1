/*
 * Defines a password-reset view that sits inside a popup. It binds to its own view model and
 * passes the reset command through to it. It fills the email label with any extra field types and
 * closes the owning popup on cancel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using BeldaLor.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Password
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPassword : ContentView
    {
        private ForgotPasswordViewModel _viewModel;
        private PopUp.Popup _popupOwner;

        /// <summary>
        /// Reads and writes go straight to the view model created in the constructor.
        /// </summary>
        public ICommand resetPassowrdCommand
        {
            get { return _viewModel.resetPassowrdCommand; }
            set { _viewModel.resetPassowrdCommand = value; }
        }

        public ForgotPassword(PopUp.Popup pPopupOwner, List<string> addTypes)
        {
            _popupOwner = pPopupOwner;

            _viewModel = new ForgotPasswordViewModel();

            InitializeComponent();

            BindingContext = _viewModel;

            string addResetFieldTypes = "";
            if (addTypes != null)
            {
                // Each type adds a space, the connector display string, a space and the type. For
                // example, ["phone"] gives " <connector> phone".
                addTypes.ForEach(s => addResetFieldTypes += " " + "AdditionalForgotFieldTypesConnector".getDisplayString() + " " + s);
            }
            // The label's XAML text acts as the format string. With null or empty addTypes, an
            // empty string fills its placeholder.
            emailLabel.Text = string.Format(emailLabel.Text, addResetFieldTypes);
        }

        void cancel_Clicked(System.Object pSender, System.EventArgs pE)
        {
            // A null popup owner makes cancel do nothing.
            _popupOwner?.closePopup();
        }

        public VisualElement getTitleElement()
        {
            return lblTitle;
        }
    }
}
