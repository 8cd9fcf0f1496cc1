/*
 * Holds what the message board page binds to: which portlet tiles the user may see, the counts
 * behind them, the timesheet summary text and colour, each tile's grid row and column, and the
 * list or portlet layout choice. Access flags are worked out on every read from global App state
 * (manager flag, objects in the employee work area, device checks) and from counts the injected
 * service exposes. Settable properties report changes through the base class's
 * notifyPropertyChanged or setProperty. Computed properties raise nothing on their own, so some
 * setters also raise the name of a flag that depends on them.
 */
using PelneRix.RemoteComponents.MessageBoard;
using PelneRix.Utils;
using System.Drawing;

namespace BeldaLor.Pages.MessageBoard
{
    public class MessageBoardViewModel : BaseViewModel
    {
        /// <summary>
        /// Kept for the life of the view model. dashboardQty, onboardingQty and noticesBoardIsEmpty
        /// read it through null-conditional operators, so a null service gives zero counts and an
        /// empty board instead of an exception.
        /// </summary>
        private readonly IMessageBoardService _messageBoardService;
	    
        public MessageBoardViewModel(IMessageBoardService pMessageBoardService) {
            _messageBoardService = pMessageBoardService;
        }

        /// <summary>
        /// A plain auto-property whose setter raises no change, so a view already bound to it does
        /// not see later assignments.
        /// </summary>
        public bool hasTimesheeetSummaryPortletAccess { get; set; }

        /// <summary>
        /// True only for managers whose work area has the pending-requests object. It does not read
        /// pendingRequestsQty, but that count's setter raises this name so bindings read it again.
        /// </summary>
        public bool hasPendingRequestsPortletAccess
        {
            get
            {
                return App.client.isManager && App.employeeWorkArea.locateObject(ObjectsConstants.PENDINGS_REQUESTS) != null;
            }
        }

        public bool hasVirtualClockInOutPortletAccess
        {
            get
            {
                // The reverse of the manager check used for pending requests: only non-managers
                // qualify. Thanks to short-circuiting, the two App calls at the end run only after
                // the role and work-area checks pass, and both must return true.
                return !App.client.isManager && App.employeeWorkArea.locateObject(ObjectsConstants.VIRTUAL_CLOCK_IN_OUT) != null && App.GetMarcaPonto() && App.GetTemAcessoDispositivo();
            }
        }

        public bool hasReportPortletAccess
        {
            get
            {
                // Report and dashboard tiles exclude each other. A manager with dashboardQty 2
                // gets the dashboard tile and no report tile. With dashboardQty 0, report access
                // depends only on the report-executor object being found.
                return !hasDashboardPortletAccess && App.client.isManager && App.employeeWorkArea.locateObject(ObjectsConstants.REPORT_EXECUTOR) != null;
            }
        }

        public bool hasDashboardPortletAccess
        {
            get
            {
                // Reads the dashboard count from the service on every access. This getter raises
                // no change when the service's list changes.
                return App.client.isManager && dashboardQty > 0;
            }
        }

        public bool hasOnboardingPortletAccess
        {
            get
            {
                // The only access flag here with no manager check: any user qualifies when the
                // onboarding count is above zero and the onboarding object is found.
                return onboardingQty > 0 && App.employeeWorkArea.locateObject(ObjectsConstants.ONBOARDING) != null;
            }
        }
        
        private int _pendingRequestsQty;
        public int pendingRequestsQty
        {
            get
            {
                return _pendingRequestsQty;
            }
            set
            {
                // The two raises below let views bound to either the count or the access flag
                // refresh after one assignment.
                _pendingRequestsQty = value;
                notifyPropertyChanged("pendingRequestsQty");
                notifyPropertyChanged("hasPendingRequestsPortletAccess");
            }
        }

        /// <summary>
        /// The record count of the service's dashboard list, or 0 when the service or the list is
        /// null.
        /// </summary>
        public int dashboardQty => _messageBoardService?.dashboardList?.recordCount ?? 0;

        public int onboardingQty => _messageBoardService?.onboardingQty ?? 0;

        public bool hasPendingDocuments => pendingDocumentQty > 0;

        /// <summary>
        /// Starts at -1, so before any count is set hasPendingDocuments is false, the same as for a
        /// count of 0.
        /// </summary>
        private int _pendingDocumentQty = -1;
        public int pendingDocumentQty
        {
            get => _pendingDocumentQty;
            set
            {
                _pendingDocumentQty = value;
                notifyPropertyChanged("pendingDocumentQty");
                notifyPropertyChanged("hasPendingDocuments");
            }
        }

