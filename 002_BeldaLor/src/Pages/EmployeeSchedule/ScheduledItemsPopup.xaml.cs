/*
 * Shows a popup for cancelling one scheduled item, using the schedule service passed in by the
 * owner. initialize sets the view as its own binding context and starts the service's
 * initialization without waiting for it. The cancel button sends cdiConAgendaSaudePop to the
 * service. On success it refreshes the EmployeeSchedule page if that page is on top of the
 * navigation stack and shows a toast; on failure it shows the returned message. The owning popup
 * is closed after every attempt.
 */
using System;
using System.Threading.Tasks;
using PelneRix.RemoteComponents;
using PelneRix.RemoteComponents.EmployeeSchedule;
using BeldaLor.CustomUIComponents;
using BeldaLor.CustomUIComponents.Inputs;
using BeldaLor.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.EmployeeSchedule
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScheduledItemsPopup : ContentView
    {

        IEmployeeScheduleService _employeeSchedule;

        private readonly Pages.PopUp.Popup _owner;
        public int cdiConAgendaSaudePop { get; set; }
        public string dssAgendaPop { get; set; }
        public DateTime dtdDataPop { get; set; }
        public DateTime dtdHoraPop { get; set; }
        public string dssProfissionalPop { get; set; }

        public Command closeCommand { get; internal set; }

        public Command setCancelScheduleCommand { get; internal set; }


        public ScheduledItemsPopup(Pages.PopUp.Popup pOwner, IEmployeeScheduleService pEmployeeSchedule)
        {
            _owner = pOwner;
            _employeeSchedule = pEmployeeSchedule;
            InitializeComponent();
        }

        /// <summary>
        /// Because this is async void, initialize returns before the service finishes. Errors are
        /// caught and shown here, since no caller can observe them.
        /// </summary>
        private async void initList()
        {
            try
            {
                await _employeeSchedule.initialize().ConfigureAwait(true);

                

            }
            catch (Exception ex)
            {
                ScreenUtils.showException(ex);
            }
        }
        internal void initialize()
        {
            // Binding to itself lets the XAML read the Pop properties and commands directly.
            BindingContext = this;
            initList();
        }


        async void btn_Cancel_Agend_Click(object pSender, System.EventArgs pE)
        {
            try
            {

                (bool vvalRetorno, string vdssMensagem) = await _employeeSchedule.setCancelSchedule(cdiConAgendaSaudePop);

                if(vvalRetorno == true)
                {
                    var navStack = App.getNavigationPage().Navigation.NavigationStack;
                    // Only the last page of the stack is checked. If it is not an
                    // EmployeeSchedule, the cast gives null and the grid refresh is skipped.
                    var topPage = navStack[navStack.Count - 1] as EmployeeSchedule;
                    if(topPage is not null)
                    {
                        topPage.refreshGrid();
                    }

                    ScreenUtils.showOkToast(LocalizationExtension.getDisplayString("CancelSchelSuccessMsg"));
                }

                if(vvalRetorno == false)
                {
                    ScreenUtils.showException(vdssMensagem);
                }

                
                
            }
            catch (Exception ex)
            {
                ScreenUtils.showException(ex);
               
            }finally
            {
                // Runs after success, failure or an exception, so the popup closes after a single
                // cancel attempt.
                _owner.closePopup();
            }
        }



        public VisualElement getTitleElement()
        {
            return lblTitulo;
        }
       


    }
}
