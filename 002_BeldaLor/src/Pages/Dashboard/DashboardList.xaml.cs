using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using PelneRix.Buffer;
using PelneRix.Models;
using Syncfusion.XForms.Buttons;

namespace BeldaLor.Pages.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardList : ContentPageBase
    {
        /// <summary>
        /// Dashboard list view model trait class.
        /// </summary>
        private DashboardListViewModel _viewModel;
        
        /// <summary>
        /// Filter
        /// </summary>
        private string _filterText;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="pSeverContext">Server Context</param>
        /// <param name="pDashsParam">List of available dashboards.</param>
        public DashboardList(string pSeverContext, DashboardListParameter pDashsParam) : base(pSeverContext)
        {
            // The view model must be filled before it becomes the binding context and before the
            // XAML bindings are created.
            _viewModel = new DashboardListViewModel();
            _viewModel.employeeDashs = pDashsParam.employeeDashs;
            _viewModel.managerDashs = pDashsParam.managerDashs;
        
            BindingContext = _viewModel;
            
            InitializeComponent();

            // The filter reads _filterText on every refresh, so it must be attached once here,
            // after InitializeComponent has created the list; until text is typed it lets every
            // item through.
            lstDashboards.DataSource.Filter = filterPredicate;
        }


        /// <summary>
        /// Initialize the view properties that need to be initialized after the view was added to the stack.
        /// </summary>
        /// <returns>true</returns>
        protected override bool internalInitialize()
        {
            // Nothing more to do on this page.
            return true;
        }

        /// <summary>
        /// Finalize the view after it was pop-out from the stack.
        /// </summary>
        /// <param name="pEndTasks">List of concurrent tasking action that called on finalize method.</param>
        protected override void internalFinalize(System.Collections.Generic.List<System.Threading.Tasks.Task> pEndTasks)
        {
            lstDashboards.ItemsSource = null; // To release memory.
        }

        /// <summary>
        /// Called when a dashboard was touched by the user in the view.
        /// </summary>
        /// <param name="pSender">Event source parameter (device)</param>
        /// <param name="pE">Event arguments</param>
        private void dashboardTapped(object pSender, Syncfusion.ListView.XForms.ItemTappedEventArgs pE)
        {
            // Header and footer taps also raise this event; only record rows open a dashboard.
            if (pE.ItemType == Syncfusion.ListView.XForms.ItemType.Record)
            {
                PelneRix.Models.Dashboard dashboard = pE.ItemData as PelneRix.Models.Dashboard;
                if (dashboard != null)
                {
                    App.pushPage(new DashboardWebView(dashboard.id, _viewModel.currentServerContext)
                    {
                        Title = dashboard.name
                    }, null);
                }
            }
        }
        
        /// <summary>
        /// Predicat for SfListView.DataSource.Filter method, which permit to filter
        /// the list items from a text, changed by the user from the searchbox.
        /// </summary>
        /// <param name="pObj">
        /// Object to filter.
        /// </param>
        /// <returns>
        /// True if the object science to be filtered.
        /// False if the object must be removed from the treated list.
        /// </returns>
        private bool filterPredicate(object pObj)
        {
            if (string.IsNullOrWhiteSpace(_filterText)) return true; // Not filter.

            PelneRix.Models.Dashboard dashboardItem = pObj as PelneRix.Models.Dashboard;
            // Matches either a name fragment or, when the whole text parses as an integer, the
            // exact dashboard id, so typing "12" keeps id 12 and any name containing "12". Items
            // that are not dashboards are hidden while a filter is set.
            return dashboardItem != null && 
                    (dashboardItem.name.removeAccents().ToLower().Contains(_filterText) ||
                     (int.TryParse(_filterText, out int filterTextValue)
                      && filterTextValue == dashboardItem.id));
        }
        
        /// <summary>
        /// Called when the user changed the searchbar text,
        /// and after the given delay.
        /// </summary>
        /// <param name="pSender">Event source parameter (device)</param>
        /// <param name="pE">Event arguments</param>
        private void searchTextTyped(object pSender, TextChangedEventArgs pE)
        {
            // Input that arrives while a refresh is still running, or before initialization, is
            // dropped rather than queued, so the list may not reflect that text until the next
            // edit.
            if (initialized == true
                && lstDashboards.IsBusy == false)
            {
                lstDashboards.IsBusy = true;
                lstDashboards.DataSource.BeginInit(); // To avoid unexpected errors on the view.

                try
                {
                    // The text is trimmed, stripped of accents and lowered here, once, because
                    // filterPredicate applies the same steps only to the item name and compares
                    // with Contains; blank input becomes null, which shows every item.
                    _filterText = string.IsNullOrWhiteSpace(pE.NewTextValue) == false ?
                                    pE.NewTextValue.Trim().removeAccents().ToLower() :
                                    null;
                    
                    lstDashboards.DataSource.RefreshFilter();
                }
                finally
                {
                    // EndInit and the busy reset sit in finally so a failing refresh cannot leave
                    // the list stuck busy and ignoring every later search.
                    lstDashboards.DataSource.EndInit(); // To avoid unexpected errors on the view.
                    lstDashboards.IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Called when the user changes the objects type in the segment control.
        /// </summary>
        /// <param name="pSender">Event source parameter (device)</param>
        /// <param name="pE">Event arguments</param>
        private void objectsTypes_SelectionChanged(object pSender, Syncfusion.XForms.Buttons.SelectionChangedEventArgs pE)
        {
            // With the team preference set, the segment order is reversed, so index 0 shows the
            // manager list instead of the employee list; any index at or below zero counts as the
            // first segment.
            if (Preferences.Get("teamMenusByDefault", false) == false)
            {
                _viewModel.currentDashboardList = (pE.Index <= 0 ? _viewModel.employeeDashs : _viewModel.managerDashs);
            }
            else
            {
                _viewModel.currentDashboardList = (pE.Index <= 0 ? _viewModel.managerDashs : _viewModel.employeeDashs);
            }
        }
        

    }
}
