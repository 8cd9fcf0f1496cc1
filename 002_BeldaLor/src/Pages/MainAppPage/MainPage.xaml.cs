/*
 * Main flyout page shown after login: it registers itself as App.mainApplicationPage and routes
 * menu taps to a work area, an object page or logout. initialize and finalize are a pair guarded
 * by the initialized flag. initialize attaches the tap handler, starts clearing old temporary
 * files and initializes the menu and Detail pages in turn. finalize clears the work area, detaches
 * the handler, finalizes both pages, ends the keep-alive transaction, waits for all collected
 * tasks, disconnects from the server and blanks Detail. Both logout paths first ask the server to
 * drop the device's push identifier, then show the login page.
 */
using PelneRix.Buffer;
using PelneRix.Client;
using PelneRix.Utils;
using BeldaLor.Helpers;
using BeldaLor.Pages.Login;
using BeldaLor.Pages.MessageBoard;
using BeldaLor.Pages.Menu;
using BeldaLor.PlatformServices;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.MainAppPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : FlyoutPage, IInitializable
    {
        #region Attributes

        /// <summary>
        /// Reentrancy guard held while one tap is handled; taps arriving meanwhile are dropped.
        /// </summary>
        private bool _itemTapMutex = false;
        /// <summary>
        /// Both 0 and uint.MaxValue mean there is no handle to terminate; finalize stores MaxValue
        /// after queuing termination so it happens once.
        /// </summary>
        private uint _keepAliveHandle;

        #endregion

        #region Properties

        public bool initialized { get; private set; }

        #endregion

        #region Builders

        public MainPage()
        {
            InitializeComponent();

            // finalize clears this registration only if it still points at this page.
            App.mainApplicationPage = this;
        }

        #endregion

        #region Methods

        public override bool ShouldShowToolbarButton()
        {
            return false;
        }
        public void clearItemTapped()
        {
            mainMenuPage.listView.ItemTapped -= listView_ItemSelected;
        }

        /// <summary>
        /// Counts enabled objects in both lists: one enabled employee and one enabled manager
        /// object (total 2) open the list page; one employee and no manager object set the Employee
        /// view and open that object directly; none shows an error.
        /// </summary>
        public async void openWorkAreaPage(MainMenuCategory pMenuCategory)
        {
            int activeEmployeeObjCount = pMenuCategory.employeeObjects != null ? countObjetosAtivos(pMenuCategory.employeeObjects) : 0;
            int activeManagerObjCount = pMenuCategory.managerObjects != null ? countObjetosAtivos(pMenuCategory.managerObjects) : 0;

            if (activeEmployeeObjCount + activeManagerObjCount > 1)
            {
                App.pushPage(new WorkAreaObjectsList(pMenuCategory) { Title = pMenuCategory.title });
            }
            else if (activeEmployeeObjCount > 0)
            {
                App.client.currentView = EnumUtils.UserViews.Employee;
                await WorkAreaObjectsList.openObjectPage(getValidObj(pMenuCategory.employeeObjects) as MainMenuObject);
            }
            else if (activeManagerObjCount > 0)
            {
                App.client.currentView = EnumUtils.UserViews.Manager;
                await WorkAreaObjectsList.openObjectPage(getValidObj(pMenuCategory.managerObjects) as MainMenuObject);
            }
            else
            {
                ScreenUtils.showException(LocalizationExtension.getDisplayString("WorkareaNoObjectsFound"));
            }
            mainMenuPage.listView.SelectedItem = null;
        }
        private int countObjetosAtivos(List<MainMenuItemBase> Items)
        {
          int retorno = 0;
          foreach (var objMenu in Items)
          {
            retorno = objMenu.enabled? retorno + 1 : retorno; 
          }
          return retorno;
        }      
        /// <summary>
        /// Returns the first enabled item, else the first item; openWorkAreaPage calls it only when
        /// the count is above 0, so an enabled item exists.
        /// </summary>
        private MainMenuItemBase getValidObj (List<MainMenuItemBase> Items)
        {
            foreach (var objMenu in Items)
            {
                if (objMenu.enabled) {
                    return objMenu;
                }
            }
            return Items[0];
        }

        /// <summary>
        /// An id with no matching menu item does nothing.
        /// </summary>
        public async void openPage(int pObjectId)
        {
            var menuItem = mainMenuPage.getMenuItemByObjId(pObjectId);
            if (menuItem != null)
            {
                await WorkAreaObjectsList.openObjectPage(menuItem);
            }
        }

        private async void listView_ItemSelected(object pSender, Syncfusion.ListView.XForms.ItemTappedEventArgs pE)
        {
            if (_itemTapMutex)
            {
                return;
            }
            _itemTapMutex = true;

            try
            {
                switch (pE.ItemType)
                {
                    case ItemType.Record:
                    {
                        MainMenuCategory workArea = pE.ItemData as MainMenuCategory;
                        if (workArea != null)
                        {
                            openWorkAreaPage(workArea);
                            // The finally block still releases the guard here; openWorkAreaPage is
                            // async void and not awaited, so the guard drops before it finishes.
                            return;
                        }

                        MainMenuObject obj = pE.ItemData as MainMenuObject;
                        if (obj != null)
                        {
                            await WorkAreaObjectsList.openObjectPage(obj);
                        }
                        break;
                    }
                    case ItemType.Footer:
                    {
                        // The footer row acts as logout.
                        await DeletePushIdent();
                        App.setMainPage(new UserLogin());
                        break;
                    }
                }

            }
            finally
            {
                _itemTapMutex = false;
            }
        }

        /// <summary>
        /// Calling it again after success returns true at once; the handler is removed before being
        /// added so repeated calls never subscribe twice.
        /// </summary>
        public bool initialize()
        {
            if (initialized)
            {
                return true;
            }

            try
            {
                mainMenuPage.listView.ItemTapped -= listView_ItemSelected;
                mainMenuPage.listView.ItemTapped += listView_ItemSelected;

                // Async void and not awaited, so cleanup runs in the background while
                // initialization continues.
                clearOldTempFiles();

                // The && stops at the first failure, so Detail is not initialized when the menu
                // fails, and initialized stays false.
                var success =
                    App.cascadeInitialize(mainMenuPage) &&
                    App.cascadeInitialize(Detail);

                initialized = success;

                return success;
            }
            catch (Exception exc)
            {
                ScreenUtils.showException(exc);
                return false;
            }
        }

        public async void clickExit()
        {
            await DeletePushIdent();
            App.setMainPage(new UserLogin());
        }

        public async void finalize(List<Task> pEndTasks)
        {
            if (!initialized)
            {
                return;
            }

            try
            {
                App.clearEmployeeWorkarea();

                // Cleared early so a second finalize call returns immediately.
                initialized = false;

                clearItemTapped();

                App.cascadeFinalize(Detail, pEndTasks);

                if (App.mainApplicationPage == this)
                {
                    App.mainApplicationPage = null;
                }

                App.cascadeFinalize(mainMenuPage, pEndTasks);
                if (this._keepAliveHandle != 0 && this._keepAliveHandle != uint.MaxValue)
                {
                    uint handle = this._keepAliveHandle;
                    this._keepAliveHandle = uint.MaxValue;
                    pEndTasks.Add(App.client.transactionTerminate(handle));
                }

                // The server is disconnected only after every end task, including those added by
                // the cascades, completes.
                await Task.WhenAll(pEndTasks);

                await App.client.serverDisconnect();

                Detail = new Page();
            }
            catch (Exception exc)
            {
                ScreenUtils.showException(exc);
            }
        }
        #endregion

        
        /// <summary>
        /// Clear old temp files to free disk space
        /// </summary>
        private async void clearOldTempFiles()
        {
            ISaveFileService fileService = DependencyService.Get<ISaveFileService>();
            DateTime now = DateTime.Now;
            // Files dated before now minus 15 days are deleted: if now is the 20th, the limit is
            // the 5th and a file from the 4th goes.
            DateTime limit = now.AddDays(-15);

            foreach (string storage in SaveFileConsts.VALID_STORAGE_NAMES)
            {
                var tempFiles = await fileService.getAllTemporaryFiles(storage);
                foreach ((string fileName, DateTime dateTime) in tempFiles)
                {
                    if (dateTime.CompareTo(limit) < 0)
                    {
                        await fileService.clearTemporaryFile(storage, fileName);
                    }
                }
            }
        }

        /// <summary>
        /// Sends the device push ID in one request; any failure is swallowed so logout always
        /// proceeds, and a positive handle is terminated in finally.
        /// </summary>
        private async Task DeletePushIdent()
        {
            var rpc = new RPCBuffer();
            rpc.writeStringField(true, DependencyService.Get<ISettingsService>().GetPushID());
            uint handle = 0;
            var request = new RequestPair[1] { new RequestPair(1896153510u, rpc) };
            try
            {
                handle = (await App.client.simpleTransactionExecute("PushNotification",
                    "", request, new uint[1] { 1896153510u })).Item2;
            }
            catch
            {
                // do nothing
            }
            finally
            {
                if (handle > 0)
                {
                    await App.client.transactionTerminate(handle);
                }
            }
        }
    }
}
