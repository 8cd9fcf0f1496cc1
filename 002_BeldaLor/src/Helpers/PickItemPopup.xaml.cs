/*
 * Shows a list inside a Popup so the user can pick one item, and reports the outcome through the
 * tsc task. The constructor stores the title, source, templates and initial selection through
 * properties that raise change notifications. Tapping a record row stores that item in
 * itemSelected and completes the task with true. When the popup's onPopupClose event fires before
 * any pick, the task completes with false. As rows appear, the row equal to itemSelected gets the
 * localized selected-state accessibility text and every other row gets an empty one.
 */
using System;
using System.Threading.Tasks;
using BeldaLor.Pages.PopUp;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Effects;
using BeldaLor.CustomUIComponents.Inputs;
using PelneRix.Utils;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace BeldaLor.Helpers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickItemPopup : ContentView
    {

        private Popup _popup;
        public Popup mPopup => _popup;

        private string _title;
        private object _itemsSource;
        private DataTemplate _itemTemplate;
        private DataTemplate _headerTemplate;
        private DataTemplate _footerTemplate;
        private object _itemSelected;

        /// <summary>
        /// Awaiters read true when an item was picked and false when the popup closed without a
        /// pick; the task is completed once and keeps that first result.
        /// </summary>
        public TaskCompletionSource<bool> tsc { get; }

        public PickItemPopup(Popup pPopup, string pTitle, object pItemsSource, DataTemplate pItemTemplate,
                             DataTemplate pHeaderTemplate, DataTemplate pFooterTemplate, object pItemSelected = null)
        {
            tsc = new TaskCompletionSource<bool>();
            this.InitializeComponent();

            _popup = pPopup;
            title = pTitle;
            itemsSource = pItemsSource;
            headerTemplate = pHeaderTemplate;
            itemTemplate = pItemTemplate;
            footerTemplate = pFooterTemplate;
            // The handler is attached before itemSelected is assigned, and it compares each
            // appearing row against whatever itemSelected holds at that moment.
            lvItems.ItemAppearing += LvItems_ItemAppearing;

            itemSelected = pItemSelected;

            _popup.onPopupClose += (sender, args) =>
            {
                // SetResult throws on a task that already has a result, so this check keeps an
                // earlier true from a tap in place.
                if (this.tsc.Task.Status != TaskStatus.RanToCompletion)
                {
                    this.tsc.SetResult(false);
                }
            };

        }

        public string title
        {
            get { return _title; }
            set { _title = value; OnPropertyChanged(); }
        }

        public object itemsSource
        {
            get { return _itemsSource; }
            set { _itemsSource = value; OnPropertyChanged(); }
        }

        public DataTemplate itemTemplate
        {
            get { return _itemTemplate; }
            set { _itemTemplate = value; OnPropertyChanged(); }
        }

        public DataTemplate headerTemplate
        {
            get { return _headerTemplate; }
            set { _headerTemplate = value; OnPropertyChanged(); }
        }

        public DataTemplate footerTemplate
        {
            get { return _footerTemplate; }
            set { _footerTemplate = value; OnPropertyChanged(); }
        }

        public object itemSelected
        {
            get { return _itemSelected; }
            set { _itemSelected = value; OnPropertyChanged(); }
        }

        private void btnCloseTapped(object pSender, System.EventArgs pE)
        {
            // No result is set here; the task is completed only by a row tap or by the
            // onPopupClose handler.
            _popup.closePopup();
        }

        /// <summary>
        /// Only Record rows select; header, footer and group rows are ignored. A second tap before
        /// the popup closes changes the selection but leaves the completed task as it is.
        /// </summary>
        private void lvItemTapped(object pSender, ItemTappedEventArgs pE)
        {
            if (pE.ItemType == ItemType.Record)
            {
                itemSelected = pE.ItemData;
                this.tsc.TrySetResult(true);
            }
        }

        private void LvItems_ItemAppearing(object sender, ItemAppearingEventArgs e)
        {
            // When itemSelected is null, Equals returns false, so the row's selected text is
            // cleared.
            if (e.ItemData.Equals(itemSelected))
            {                
                (e.ItemData as AccessibilityTextList).accessibilitySelectedText = LocalizationExtension.getDisplayString("SelectedState");
                return;
            }                                                            
            (e.ItemData as AccessibilityTextList).accessibilitySelectedText = String.Empty;
        }

        public VisualElement getTitleElement()
        {
            return this.lblTitle;
        }

    }
}
