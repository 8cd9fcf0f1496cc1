/*
 * Abstract base for login pages that runs the steps shared after sign-in against App.client and
 * App.database. It loads employee and manager workareas from the remote service and user settings
 * from a lazily created SQLite store, and hands both to App. It also reads credentials from the
 * view model or SecureStorage, writes the timesheet configuration into
 * Application.Current.Properties and persists it, and registers a push identifier through a
 * one-off transaction. Finally it resends offline clock entries and counts pending workflow and
 * document grid records for badges.
 */
using BeldaLor.Helpers;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public abstract partial class Login : ContentPageBase
    {
        /// <summary>
        /// Captured in the constructor; SaveConfigTimesheet fills its keys and then persists them
        /// with SavePropertiesAsync.
        /// </summary>
        protected System.Collections.Generic.IDictionary<string, object> _appProps;
        protected LoginViewModel _viewModel;
        protected PelneRix.Database.Models.UserSettingsModel _userSettings;
        protected PelneRix.Database.Services.IUserSettingsStorage _settingsStore;
        /// <summary>
        /// Starts true; SaveConfigTimesheet replaces it with field 4 when the response has at least
        /// five fields, and sets it back to true if reading those fields throws.
        /// </summary>
        protected bool _acceptTermLGPD = true;
        /// <summary>
        /// The store is created on first access from App.database and the same instance is reused
        /// on later reads.
        /// </summary>
        protected PelneRix.Database.Services.IUserSettingsStorage settingsStore
        {
            get
            {
                if (_settingsStore == null)
                {
                    _settingsStore = new PelneRix.Database.SqLite.UserSettingsSqLite(App.database);
                }

                return _settingsStore;
            }
        }
        public Login(string pServerContext) : base(pServerContext)
        {
            this._appProps = Xamarin.Forms.Application.Current.Properties;
        }

        /// <summary>
        /// The employee workarea is always initialized; the manager workarea is initialized only
        /// when the manager id is positive, and both calls run concurrently.
        /// </summary>
        protected async Task loadUserWorkareas()
        {
            PelneRix.RemoteComponents.WorkArea.IWorkAreaService workAreaEmployee = new PelneRix.RemoteComponents.WorkArea.WorkAreaRemote(App.client, "");
            // The manager service is created with the "BeldaLorContext" context, while the
            // employee service gets an empty string.
            PelneRix.RemoteComponents.WorkArea.IWorkAreaService workAreaManager = new PelneRix.RemoteComponents.WorkArea.WorkAreaRemote(App.client, "BeldaLorContext");

            workAreaEmployee.interfaceWebId = App.client.webWorkareaId;
            workAreaManager.interfaceWebId = App.client.webManagerWorkareaId;

            System.Collections.Generic.List<System.Threading.Tasks.Task<(bool, string)>> taskList = new System.Collections.Generic.List<Task<(bool, string)>>();

            taskList.Add(workAreaEmployee.initialize());
            if (App.client.webManagerWorkareaId > 0)
            {
                taskList.Add(workAreaManager.initialize());
            }

            // ConfigureAwait(true) resumes on the captured context, so the App updates and
            // showException below run there.
            await Task.WhenAll(taskList).ConfigureAwait(true);

            // Index 0 is always the employee task because it is added to the list first.
            if (taskList[0].Result.Item1)
            {
                App.setEmployeeWorkarea(workAreaEmployee.workArea);
            }
            else
            {
                BeldaLor.Helpers.ScreenUtils.showException(taskList[0].Result.Item2);
            }

            // This runs on both branches, so the employee remote handle is copied even when
            // initialize reported failure.
            App.employeeWorkArea.remoteHandle = workAreaEmployee.remoteHandle;
            // The interfaceWebId test comes first, so taskList[1] is read only when the manager
            // task was added; with an id of 0 the && short-circuits.
            if (workAreaManager.interfaceWebId > 0 && taskList[1].Result.Item1)
            {
                App.setManagerWorkarea(workAreaManager.workArea);
            }
        }

        /// <summary>
        /// Settings are looked up by App.client.idUser and kept both in this page and in App.
        /// </summary>
        protected async Task loadUserSettings()
        {
            this._userSettings = await this.settingsStore.get(App.client.idUser);
            App.setUserSettings(this._userSettings);
        }
        /// <summary>
        /// With pIsBiometric, the last saved login and password are read from SecureStorage in
        /// parallel; either value is null if its key was never stored. Otherwise the typed values
        /// come from the view model.
        /// </summary>
        protected async Task<(string user, string pass)> getUserAndPassword(bool pIsBiometric = false)
        {
            if (pIsBiometric)
            {
                Task<string>[] tasks = new[]
                {
                    Xamarin.Essentials.SecureStorage.GetAsync("lastLogin"),
                    Xamarin.Essentials.SecureStorage.GetAsync("lastPassword")
                };
                await Task.WhenAll(tasks);
                return (tasks[0].Result, tasks[1].Result);
            }

            return (this._viewModel.userName, this._viewModel.userPassword);
        }

        public LoginViewModel ViewModel
        {
            get
            {
                return this._viewModel;
            }
        }


        /// <summary>
        /// Being async void, callers cannot await it, so the properties may not be saved yet when
        /// the caller continues.
        /// </summary>
        protected async void SaveConfigTimesheet()
        {
            PelneRix.Buffer.RPCBuffer resultConfig = await App.client.configTimesheet();

            // Field 0 holds the server time used as the sync reference.
            this._appProps["dateTimeSync"] = resultConfig.fieldAsDateTime[0];
            // The cast applies to TotalSeconds before the multiplication, so the offset is
            // truncated to whole seconds and then scaled: 2.7 s gives 2, then 2000.
            this._appProps["dateTimeSyncDif"] = (int)(DateTime.Now - resultConfig.fieldAsDateTime[0]).TotalSeconds * 1000;
            this._appProps["initialElapsedRealtime"] = App.elapsedRealtime;
            // Each optional field is guarded by fieldCount and falls back to a default. For
            // example, with fieldCount 2, MarcaPonto comes from field 1 and the keys for fields 5
            // to 8 get their defaults.
            this._appProps["MarcaPonto"] = resultConfig.fieldCount > 1 ? resultConfig.fieldAsBool[1] : true;
            // These are cleared first so text from an earlier call does not remain when the
            // response has fewer than five fields.
            this._appProps["TitlePrivacyTermLGPD"] = "";
            this._appProps["TextPrivacyTermLGPD"] = "";
            try
            {
                if (resultConfig.fieldCount >= 5)
                {
                    this._appProps["TitlePrivacyTermLGPD"] = resultConfig.fieldAsString[2];
                    this._appProps["TextPrivacyTermLGPD"] = resultConfig.fieldAsString[3];
                    _acceptTermLGPD = resultConfig.fieldAsBool[4];
                }
            }
            catch
            {
                _acceptTermLGPD = true;
            }

            this._appProps["TemAcessoDispositivo"] = resultConfig.fieldCount > 5 ? resultConfig.fieldAsBool[5] : true;
            this._appProps["TemPerimetroConfigurado"] = resultConfig.fieldCount > 6 ? resultConfig.fieldAsBool[6] : true;
            this._appProps["UtilizaGpsTmz"] = resultConfig.fieldCount > 7 ? resultConfig.fieldAsBool[7] : false;
            this._appProps["tempoMsgMarcacao"] = resultConfig.fieldCount > 8 ? resultConfig.fieldAsInt[8] : 0;
            this._appProps["hasAccess3321"] = false;
            await Xamarin.Forms.Application.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// A blank player id after trimming skips the call entirely; the id must not be null
        /// because Trim is called on it.
        /// </summary>
        protected async void SavePushIdent(string pUserName, string pOneSignalPlayerId, string pDeviceName)
        {
            if (pOneSignalPlayerId.Trim() != "")
            {
                int nrTransacao = 1896153485;
                PelneRix.Buffer.RPCBuffer bufferParam = new PelneRix.Buffer.RPCBuffer();

                bufferParam.writeStringField(true, pUserName);
                bufferParam.writeStringField(false, pOneSignalPlayerId);
                bufferParam.writeStringField(false, pDeviceName);

                // The handle stays 0 if the transaction call throws, so the finally block then
                // terminates with 0.
                uint handle = 0;

                PelneRix.Client.RequestPair[] transacoes = new PelneRix.Client.RequestPair[]
                {
                    new PelneRix.Client.RequestPair((uint)nrTransacao, bufferParam)
                };

                try
                {
                    var result = await App.client.simpleTransactionExecute("ApWebServicesCommunication", "", transacoes, new uint[] { (uint)nrTransacao });

                    handle = result.Item2;
                }
                finally
                {
                    // The finally block terminates the transaction even when the execute call
                    // throws.
                    await App.client.transactionTerminate(handle);
                }
            }
        }

        protected async void SendOfflineEntrys(bool IsKiosk)
        {
            PelneRix.RemoteComponents.VirtualClockInClockOut.OfflineClockInOutHandler offlineClock =
                new PelneRix.RemoteComponents.VirtualClockInClockOut.OfflineClockInOutHandler(App.client, App.database);

            bool sentOfflineEntry = await offlineClock.sendEntrys(false, IsKiosk);

            // The toast is shown only when sendEntrys reports that entries were sent.
            if (sentOfflineEntry)
            {
                ScreenUtils.showOkToast(getDisplayString("OfflineClockInOutSend"), 4000);
            }
        }

        /// <summary>
        /// With maxPage 0, initialize(true) is called and gridRecordCount becomes the badge count.
        /// If initialize returns false, the count is left unchanged; any exception, including one
        /// from terminate, sets it to 0.
        /// </summary>
        public async Task GetBadgeQtdPendingGrid()
        {
            try
            {
                PelneRix.RemoteComponents.Workflow.IWorkflowGridService gridPending = new PelneRix.RemoteComponents.Workflow.WorkflowGridRemote(App.client, "PendenciasWFMobileGrid", "");
                gridPending.maxPage = 0;
                try
                {
                    var (success, mensagemInitialize) = await gridPending.initialize(true).ConfigureAwait(true);
                    if (success)
                    {
                        App.client.BadgeQtdPending = gridPending.gridRecordCount;
                    }
                }
                finally
                {
                    await gridPending.terminate();
                }
            }
            catch
            {
                App.client.BadgeQtdPending = 0;
            }

        }

        /// <summary>
        /// Works like GetBadgeQtdPendingGrid, but it uses this page's serverContext instead of an
        /// empty context and stores the result in DigitalDocumentQty.
        /// </summary>
        public async Task GetDigitalDocumentQtyGrid()
        {
            try
            {
                PelneRix.RemoteComponents.DalriNex.IDalriNexService gridPending = new PelneRix.RemoteComponents.DalriNex.DalriNexRemote(App.client, "DocumentosDigitalizadosContratadoPendentesGrid", this.serverContext);
                gridPending.maxPage = 0;
                try
                {
                    var (success, mensagemInitialize) = await gridPending.initialize(true).ConfigureAwait(true);
                    if (success)
                    {
                        App.client.DigitalDocumentQty = gridPending.gridRecordCount;
                    }
                }
                finally
                {
                    await gridPending.terminate();
                }
            }
            catch
            {
                App.client.DigitalDocumentQty = 0;
            }

        }
    }
}
