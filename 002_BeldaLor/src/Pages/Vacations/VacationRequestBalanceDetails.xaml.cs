/*
 * Popup content showing a vacation request's balance: the owning popup is kept at construction,
 * initialize binds the view model, and tapping close asks that owner to close the popup.
 */
using System;

using BeldaLor.Pages.PopUp;

using Xamarin.Forms;

namespace BeldaLor.Pages.Vacations
{
    public partial class VacationRequestBalanceDetails : ContentView
    {
        private readonly global::BeldaLor.Pages.PopUp.Popup _owner;

        public VacationRequestBalanceDetails(BeldaLor.Pages.PopUp.Popup pOwner)
        {
            _owner = pOwner;
            InitializeComponent();
        }

        public void initialize(VacationRequestViewModel pViewModel)
        {
            // The XAML bindings read from this view model once it is set.
            BindingContext = pViewModel;
        }

        private void Close_Tapped(object pSender, EventArgs pE)
        {
            _owner.closePopup();
        }

        public VisualElement getTitleElement()
        {
            return lblTitulo;
        }
    }
}