        /// <summary>
        /// True when the service or its buffer is null or when the record count is zero or below.
        /// It is computed on read and raises no change by itself.
        /// </summary>
        public bool noticesBoardIsEmpty => (_messageBoardService?.recordsBuffer?.recordCount ?? 0) <= 0;

        /// <summary>
        /// Gives a height of 150 when the board has no records and 0 otherwise. It follows
        /// noticesBoardIsEmpty on each read.
        /// </summary>
        public double noticesBoardIsEmptyHeight => noticesBoardIsEmpty ? 150 : 0;

        /// <summary>
        /// Starts as an empty string, while _timesheetSummaryValue and _month_year start as null.
        /// </summary>
        private string _timesheetSummarySinal = "";
        public string timesheetSummarySinal
        {
            get => _timesheetSummarySinal;
            set => setProperty(ref _timesheetSummarySinal, value, nameof(timesheetSummarySinal));
        }

        private string _timesheetSummaryValue;
        public string timesheetSummaryValue
        {
            get => _timesheetSummaryValue;
            set => setProperty(ref _timesheetSummaryValue, value, nameof(timesheetSummaryValue));
        }

        private Color _timesheetSummaryColor;
        public Color timesheetSummaryColor
        {
            get => _timesheetSummaryColor;
            set => setProperty(ref _timesheetSummaryColor, value, nameof(timesheetSummaryColor));
        }

        private string _month_year;
        public string month_year
        {
            get => _month_year;
            set => setProperty(ref _month_year, value, nameof(month_year));
        }

        private bool _month_year_visible;
        public bool month_year_visible
        {
            get => _month_year_visible;
            set => setProperty(ref _month_year_visible, value, nameof(month_year_visible));
        }
        
        /// <summary>
        /// Kept apart from timesheetSummarySinal so the accessible reading of the sign can differ
        /// from the text shown on screen.
        /// </summary>
        private string _timesheetSumarySinalForAccessibility = "";
        public string timesheetSumarySinalForAccessibility
        {
            get => _timesheetSumarySinalForAccessibility;
            set => setProperty(ref _timesheetSumarySinalForAccessibility, value, nameof(timesheetSumarySinalForAccessibility));
        }

        /// <summary>
        /// Builds the spoken form from the accessibility sign and the summary value through
        /// App.GetHoraMinutoForAccessibility. It is computed on every read and raises no change
        /// when either input is set.
        /// </summary>
        public string timesheetSummaryValueForAccessibility => App.GetHoraMinutoForAccessibility(timesheetSumarySinalForAccessibility, timesheetSummaryValue);


        /// <summary>
        /// Each tile has its own column and row pair for grid placement. Every setter here assigns
        /// and raises only its own property name, even when the value is the same.
        /// </summary>
        int _GridColunmComptimeportlet;
        public int GridColunmComptimeportlet
        {
            get { return _GridColunmComptimeportlet; }
            set
            {
                _GridColunmComptimeportlet = value;
                notifyPropertyChanged("GridColunmComptimeportlet");
            }
        }
        int _GridRowComptimeportlet;
        public int GridRowComptimeportlet
        {
            get { return _GridRowComptimeportlet; }
            set
            {
                _GridRowComptimeportlet = value;
                notifyPropertyChanged("GridRowComptimeportlet");
            }
        }
        int _GridColunmVirtualclockportlet;
        public int GridColunmVirtualclockportlet
        {
            get { return _GridColunmVirtualclockportlet; }
            set
            {
                _GridColunmVirtualclockportlet = value;
                notifyPropertyChanged("GridColunmVirtualclockportlet");
            }
        }
        int _GridRowVirtualclockportlet;
        public int GridRowVirtualclockportlet
        {
            get { return _GridRowVirtualclockportlet; }
            set
            {
                _GridRowVirtualclockportlet = value;
                notifyPropertyChanged("GridRowVirtualclockportlet");
            }
        }
        int _GridColunmWorkflowportlet;
        public int GridColunmWorkflowportlet
        {
            get { return _GridColunmWorkflowportlet; }
            set
            {
                _GridColunmWorkflowportlet = value;
                notifyPropertyChanged("GridColunmWorkflowportlet");
            }
        }
        int _GridRowWorkflowportlet;
        public int GridRowWorkflowportlet
        {
            get { return _GridRowWorkflowportlet; }
            set
            {
                _GridRowWorkflowportlet = value;
                notifyPropertyChanged("GridRowWorkflowportlet");
            }
        }
        int _GridColunmReportportlet;
        public int GridColunmReportportlet
        {
            get { return _GridColunmReportportlet; }
            set
            {
                _GridColunmReportportlet = value;
                notifyPropertyChanged("GridColunmReportportlet");
            }
        }
        int _GridRowReportportlet;
        public int GridRowReportportlet
        {
            get { return _GridRowReportportlet; }
            set
            {
                _GridRowReportportlet = value;
                notifyPropertyChanged("GridRowReportportlet");
            }
        }

