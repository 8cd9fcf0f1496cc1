/*
 * Runs the home page that shows a list of board messages from a remote service, a set of shortcut
 * tiles and a chat-bot icon. After internalInitialize raises a flag, the next appearance loads the
 * service, fills the view model's timesheet summary and binds the list to the service's record
 * buffer. Every appearance then recomputes tile visibility from access flags and stored
 * preferences and lays the tiles out. Tapping a message opens a popup whose button can open a
 * linked report or web link and send a reading receipt, and swiping a message can also send a
 * receipt.
 */
using System;
using System.Threading.Tasks;
using PelneRix.BufferRecord;
using PelneRix.RemoteComponents.MessageBoard;
using PelneRix.RemoteComponents.WorkArea;
using PelneRix.Utils;
using BeldaLor.Helpers;
using BeldaLor.Pages.ChatBot;
using BeldaLor.Pages.DigitalDocuments;
using BeldaLor.Pages.PopUp;
using BeldaLor.Pages.Report;
using Syncfusion.ListView.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using Newtonsoft.Json;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;
using SwipeStartedEventArgs = Syncfusion.ListView.XForms.SwipeStartedEventArgs;

namespace BeldaLor.Pages.MessageBoard {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageBoard : ContentPageBase {
        /// <summary>
        /// Built from the same messageBoard instance, so the view model and this page read one
        /// service state.
        /// </summary>
        readonly MessageBoardViewModel _viewModel;
        /// <summary>
        /// Blocks re-entry into the item-tapped handler while one tap is being handled; always
        /// cleared in its finally block.
        /// </summary>
        bool _itemTapped;
        /// <summary>
        /// Holds the last link opened from a message.
        /// </summary>
        Uri _uri;
        /// <summary>
        /// Set by internalInitialize and cleared by the first appearance after it, so only that
        /// appearance reloads the service and rebinds the list.
        /// </summary>
        bool _initializedDashboards;

        /// <summary>
        /// Exposes sendReceipt as a Command that takes one message record.
        /// </summary>
        public Command<DictionaryWrapper> sendReceiptCommand { get; }

        /// <summary>
        /// Property initializers run before the constructor body, so this service already exists
        /// when the view model is built from it.
        /// </summary>
        protected IMessageBoardService messageBoard { get; } = new MessageBoardRemote(
            App.client,
            "QueryDashboardProvider", "",
            App.employeeWorkArea
        );

        public MessageBoard(
            string pServerContext
        ) : base(
            pServerContext
        ) {
            // The command and view model are created before InitializeComponent, and the view
            // model is set as BindingContext once the XAML elements exist.
            sendReceiptCommand = new Command<DictionaryWrapper>(sendReceipt);
            _viewModel = new MessageBoardViewModel(messageBoard);
            InitializeComponent();
            BindingContext = _viewModel;
            configureScreen();
        }

        /// <summary>
        /// Parameterless form passes an empty server context to the main constructor.
        /// </summary>
        public MessageBoard(
        ) : this(
            string.Empty
        ) {
        }

        protected override bool internalInitialize(
        ) {
            // Keeps the full-page activity indicator up after base initialization, because loading
            // continues on appearance and initDashboards hides it in its finally block.
            canHideActivityIndicatorAfterInitialize = false;
            _initializedDashboards = true;
            return true;
        }

