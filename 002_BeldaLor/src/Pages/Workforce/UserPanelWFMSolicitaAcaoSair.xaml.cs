/*
 * Presents a popup view offering the choices for leaving the workforce panel: just close the
 * popup, leave the page, save, or discard pending items. The constructor receives the hosting
 * popup, the shared view model and the owner page, and the handlers act through these three. Every
 * handler closes the popup first. The save and discard handlers show the owner's full-page
 * activity indicator while the view model works.
 */
using BeldaLor.Helpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Workforce
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserPanelWFMSolicitaAcaoSair : ContentView
    {
        readonly PopUp.Popup Me;
        readonly UserPanelWFMViewModel ViewModel;
        readonly UserPanelWFM Owner;

        public UserPanelWFMSolicitaAcaoSair(PopUp.Popup pPopup, UserPanelWFMViewModel pViewModel, UserPanelWFM pOwner)
        {
            InitializeComponent();

            Me = pPopup;
            ViewModel = pViewModel;
            Owner = pOwner;
        }

        //EVENTOS DE NAVEGACAO
        private void ClosePopup_Tapped(object sender, System.EventArgs e)
        {
            Me.closePopup();
        }
        private void ClosePage_Tapped(object sender, System.EventArgs e)
        {
            Me.closePopup();
            // Pops the owner page without saving or discarding anything.
            Owner.Navigation.PopAsync();
        }

        //EVENTOS relacionados a Acao.
        private async void Save_Clicked(object sender, System.EventArgs e)
        {
            Me.closePopup();

            Owner.showOrHideFullPageActivityIndicator(true);
            try
            {
                // Salvar returns a success flag and an error message, and the message is only used
                // when the flag is false.
                var (rSucesso, rErrorMessage) = await ViewModel.Salvar();

                if (rSucesso)
                {
                    // The app rating dialog is passed as the toast's callback, so it is requested
                    // only after a successful save.
                    ScreenUtils.showOkToast(LocalizationExtension.getDisplayString("AdjustTimesheetRecordsOk"), 2000, async () =>
                    {
                        await App.showAppRatingDialog();
                    });
                }
                else { ScreenUtils.showException(rErrorMessage); }
            }
            finally
            {
                // Hiding the indicator in finally keeps it from staying up if Salvar throws.
                Owner.showOrHideFullPageActivityIndicator(false);
            }
        }
        private async void Descartar_Clicked(object sender, System.EventArgs e)
        {
            Me.closePopup();

            Owner.showOrHideFullPageActivityIndicator(true);
            try
            {
                // The page is popped only when the discard reports true; otherwise the user stays
                // on the page.
                if (await ViewModel.DescartaItensPendentes())
                {
                    await Owner.Navigation.PopAsync();
                }
            }
            finally
            {
                Owner.showOrHideFullPageActivityIndicator(false);
            }
        }


        // GETTERS E SETTERS
        public VisualElement getTitleElement()
        {
            // Returns the title label declared in the XAML.
            return lblTitulo;
        }
    }
}