        int _GridColunmDashboardportlet;
        public int GridColunmDashboardportlet
        {
            get { return _GridColunmDashboardportlet; }
            set
            {
                _GridColunmDashboardportlet = value;
                notifyPropertyChanged("GridColunmDashboardportlet");
            }
        }
        int _GridRowDashboardportlet;
        public int GridRowDashboardportlet
        {
            get { return _GridRowDashboardportlet; }
            set
            {
                _GridRowDashboardportlet = value;
                notifyPropertyChanged("GridRowDashboardportlet");
            }
        }
        int _GridColunmSIGNATURESportlet;
        public int GridColunmSIGNATURESportlet
        {
            get { return _GridColunmSIGNATURESportlet; }
            set
            {
                _GridColunmSIGNATURESportlet = value;
                notifyPropertyChanged("GridColunmSIGNATURESportlet");
            }
        }
        int _GridRowSIGNATURESportlet;
        public int GridRowSIGNATURESportlet
        {
            get { return _GridRowSIGNATURESportlet; }
            set
            {
                _GridRowSIGNATURESportlet = value;
                notifyPropertyChanged("GridRowSIGNATURESportlet");
            }
        }

        /// <summary>
        /// Same pattern for the onboarding tile, whose placement is set apart from
        /// hasOnboardingPortletAccess.
        /// </summary>
        int _GridColunmONBORDINGportlet;
        public int GridColunmONBORDINGportlet
        {
            get { return _GridColunmONBORDINGportlet; }
            set
            {
                _GridColunmONBORDINGportlet = value;
                notifyPropertyChanged("GridColunmONBORDINGportlet");
            }
        }
        int _GridRowONBORDINGportlet;
        public int GridRowONBORDINGportlet
        {
            get { return _GridRowONBORDINGportlet; }
            set
            {
                _GridRowONBORDINGportlet = value;
                notifyPropertyChanged("GridRowONBORDINGportlet");
            }
        }
        /// <summary>
        /// These visibility flags raise a change, so the tiles follow the settings each time the
        /// board appears.
        /// </summary>
        bool _isVisibleTimesheeetSummaryPortlet;
        public bool isVisibleTimesheeetSummaryPortlet { get => _isVisibleTimesheeetSummaryPortlet; set => setProperty(ref _isVisibleTimesheeetSummaryPortlet, value, nameof(isVisibleTimesheeetSummaryPortlet)); }
        bool _isVisiblePendingRequestsPortlet;
        public bool isVisiblePendingRequestsPortlet { get => _isVisiblePendingRequestsPortlet; set => setProperty(ref _isVisiblePendingRequestsPortlet, value, nameof(isVisiblePendingRequestsPortlet)); }
        bool _isVisibleVirtualClockInOutPortlet;
        public bool isVisibleVirtualClockInOutPortlet { get => _isVisibleVirtualClockInOutPortlet; set => setProperty(ref _isVisibleVirtualClockInOutPortlet, value, nameof(isVisibleVirtualClockInOutPortlet)); }
        bool _isVisibleReportPortlet;
        public bool isVisibleReportPortlet { get => _isVisibleReportPortlet; set => setProperty(ref _isVisibleReportPortlet, value, nameof(isVisibleReportPortlet)); }
        bool _isVisibleDashboardPortlet;
        public bool isVisibleDashboardPortlet { get => _isVisibleDashboardPortlet; set => setProperty(ref _isVisibleDashboardPortlet, value, nameof(isVisibleDashboardPortlet)); }
        bool _isVisibleOnboardingPortlet;
        public bool isVisibleOnboardingPortlet { get => _isVisibleOnboardingPortlet; set => setProperty(ref _isVisibleOnboardingPortlet, value, nameof(isVisibleOnboardingPortlet)); }
        bool _isVisiblePendingDocuments;
        public bool isVisiblePendingDocuments { get => _isVisiblePendingDocuments; set => setProperty(ref _isVisiblePendingDocuments, value, nameof(isVisiblePendingDocuments)); }
        /// <summary>
        /// Reads the stored preference on every access instead of caching it. With a default of
        /// false, a missing key means portlet layout.
        /// </summary>
        public bool isVisibleAsList => Xamarin.Essentials.Preferences.Get("messageBoardSettingsShowAsList", false);
        /// <summary>
        /// Reads the same key and default as isVisibleAsList and negates it, so exactly one of the
        /// two is true at any time. Neither raises a change when the preference is written.
        /// </summary>
        public bool isVisibleAsPortlet => !Xamarin.Essentials.Preferences.Get("messageBoardSettingsShowAsList", false);
    }
}