        /// <summary>
        /// Loads the remote service and fills the timesheet summary fields of the view model;
        /// errors are shown, never thrown, and the busy states are cleared on every path.
        /// </summary>
        async Task initDashboards() {
            try {
                lstMessageBoard.IsBusy = true;
                (bool lSuccess, string lErrorDescription) = await messageBoard.initialize().ConfigureAwait(true);
                // On failure, returns early, but the finally block still clears the list busy
                // state and the page indicator.
                if (!lSuccess) {
                    ScreenUtils.showException(lErrorDescription);
                    return;
                }

                // The sign and value fields drive the summary text, icon and color below.
                string lSinalQdtWeekHours     = messageBoard.timesheetPortletSummary.fieldAsString["sinal"];
                string lDshValueeekHours      = messageBoard.timesheetPortletSummary.fieldAsString["value"];
                // A month of "may" and a year of 2024 give "MAY / 2024"; a year of 0 hides this
                // label.
                _viewModel.month_year         = $"{messageBoard.timesheetPortletSummary.fieldAsString["month"].ToUpper()} / {messageBoard.timesheetPortletSummary.fieldAsInt["year"]}";
                _viewModel.month_year_visible = messageBoard.timesheetPortletSummary.fieldAsInt["year"] != 0;

                // The summary tile needs all four: the user is not a manager, the work area has
                // the timesheet object, the service marks it visible, and App.GetMarcaPonto
                // returns true.
                _viewModel.hasTimesheeetSummaryPortletAccess =
                    !App.client.isManager &&
                    App.employeeWorkArea.locateObject(ObjectsConstants.TIMESHEET) != null &&
                    messageBoard.timesheetPortletSummary.fieldAsBool["isVisible"] &&
                    App.GetMarcaPonto();

                _viewModel.timesheetSummaryValue = lDshValueeekHours;
                // A value of exactly "00:00" gets no sign icon and black text; any other value
                // uses the sign: "+" picks the first glyph and green, every other sign the second
                // glyph and red.
                if (!lDshValueeekHours.Equals("00:00")) {
                    _viewModel.timesheetSummarySinal = lSinalQdtWeekHours == "+" ? "\uF067" : "\uF068";
                    // Xamarin.Forms Color is cast explicitly to System.Drawing.Color, the type the
                    // view model property takes.
                    _viewModel.timesheetSummaryColor = (System.Drawing.Color) (lSinalQdtWeekHours == "+"
                        ? Color.FromHex("#668F20")
                        : Color.FromHex("#D66666"));
                    // The raw sign is kept for the accessibility text, since the glyph alone
                    // carries no spoken meaning.
                    _viewModel.timesheetSumarySinalForAccessibility = lSinalQdtWeekHours;
                }
                else {
                    _viewModel.timesheetSummarySinal = "";
                    _viewModel.timesheetSummaryColor = (System.Drawing.Color) Color.Black;
                    _viewModel.timesheetSumarySinalForAccessibility = "";
                }

                // Places the chat-bot icon at 72% of the page width and 73% of its height with a
                // fixed 100 by 100 size; a 400 by 800 page puts it at 288, 584.
                AbsoluteLayout.SetLayoutBounds(iconChatBot, new Rectangle(Application.Current.MainPage.Width * 0.72, Application.Current.MainPage.Height * 0.73, 100, 100));
            }
            catch (Exception e) {
                ScreenUtils.showException(e);
            }
            finally {
                lstMessageBoard.IsBusy = false;
                showOrHideFullPageActivityIndicator(false);
            }
        }

        /// <summary>
        /// Adds the service shutdown task to the caller's list only when the service finished
        /// initializing, so the caller can await every page's shutdown together.
        /// </summary>
        protected override void internalFinalize(
            List<Task> pEndTasks
        ) {
            if (messageBoard.initialized) {
                pEndTasks.Add(messageBoard.terminate());
            }
        }

