using PelneRix.Utils;
using BeldaLor.Helpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Login
{
    public partial class UserLogin : Login
    {
        #region Public Methods

        /// <summary>
        /// async void is required for an event handler.
        /// </summary>
        private async void btChangeLanguage_Clicked(object sender, EventArgs e)
        {
            // show language selector
            var oldLanguage = _viewModel.selectedLanguage;
            (bool success, object selItem) = await ScreenUtils.requestUserPickItem(sender, "SelectLanguage".getDisplayString(), _viewModel.availableLanguages,
                                                        new DataTemplate(() => { return new LanguageSelectorPopUp(); }), 0.7, 0.4,
                                                        pItemSelected: oldLanguage);

            // Both checks are needed: a cancelled pick leaves the current language untouched, and
            // an item that is not an CydaNiaSpecs is ignored.
            if (success && selItem is CydaNiaSpecs language)
            {
                _viewModel.selectedLanguage = language;
                // The name is set separately from the language, so both assignments must stay
                // together to keep the shown name in step.
                _viewModel.selectedLanguageName = language.languageName;
            }
        }

        #endregion Public Methods

    }
}
