/*
 * Drives a page for creating or viewing a medical certificate through a remote service, which
 * holds the key, the current record and the edit state. Before the page initializes, currentKey
 * must be set, because initializeAsync passes it to the service, starts it, and builds one field
 * model per header record. It then either locates the existing record or starts an insert, binds
 * every field to the current record, and lists the visible ones grouped by groupName. Tapping next
 * opens the photo page on the same service.
 */
using PelneRix.Buffer;
using PelneRix.RemoteComponents.MedicalCertificate;
using BeldaLor.CustomUIComponents.Provider;
using BeldaLor.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Syncfusion.ListView.XForms;
using Syncfusion.DataSource;

namespace BeldaLor.Pages.MedicalCertificate
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MedicalCertificatePost : ContentPageBase
    {
        private IMedicalCertificateService _medicalCertificate;
        protected ApProviderFieldGenerator _providerFieldGenerator;

        /// <summary>
        /// Built only after the service starts, so the field generator can use the service's
        /// provider.
        /// </summary>
        private ApProvider _apProvider;
        public event ExitObject onExitObject;

        /// <summary>
        /// Zero means a new certificate and any positive value means an existing record; pageTitle
        /// and isNewRecord are both worked out from it.
        /// </summary>
        private int _currentKey;
        public string pageTitle
        {
            get
            {
                if (_currentKey > 0)
                {
                    return LocalizationExtension.getDisplayString("Certificate");
                }
                else
                {
                    return LocalizationExtension.getDisplayString("NewCertificate");
                }
            }
        }

        /// <summary>
        /// The setter also raises change notices for isNewRecord and pageTitle, since both depend
        /// on the key; for example, setting 7 makes isNewRecord false and the title use the
        /// "Certificate" string.
        /// </summary>
        public int currentKey
        {
            get
            {
                return _currentKey;
            }
            set
            {
                _currentKey = value;
                OnPropertyChanged("currentKey");
                OnPropertyChanged("isNewRecord");
                OnPropertyChanged("pageTitle");
            }
        }

        public bool isNewRecord
        {
            get
            {
                return _currentKey == 0;
            }
        }

        /// <summary>
        /// When true, an existing record is not put into update state and the photo page opens
        /// read-only; the setter raises no change notice.
        /// </summary>
        private bool _disabled;
        public bool disabled
        {
            get
            {
                return _disabled;
            }
            set
            {
                _disabled = value;
            }
        }

        /// <summary>
        /// Holds every field built from the header, while the observable collection holds only the
        /// filtered subset bound to the list.
        /// </summary>
        protected List<ApProviderFieldModel> _providerFields = new List<ApProviderFieldModel>();
        protected ObservableCollection<ApProviderFieldModel> _visibleProviderFields = new ObservableCollection<ApProviderFieldModel>();

        public MedicalCertificatePost(string pServerContext) : base(pServerContext)
        {
            InitializeComponent();
            _medicalCertificate = new MedicalCertificateRemote(App.client);
            // Data shaping plus the groupName descriptor lets groups form as fields are added to
            // the bound collection.
            lstMedicalCertificateFields.DataSource.LiveDataUpdateMode = LiveDataUpdateMode.AllowDataShaping;
            lstMedicalCertificateFields.DataSource.GroupDescriptors.Add(new GroupDescriptor(){ PropertyName = "groupName" });
        }

        /// <summary>
        /// Tells a subscriber, if there is one, that the page is closing.
        /// </summary>
        protected override void internalFinalize(List<Task> pEndTasks)
        {
            if (onExitObject != null) onExitObject();
        }

        protected override bool internalInitialize()
        {
            // The page keeps its activity indicator up after initialize returns, because loading
            // goes on in initializeAsync. That method hides it on success, and on failure after it
            // shows the error.
            canHideActivityIndicatorAfterInitialize = false;

            initializeAsync();

            return true;
        }

        private async void initializeAsync()
        {
            //guarda o key a ser pesquisado/incluído na classe remota
            _medicalCertificate.setCurrentKey(currentKey);

            // ConfigureAwait(true) resumes on the calling context, so the list and field updates
            // that follow stay on the UI thread.
            var initResult = await _medicalCertificate.initialize().ConfigureAwait(true);
            bool success = initResult.Item1;
            string errorMessage = initResult.Item2;
            if (success)
            {
                _apProvider = new ApProvider();
                _apProvider.providerService = _medicalCertificate.provider;
                _providerFieldGenerator = new ApProviderFieldGenerator(_apProvider);
                lstMedicalCertificateFields.ItemsSource = _visibleProviderFields;

                foreach (RPCRecord lHeader in _medicalCertificate.getHeaderInfo())
                {
                    _providerFields.Add(_providerFieldGenerator.getApProviderFieldInstance(lHeader));
                }

                // If locating fails the error is shown, but the fields are still bound and listed.
                if (currentKey > 0)
                {
                    var locateResult = await _medicalCertificate.locateRecord(currentKey);
                    success = locateResult.Item1;
                    errorMessage = locateResult.Item2;
                    if (!success)
                    {
                        ScreenUtils.showException(errorMessage);
                    }

                    if (!_disabled)
                    {
                        _medicalCertificate.startUpdateState();
                    }
                }
                else
                {
                    await _medicalCertificate.startInsertState();
                }

                // Binds the fields to the record before they are listed, so each shown field has a
                // record behind it.
                repaint();

                // BeginInit and EndInit batch the additions, so the list regroups once rather than
                // once per field.
                lstMedicalCertificateFields.DataSource.BeginInit();
                foreach (ApProviderFieldModel lField in _providerFields)
                {
                    // Only visible, non-object fields are listed, and two fields are also left out
                    // by name.
                    if (lField.isVisible && lField.dataType != RPCFieldType.dtObject && lField.name != "LWF_CdiLancamentoWF" && lField.name != "CON_CdiContratado")
                    {
                        _visibleProviderFields.Add(lField);
                    }

                    // This field is filled from the client's employeeId whether or not it is
                    // listed.
                    if (lField.name == "PEX_CdiContratado")
                    {
                        lField.fieldValue = App.client.employeeId;
                    }
                }
                lstMedicalCertificateFields.DataSource.EndInit();

                showOrHideFullPageActivityIndicator(false);
            }
            else
            {
                ScreenUtils.showException(errorMessage);
                showOrHideFullPageActivityIndicator(false);
            }
        }

        /// <summary>
        /// Points every field, listed or not, at the record the service holds at call time.
        /// </summary>
        private void repaint()
        {
            foreach (ApProviderFieldModel f in _providerFields)
            {
                f.recordOwner = _medicalCertificate.getCurrentRecord();
            }
        }

        /// <summary>
        /// The photo page's key is the integer in the current record's first column; the activity
        /// indicator is hidden in finally even if pushing the page throws.
        /// </summary>
        private void callNextStep()
        {
            showOrHideFullPageActivityIndicator(true);
            try
            {
                RPCRecord phCertificate = _medicalCertificate.getCurrentRecord();
                MedicalCertificatePhoto lMedicalCertificatePhoto = new MedicalCertificatePhoto("", _medicalCertificate);
                lMedicalCertificatePhoto.currentKey = phCertificate[0].asInteger;
                lMedicalCertificatePhoto.readOnly = disabled;
                lMedicalCertificatePhoto.onAfterPostPhoto += doPopPage;
                App.pushPage(lMedicalCertificatePhoto,this.Navigation);
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
            }
        }

        /// <summary>
        /// Runs when the photo page reports a post and pops the top page of the app's navigation
        /// page without awaiting it.
        /// </summary>
        private void doPopPage()
        {
            App.getNavigationPage().PopAsync();
        }

        private void btnNext_Tapped(object pSender, System.EventArgs pE)
        {
            callNextStep();
        }
    }
}
