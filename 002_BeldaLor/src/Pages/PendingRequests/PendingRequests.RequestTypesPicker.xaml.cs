/*
 * Prepares the pending-requests page by reusing the shared view model's web view, then on the main
 * thread finding the list's scroll view, restoring the picker category and search text, and
 * hooking a category handler that runs once to size the dropdown and choose a starting category.
 */
using System;
using Xamarin.Forms;
using BeldaLor.CustomUIComponents.Inputs;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using BeldaLor.Services.BackgroundServices;
using BeldaLor.Helpers;
using BeldaLor.BaseModelFolder;
using BeldaLor.Ressource.Resource;
using XamarinUtils.Extensions;

namespace BeldaLor.Pages.PendingRequests
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class  PendingRequests : ContentPageBase
    {
        public PendingRequests()
        {
            // Assigned before InitializeComponent, so it is already set while the XAML is built.
            this.WebView = PendingRequestsViewModel.Current.WebView;
            InitializeComponent();
            this.InitView();
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }

        private void InitView()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (this.custompicker != null)
                {
                    // instantiat the scroll view to do the mysearch hide/show stuffs
                    this.MyScrollView = this.RecursiveFindingListScrollView(this.NotificationStackPanelView.GetType(), this.NotificationStackPanelView);
                    custompicker.Category = (RequestTypesList)custompicker.DefaultMenuIndex;
                    // Attached after the initial category assignment, so that assignment is not
                    // handled here.
                    custompicker.CategoryChanged += SetDefaultSelection;
                    this.mySearchBar.SearchText = PendingRequestsViewModel.Current.SearchText;
                    this.OnPropertyChanged(nameof(this.mySearchBar));
                }
            });
        }

        private void SetDefaultSelection(object sender, EventArgs e)
        {
            if (custompicker != null)
            {
                // Unsubscribing first makes this run once and keeps the Category assignment below
                // from re-entering it.
                custompicker.CategoryChanged -= this.SetDefaultSelection;
                custompicker.SetDropDownImageWidth(this.Width);
                // Managers start on the manager-validated category, and any other IsManager value
                // starts on all.
                custompicker.Category = custompicker.IsManager == true ? custompicker.OrderCategories.Find(i => i.Title == "Validated_by_my_manager") : custompicker.OrderCategories.Find(i => i.Title == "all");
            }
        }
    }
}