        void configureScreen(
        ) {
            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// Sends a reading receipt for one message record; async void, so callers cannot await it
        /// and its result reaches the user only through a toast or an error.
        /// </summary>
        async void sendReceipt(
            DictionaryWrapper pItem
        ) {
            // The record's id must be an int; an id below 0 skips the remote call entirely.
            int lCdiMural = (int) pItem["cdiMural"];

            // Closes any open swipe on the list before the request, so the swiped row snaps back
            // whatever the outcome.
            lstMessageBoard.ResetSwipe(false);

            if (lCdiMural > -1) {
                (bool lSuccess, string lErrorDescription) = await messageBoard.sendMessageReadingReceipt(lCdiMural, true);
                if (lSuccess) {
                    // Waits 350 ms, then shows a 2-second confirmation toast with a callback that
                    // opens the app rating dialog.
                    await Task.Delay(350);
                    ScreenUtils.showOkToast(
                        LocalizationExtension.getDisplayString("ReceiptSent"),
                        2000,
                        async () => { await App.showAppRatingDialog(); }
                    );
                }
                else {
                    ScreenUtils.showException(lErrorDescription);
                }
            }
        }

        /// <summary>
        /// Opens a popup with the tapped message's full content and its action button.
        /// </summary>
        private void lstMessageBoard_ItemTapped(
            object pSender,
            ItemTappedEventArgs pE
        ) {
            // Only record rows open a popup; group headers, headers and footers are ignored, as
            // are taps arriving while one is still being handled.
            if (_itemTapped || pE.ItemType != ItemType.Record) {
                return;
            }

            _itemTapped = true;

            showOrHideFullPageActivityIndicator(true);

            Pages.PopUp.Popup lPopup = null;
            try {
                // The popup covers 95% of the page width and 85% of its height and closes when its
                // background is tapped.
                lPopup = new Pages.PopUp.Popup(pSender) {
                    CloseWhenBackgroundIsClicked = true,
                    WidthRequest = Application.Current.MainPage.Width * 0.95,
                    HeightRequest = Application.Current.MainPage.Height * 0.85,
                    animationDuration = 300,
                    animationType = PopupAnimationType.patSlideFromBottom
                };

                DictionaryWrapper lMessageInfo = pE.ItemData as DictionaryWrapper;

                // The content is built lazily by the template and captures this popup and message,
                // so its button can close the right popup.
                lPopup.contentTemplate = new DataTemplate(() => {
                    MessageBoardPopUp lPopupContent = new MessageBoardPopUp(lPopup) {
                        text = lMessageInfo["dssHtmlTextMural"].ToString(),
                        title = lMessageInfo["dssMuralAviso"].ToString(),
                        headerPicture = (byte[]) lMessageInfo["dsbFoto"],
                        showSendReceipt = showSpecialButtonSendReceipt(lMessageInfo),
                        postDate = (DateTime) lMessageInfo["dtdExibicaoInicio"],
                        textButtonCommandMessageBoardPopUp = getTextButtonCommand(lMessageInfo),
                        sendReceiptCommand = new Command(() => {
                            // The popup is closed first, then any linked report or link is run,
                            // and a receipt is sent only when the message asks for one.
                            lPopup.closePopup();
                            processSpecialNoticeBoard(lMessageInfo);
                            if ((bool) lMessageInfo["oplReciboLeitura"]){
                                sendReceipt(lMessageInfo);
                            }
                        })
                    };
                    // initialize runs after all properties are set, so the content is built from
                    // the final values.
                    lPopupContent.initialize();
                    return lPopupContent;
                });

                lPopup.showPopup();
            }
            finally {
                _itemTapped = false;
                showOrHideFullPageActivityIndicator(false);
            }
        }

        private void lstMessageBoard_SwipeStarted(
            object pSender,
            SwipeStartedEventArgs pE
        ) {
            // A swipe can start only on messages whose reading-receipt flag is true; all others
            // are cancelled here.
            pE.Cancel = !(bool) (pE.ItemData as DictionaryWrapper)["oplReciboLeitura"];
        }

        /// <summary>
        /// This handler and the ones below open one module each by its object constant through the
        /// main application page.
        /// </summary>
        private void pendingRequestsTapped(
            object pSender,
            EventArgs pE
        ) {
            App.mainApplicationPage.openPage(ObjectsConstants.PENDINGS_REQUESTS);
        }

        private void compTimeTapped(
            object pSender,
            EventArgs pE
        ) {
            App.mainApplicationPage.openPage(ObjectsConstants.TIMESHEET);
        }
        private void virtualClockInOutTapped(
        object pSender,
            EventArgs pE
        ) {
            App.mainApplicationPage.openPage(ObjectsConstants.VIRTUAL_CLOCK_IN_OUT);
        }

        private void reportsTapped(
            object pSender,
            EventArgs pE
        ) {
            App.mainApplicationPage.openPage(ObjectsConstants.REPORT_EXECUTOR);
        }

        private void dashboardsTapped(
            object pSender,
            EventArgs pE
        ) {
            App.mainApplicationPage.openPage(ObjectsConstants.DASHBOARDS);
        }

        private void onboardingTapped(
            object pSender,
            EventArgs pE
        ) {
            App.mainApplicationPage.openPage(ObjectsConstants.ONBOARDING);
        }

        private void signaturesTapped(
           object pSender,
           EventArgs pE
        ) {
            // Documents are pushed as a new page with this page's server context instead of going
            // through openPage.
            App.pushPage(new DigitalDocuments.DigitalDocumentList(serverContext));
        }

        /// <summary>
        /// Runs on every appearance: the service loads only when the flag is set, but tile
        /// visibility and layout are redone each time so preference changes show on return.
        /// </summary>
        private async void messageBoard_onAppearing(
            object pSender,
            EventArgs pE
        ) {

            if (_initializedDashboards) {
                await initDashboards();
            }

            setPortletVisibility();
            adjustPortletPosition();

            //** REFRESH **//
            if (_initializedDashboards) {
                // The list is bound to the service buffer and refreshed only after a load, then
                // the flag is cleared so later appearances skip both.
                lstMessageBoard.ItemsSource = messageBoard.recordsBuffer.bindingSource;
                lstMessageBoard.RefreshListViewItem(-1, -1, true);
                _initializedDashboards = false;
            }
        }

        /// <summary>
        /// Opens a message's link outside the app; any failure, including an unparsable address, is
        /// shown as an error.
        /// </summary>
        private async void runWebsiteUsingNoticeBoard(
            string pUrl
        ) {
            try {
                // Prefix with https:// if required
                if (!pUrl.Contains("://")) {
                    pUrl = "https://" + pUrl;
                }

                _uri = new Uri(pUrl);

                // iOS opens the address through Launcher only when CanOpenAsync allows it; other
                // platforms use the system-preferred browser.
                if (Device.RuntimePlatform == Device.iOS) {
                    if (await Launcher.CanOpenAsync(_uri)) {
                        await Launcher.OpenAsync(_uri);
                    }
                } else {
                    await Xamarin.Essentials.Browser.OpenAsync(_uri, BrowserLaunchMode.SystemPreferred);
                }
            }
            catch (Exception e) {
                ScreenUtils.showException(e);
            }
        }

        /// <summary>
        /// Opens the report list for a report id only if the user's work area holds a report object
        /// whose parameter parses to that id.
        /// </summary>
        private async void runReportUsingNoticeBoard(
            int pIdReport
        ) {
            List<int> lReportList = new List<int>();
            foreach (WorkAreaChildren lChild in App.employeeWorkArea.children) {
                foreach (ObjectAllowed lObject in lChild.objects) {
                    if (lObject.isReport) {
                        if (int.TryParse(lObject.parameter, out int lObjReportValue)) {
                            if (lObjReportValue == pIdReport) {
                                lReportList.Add(lObjReportValue);
                                // Break leaves only the inner loop, so each work-area child can
                                // add at most one match; only whether any match exists is used.
                                break;
                            }
                        }
                    }
                }
            }

            if (lReportList.Count > 0) {
                App.pushPage(new ReportList(App.employeeWorkArea) {
                    Title = LocalizationExtension.getDisplayString("ReportsMenuTitle"),
                    idReportExecutorMessageBoard = pIdReport,
                    callMessageBoard = true
                });
            }
            else {
                // With no matching report, the user gets a warning instead of the report list.
                await DisplayAlert(
                    LocalizationExtension.getDisplayString("Warning"),
                    LocalizationExtension.getDisplayString("NoAccessToRunReport"),
                    LocalizationExtension.getDisplayString("Close")
                );
            }
        }

        /// <summary>
        /// A message linked to the report executor or carrying a non-empty link gets the proceed
        /// label; any other message gets the send-receipt label.
        /// </summary>
        string getTextButtonCommand(
            DictionaryWrapper pMessageInfo
        ) {

            if (Convert.ToInt32(pMessageInfo["cdiObjetoLinkado"]) == ObjectsConstants.REPORT_EXECUTOR || pMessageInfo["dssLink"].ToString() != "") {
                return LocalizationExtension.getDisplayString("ProceedTextButton");
            }

            return LocalizationExtension.getDisplayString("SendReadingReceipt");
        }

        /// <summary>
        /// Runs both actions when a message has a linked report and a link.
        /// </summary>
        void processSpecialNoticeBoard(
            DictionaryWrapper pMessageInfo
        ) {
            if (Convert.ToInt32(pMessageInfo["cdiObjetoLinkado"]) == ObjectsConstants.REPORT_EXECUTOR) {
                // The generic parameter must convert to an int; it becomes the report id that
                // runReportUsingNoticeBoard searches for.
                runReportUsingNoticeBoard(Convert.ToInt32(pMessageInfo["cosParametroGenerico"].ToString()));
            }

            if (pMessageInfo["dssLink"].ToString() != "") {
                runWebsiteUsingNoticeBoard(pMessageInfo["dssLink"].ToString());
            }
        }

        /// <summary>
        /// The popup button appears when the message has a linked report, a link or a receipt
        /// request.
        /// </summary>
        bool showSpecialButtonSendReceipt(
            DictionaryWrapper pMessageInfo
        ) {
            return
                Convert.ToInt32(pMessageInfo["cdiObjetoLinkado"]) == ObjectsConstants.REPORT_EXECUTOR
                || pMessageInfo["dssLink"].ToString() != ""
                || (bool) pMessageInfo["oplReciboLeitura"];
        }

        /// <summary>
        /// Recomputed from the current main page size on every read, at 80% of its height.
        /// </summary>
        double iconChatBot_Position_Top {
            get {
                return Application.Current.MainPage.Height * 0.8;
            }
        }

        /// <summary>
        /// Recomputed from the current main page size on every read, at 80% of its width.
        /// </summary>
        double iconChatBot_Position_Left {
            get {
                return Application.Current.MainPage.Width * 0.8;
            }
        }

        void imgChatBot_Tapped(
            object sender,
            EventArgs e
        ) {
            App.pushPage(new ChatBotMain());
        }

        /// <summary>
        /// Assigns grid cells to visible tiles in a fixed order: time balance, virtual clock,
        /// workflow, reports, dashboards, signatures, onboarding. In tile mode they fill two per
        /// row, odd positions in column 0 and even ones in column 1, with the row advancing after
        /// column 1; otherwise each takes a row of its own. With time balance, workflow and reports
        /// visible as tiles they land at (0,0), (0,1) and (1,0). Hidden tiles keep their old cells.
        /// </summary>
        void adjustPortletPosition(
        ) {
            int lPortletCount = 0;
            int lRow = 0;

            /** PORTLET 1 - COMPTIME **/
            if (_viewModel.isVisibleTimesheeetSummaryPortlet) {
                if (_viewModel.isVisibleAsPortlet) {
                    lPortletCount++;
                    _viewModel.GridRowComptimeportlet = lRow;
                    if (lPortletCount % 2 == 0) {
                        _viewModel.GridColunmComptimeportlet = 1;
                        lRow++;
                    }
                    else {
                        _viewModel.GridColunmComptimeportlet = 0;
                    }
                }
                else {
                    _viewModel.GridRowComptimeportlet = lRow;
                    lRow++;
                }
            }

            /** PORTLET 2 - VIRTUALCLOCK INOUT **/
            if (_viewModel.isVisibleVirtualClockInOutPortlet) {
                if (_viewModel.isVisibleAsPortlet) {
                    lPortletCount++;
                    _viewModel.GridRowVirtualclockportlet = lRow;
                    if (lPortletCount % 2 == 0) {
                        _viewModel.GridColunmVirtualclockportlet = 1;
                        lRow++;
                    }
                    else {
                        _viewModel.GridColunmVirtualclockportlet = 0;
                    }
                }
                else {
                    _viewModel.GridRowVirtualclockportlet = lRow;
                    lRow++;
                }
            }

            /** PORTLET 3 - WORKFLOW **/
            if (_viewModel.isVisiblePendingRequestsPortlet) {
                if (_viewModel.isVisibleAsPortlet) {
                    lPortletCount++;
                    _viewModel.GridRowWorkflowportlet = lRow;
                    if (lPortletCount % 2 == 0) {
                        _viewModel.GridColunmWorkflowportlet = 1;
                        lRow++;
                    }
                    else {
                        _viewModel.GridColunmWorkflowportlet = 0;
                    }
                }
                else {
                    _viewModel.GridRowWorkflowportlet = lRow;
                    lRow++;
                }
            }

            /** PORTLET 4 - REPORTS **/
            if (_viewModel.isVisibleReportPortlet) {
                if (_viewModel.isVisibleAsPortlet) {
                    lPortletCount++;
                    _viewModel.GridRowReportportlet = lRow;
                    if (lPortletCount % 2 == 0) {
                        _viewModel.GridColunmReportportlet = 1;
                        lRow++;
                    }
                    else {
                        _viewModel.GridColunmReportportlet = 0;
                    }
                }
                else {
                    _viewModel.GridRowReportportlet = lRow;
                    lRow++;
                }
            }

            /** PORTLET 5 - DASHBOARD **/
            if (_viewModel.isVisibleDashboardPortlet) {
                if (_viewModel.isVisibleAsPortlet) {
                    lPortletCount++;
                    _viewModel.GridRowDashboardportlet = lRow;
                    if (lPortletCount % 2 == 0) {
                        _viewModel.GridColunmDashboardportlet = 1;
                        lRow++;
                    }
                    else {
                        _viewModel.GridColunmDashboardportlet = 0;
                    }
                }
                else {
                    _viewModel.GridRowDashboardportlet = lRow;
                    lRow++;
                }
            }

            /** PORTLET 6 - SIGNATURES **/
            if (_viewModel.isVisiblePendingDocuments) {
                if (_viewModel.isVisibleAsPortlet) {
                    lPortletCount++;
                    _viewModel.GridRowSIGNATURESportlet = lRow;
                    if (lPortletCount % 2 == 0) {
                        _viewModel.GridColunmSIGNATURESportlet = 1;
                        lRow++;
                    }
                    else {
                        _viewModel.GridColunmSIGNATURESportlet = 0;
                    }
                }
                else {
                    _viewModel.GridRowSIGNATURESportlet = lRow;
                    lRow++;
                }
            }

            /** PORTLET 7 - ONBOARD **/
            if (_viewModel.isVisibleOnboardingPortlet) {
                if (_viewModel.isVisibleAsPortlet) {
                    lPortletCount++;
                    _viewModel.GridRowONBORDINGportlet = lRow;
                    if (lPortletCount % 2 == 0) {
                        _viewModel.GridColunmONBORDINGportlet = 1;
                        lRow++;
                    }
                    else {
                        _viewModel.GridColunmONBORDINGportlet = 0;
                    }
                }
                else {
                    _viewModel.GridRowONBORDINGportlet = lRow;
                    lRow++;
                }
            }
        }

        /// <summary>
        /// Copies badge counts from the client, records each access flag in the application
        /// properties, and makes a tile visible only when it has access and its preference, default
        /// true, is not false.
        /// </summary>
        void setPortletVisibility(
        ) {

            _viewModel.pendingRequestsQty = App.client.BadgeQtdPending;
            _viewModel.pendingDocumentQty = App.client.DigitalDocumentQty;

            IDictionary<string, object> lProperties = Application.Current.Properties;

            //** HORAS **//
            lProperties["hasAccessCompTimePortlet"] = _viewModel.hasTimesheeetSummaryPortletAccess;
            // The preference key must match the one the settings screen writes for this tile.
            _viewModel.isVisibleTimesheeetSummaryPortlet = _viewModel.hasTimesheeetSummaryPortletAccess && Preferences.Get("messsageBoardSettingsShowCompTimePortlet", true); 
            
            //** FLUXOS PENDENTES **//
            lProperties["hasAccessWorkflowPortlet"] = _viewModel.hasPendingRequestsPortletAccess;
            _viewModel.isVisiblePendingRequestsPortlet = _viewModel.hasPendingRequestsPortletAccess && Preferences.Get("messageBoardSettingsShowWorkflowPortlet", true);
            
            //** BATIDAS VIRTUAIS **//
            lProperties["hasAccessVirtualClockPortlet"] = _viewModel.hasVirtualClockInOutPortletAccess;
            _viewModel.isVisibleVirtualClockInOutPortlet = _viewModel.hasVirtualClockInOutPortletAccess && Preferences.Get("messageBoardSettingsShowVirtualClockPortlet", true);

            //** RELATÓRIOS **//
            lProperties["hasAccessReportPortlet"] = _viewModel.hasReportPortletAccess;
            _viewModel.isVisibleReportPortlet = _viewModel.hasReportPortletAccess && Preferences.Get("messageBoardSettingsShowReportPortlet", true);
            
            //** DASHBOARDS **//
            lProperties["hasAccessDashboardPortlet"] = _viewModel.hasDashboardPortletAccess;
            _viewModel.isVisibleDashboardPortlet = _viewModel.hasDashboardPortletAccess && Preferences.Get("messageBoardSettingsShowDashBoardPortlet", true);
            
            //** ONBOARDING **//
            lProperties["hasAccessOnBoardPortlet"] = _viewModel.hasOnboardingPortletAccess;
            _viewModel.isVisibleOnboardingPortlet = _viewModel.hasOnboardingPortletAccess && Preferences.Get("messageBoardSettingsShowOnboardPortlet", true);

            //** ASSINATURAS **//
            lProperties["hasAccessSignaturePortlet"] = _viewModel.hasPendingDocuments;
            _viewModel.isVisiblePendingDocuments = _viewModel.hasPendingDocuments && Preferences.Get("messageBoardSettingsShowSignaturesPortlet", true);
        }
    }
}
