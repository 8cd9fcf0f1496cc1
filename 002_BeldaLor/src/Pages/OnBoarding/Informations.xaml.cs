/*
 * Shows one onboarding group's informations in two lists that share the page: lstInformations,
 * filled when the page initializes, and lstDetails, filled when an item is tapped. Each call to
 * the onboarding service is awaited. Once it reports success, the page reads the result from one
 * of the service's properties (informationList or informationDetailsList). Only one list is
 * visible at a time. The back button, the video check on rotation and the tap handlers all look at
 * lstDetails.IsVisible to know which view is showing. idInformationGroup must be set before the
 * page initializes, because that is when the list request is sent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using PelneRix.RemoteComponents.OnBoarding;
using BeldaLor.Helpers;
using BeldaLor.Pages.OnBoarding.CustomCells;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.OnBoarding
{
    /// <summary>
    /// The informations of one onboarding group (opened from InformationsGroups). A team item opens
    /// InformationTeamMembers; any other item shows its details in place of the list, and back
    /// returns to the list.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Informations : ContentPageBase
    {
        /// <summary>
        /// Bound as the BindingContext; its infosList is replaced as a whole on each load, not
        /// edited in place.
        /// </summary>
        private InformationsViewModel _viewModel;
        private IOnBoardingService _onboarding;

        /// <summary>
        /// Read only by initList; if it is never set, 0 is sent to the service.
        /// </summary>
        public int idInformationGroup { get; set; }

        public Informations(string pSeverContext, IOnBoardingService pOnBoardingService) : base(pSeverContext)
        {
            _viewModel = new InformationsViewModel();
            _onboarding = pOnBoardingService;
            BindingContext = _viewModel;
            InitializeComponent();
            // Set after InitializeComponent, because lstDetails exists only once the XAML has been
            // loaded.
            lstDetails.ItemTemplate = new InfoDetailTemplateSelector();
        }

        protected override void internalFinalize(List<Task> pEndTasks)
        {
        }

        protected override bool internalInitialize()
        {
            // initList hides the indicator itself once the list has arrived.
            canHideActivityIndicatorAfterInitialize = false;
            // initList is async void and is not awaited, so this returns true before the list
            // arrives; the finally block in initList hides the indicator.
            initList();
            return true;
        }

        private async void initList()
        {
            // The finally block runs on success, on the early return after a failure, and on an
            // exception, so the indicator is hidden in every case.
            try
            {
                (bool success, string message) = await _onboarding.getInformationsList(idInformationGroup);
                // On failure the message is shown and infosList keeps whatever it held before.
                if (!success)
                {
                    ScreenUtils.showException(message);
                    return;
                }
                // Copies the service's list into a new ObservableCollection; assigning it replaces
                // the whole bound collection.
                _viewModel.infosList = new ObservableCollection<Information>(_onboarding.informationList);
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
            }
        }

        private async void informationItem_Tapped(object pSender, Syncfusion.ListView.XForms.ItemTappedEventArgs pE)
        {
            // Only record rows whose data is an Information go on; taps on any other row kind are
            // ignored.
            if (pE.ItemType != ItemType.Record || !(pE.ItemData is Information info))
                return;

            // Team items open their own page without fetching details or marking the item read.
            if (info.idInformationType == OnBoardingInfoType.odTeam)
            {
                App.pushPage(new InformationTeamMembers("", _onboarding) { Title = info.name });
                return;
            }

            try
            {
                // The indicator is shown only on this path; the team path above returns before it.
                showOrHideFullPageActivityIndicator(true);
                (bool success, string message) = await _onboarding.getInformationDetailsList(info.idInformation);
                if (!success)
                {
                    ScreenUtils.showException(message);
                    return;
                }
                // Must stay a List<InformationDetail>, because OnSizeAllocated casts ItemsSource
                // back to that type to find a video.
                lstDetails.ItemsSource = new List<InformationDetail>(_onboarding.informationDetailsList);
                // The lists are swapped only after a successful fetch, so a failure leaves the
                // informations list showing.
                lstInformations.IsVisible = false;
                lstDetails.IsVisible = true;

                // Opening the details is what marks the item as read (AM_ONBOARDING_SET_DADO_LIDO).
                if (info.isUnread && (await _onboarding.setEmployeeInformationStatus(info.idInformation, OnBoardingStatusType.osFinished)).successful)
                    info.onBoardingStatus = OnBoardingStatusType.osFinished;
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
            }
        }

        private async void detailItem_Tapped(object pSender, Xamarin.Forms.ItemTappedEventArgs pE)
        {
            lstDetails.SelectedItem = null;
            // Only file details act on a tap; text and video rows are ignored.
            if (!(pE.Item is InformationDetail detail) || detail.infoDetailsType != OnBoardingInfoDetailsType.oddFile)
                return;

            try
            {
                showOrHideFullPageActivityIndicator(true);
                (bool success, string message, byte[] data, string fileName, string _) = await _onboarding.getFileStream(detail.idInformationDetail);
                if (!success)
                {
                    ScreenUtils.showException(message);
                    return;
                }
                // The downloaded bytes reach the viewer as a MemoryStream, with the detail's text
                // as the page title.
                App.pushPage(new OnBoardingViewPDF("") { documentStream = new MemoryStream(data), fileName = fileName, Title = detail.text });
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
            }
        }

        /// <summary>
        /// Runs on every size change. For example, a width of 800 and a height of 400 while details
        /// show pushes the first video detail found. The CurrentPage check stops a second push
        /// while the landscape page is on top.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Turned to landscape while an item's video is shown: the video opens full screen
            // (OnBoardingWebviewLandscape pops itself when the phone is turned upright again).
            if (width > height && lstDetails.IsVisible && App.getNavigationPage()?.CurrentPage == this
                && (lstDetails.ItemsSource as List<InformationDetail>)?.Find(d => d.infoDetailsType == OnBoardingInfoDetailsType.oddVideo) is InformationDetail video)
                App.pushPage(new OnBoardingWebviewLandscape("", video.webViewSource));
        }

        protected override bool OnBackButtonPressed()
        {
            // While the informations list shows, back falls through to the default handling.
            if (!lstDetails.IsVisible)
                return base.OnBackButtonPressed();

            // Returning true consumes the press, so the page stays open. lstDetails keeps its
            // items, but hiding it stops the rotation check.
            lstDetails.IsVisible = false;
            lstInformations.IsVisible = true;
            return true;
        }

        /// <summary>
        /// One cell per detail kind: text, video or file.
        /// </summary>
        private class InfoDetailTemplateSelector : DataTemplateSelector
        {
            /// <summary>
            /// Each template is built once per selector and reused for every row.
            /// </summary>
            private readonly DataTemplate _text = new DataTemplate(typeof(InfoDetailTextViewCell));
            private readonly DataTemplate _video = new DataTemplate(typeof(InfoDetailVideoViewCell));
            private readonly DataTemplate _file = new DataTemplate(typeof(InfoDetailFileViewCell));

            protected override DataTemplate OnSelectTemplate(object pItem, BindableObject pContainer)
            {
                // A null item, or any item that is not an InformationDetail, makes the switch
                // value null, so it gets the text cell like every other kind.
                switch ((pItem as InformationDetail)?.infoDetailsType)
                {
                    case OnBoardingInfoDetailsType.oddVideo:
                        return _video;
                    case OnBoardingInfoDetailsType.oddFile:
                        return _file;
                    default:
                        return _text;
                }
            }
        }
    }
}
