/*
 * Builds the main menu page: a greeting and role subtitle taken from App.client, and a list view
 * bound to a MainMenuRepository's menu collection. internalInitialize creates the repository,
 * binds its collection and starts its asynchronous initialization without waiting for it.
 * getMenuItemByObjId searches the same collection, and internalFinalize drops it, so lookups work
 * only between those two calls.
 */
using BeldaLor.Helpers;
using BeldaLor.Pages.Menu;
using BeldaLor.Pages.PersonalData;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static BeldaLor.Pages.Menu.MainMenuObject;

namespace BeldaLor.Pages.MainAppPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenu : ContentPageBase
    {
        public Syncfusion.ListView.XForms.SfListView listView { get; private set; }
        /// <summary>
        /// This is the same instance as listView.ItemsSource once the page is initialized. It is
        /// null before internalInitialize and after internalFinalize.
        /// </summary>
        ObservableCollection<MainMenuItemBase> _mainMenuItems;
        MainMenuRepository _menuRepository;

        public MainMenu(string pServerContext) : base(pServerContext)
        {
            InitializeComponent();

            listView = menuItemsListView;
            // Pads the root layout by the safe-area insets that the status bar service reports.
            mainLayout.Padding = App.statusBarService.getSafeAreaPadding();
        }

        public MainMenu() : this(String.Empty) {}

        public string welcomeMsg    { get { return string.Format("{0}, {1}!", getDisplayString("Hello"), App.client.userAlias); } }
        /// <summary>
        /// Nested conditionals pick a resource key. Profile id 660 takes the ex- pair; otherwise
        /// isManager picks the manager pair, and any remaining case gets the employee pair. Within
        /// each pair, gender 1 picks the first key and any other value picks the second. The
        /// looked-up string is upper-cased.
        /// </summary>
        public string subtitleMsg   { get { return getDisplayString(App.client.userProfileId == 660 ? (App.client.gender == 1 ? "exEmployee" : "exFemaleEmployee") : App.client.isManager ? (App.client.gender == 1 ? "Manager" : "FemaleManager") : App.client.gender == 1 ? "Employee" : "FemaleEmployee").ToUpper(); } }
        public byte[] userImg       { get { return App.client.userImage; } }

        /// <summary>
        /// Returns the first object whose objectId matches. For a category, its employeeObjects are
        /// checked before its managerObjects, and top-level objects are compared directly. Other
        /// item types are skipped, and the method returns null when nothing matches. It throws if
        /// called while _mainMenuItems is null.
        /// </summary>
        public BeldaLor.Pages.Menu.MainMenuObject getMenuItemByObjId(int pObjectId)
        {
            foreach(object menuItem in _mainMenuItems)
            {
                MainMenuCategory menuCategory = menuItem as MainMenuCategory;                

                if(menuCategory != null)
                {
                    if(menuCategory.employeeObjects != null)
                    foreach(MainMenuObject menuObject in (menuCategory.employeeObjects))
                    {
                        if(menuObject.objectId == pObjectId)
                        {
                            return menuObject;
                        }
                    }

                    if(menuCategory.managerObjects != null)
                    foreach (MainMenuObject menuObject in (menuCategory.managerObjects))
                    {
                        if (menuObject.objectId == pObjectId)
                        {
                            return menuObject;
                        }
                    }
                }
                else
                {
                    MainMenuObject menuObject = menuItem as MainMenuObject;

                    if(menuObject != null)
                    {
                        if(menuObject.objectId.Equals(pObjectId))
                        {
                            return menuObject;
                        }
                    }
                }
            }

            return null;
        }

        void btnInformation_Tapped(object pSender, EventArgs pE)
        {
            App.pushPage(new PersonalInfo());
        }

        void imgLogo_Tapped(object pSender, EventArgs pE)
        {
        }

        protected override bool internalInitialize()
        {
            // Reports failure without creating a repository when no employee work area is set.
            if(App.employeeWorkArea == null) { return false; }

            _menuRepository = new MainMenuRepository();

            // The list and _mainMenuItems share one collection, so lookups see exactly what the
            // list shows.
            listView.ItemsSource = _mainMenuItems = _menuRepository.mainMenuCollection;

            listView.IsBusy = false;

            // This call is not awaited, so loading continues after this method returns true.
            initTasks();
            
            return true;
        }

        async void initTasks()
        {
            try
            {
                // The finally block clears the busy flag on the main thread even if initialize
                // throws. The exception is shown rather than left to escape this async void method.
                await _menuRepository.initialize(App.employeeWorkArea, App.managerWorkArea);
            }
            catch (Exception exc)
            {
                ScreenUtils.showException(exc);
            }
            finally
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(()=>
                {
                    listView.IsBusy = false;
                });
            }
        }

        void btnExit_Tapped(object pSender, EventArgs pE)
        {
            App.mainApplicationPage.clickExit();
        }

        protected override void internalFinalize(List<Task> pEndTasks)
        {
            // Unbinds the list before dropping the reference. getMenuItemByObjId must not be
            // called after this.
            listView.ItemsSource = null;
            _mainMenuItems = null;
        }
    }
}
