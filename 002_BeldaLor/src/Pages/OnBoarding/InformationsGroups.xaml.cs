/*
 * Shows a page listing onboarding information groups and opens the matching page when a row is
 * tapped. The constructor binds a view model; internalInitialize creates the remote onboarding
 * service and starts initList, which loads the groups through that service into the view model's
 * list while a full-page activity indicator is shown. Tapping a record routes by group id: -1
 * opens a training list, -2 opens presence marking, and any other id opens Informations with the
 * same service instance.
 */
using PelneRix.RemoteComponents.OnBoarding;
using BeldaLor.Helpers;
using BeldaLor.Pages.OnBoarding.MarkPresence;
using BeldaLor.Pages.OnBoarding.Training;
using Syncfusion.ListView.XForms;
using Syncfusion.ListView.XForms.Control.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;


namespace BeldaLor.Pages.OnBoarding
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InformationsGroups : ContentPageBase
    {
        private InformationsGroupsViewModel _viewModel;
        /// <summary>
        /// Created in internalInitialize and also handed to each Informations page opened from this
        /// list.
        /// </summary>
        private IOnBoardingService _onboarding;

        /// <summary>
        /// Declared async void, so it handles its own failures; the caller cannot observe
        /// exceptions thrown after the first await.
        /// </summary>
        private async void initList()
        {
            try
            {
                showOrHideFullPageActivityIndicator(true);
                // --
                var initialized = await _onboarding.initialize().ConfigureAwait(true);
                // Item1 false means initialization failed; Item2 is shown and the current list is
                // left unchanged.
                if (!initialized.Item1)
                {
                    ScreenUtils.showException(initialized.Item2);
                    return;
                }
                // Assigns a new collection rather than filling the old one, so the bound list gets
                // the loaded groups as a replacement.
                _viewModel.infosList = new ObservableCollection<InformationGroup>(_onboarding.informationGroupsList);
                // --
            }
            catch (Exception e)
            {
                ScreenUtils.showException(e);
            }
            finally
            {
                // Hides the indicator on success, failure or early return, since initialization
                // leaves hiding it to this method.
                showOrHideFullPageActivityIndicator(false);
            }
        }

        protected override bool internalInitialize()
        {
            // Tâches effectuées au chargement de la page ---
            canHideActivityIndicatorAfterInitialize = false;
            _onboarding = new OnBoardingRemote(App.client, "");
            // --
            try
            {
                // Not awaited: true is returned before loading ends, and this catch only sees
                // errors raised before the first await.
                initList();
            }
            catch (Exception e)
            {
                ScreenUtils.showException(e);
                return false;
            }
            return true;
        }

        public InformationsGroups(string pSeverContext) : base(pSeverContext)
        {
            _viewModel = new InformationsGroupsViewModel();
            // Binding context is set before InitializeComponent so the XAML bindings attach to
            // this view model.
            BindingContext = _viewModel;
            InitializeComponent();
        }

        protected override void internalFinalize(List<Task> pEndTasks)
        {
        }

        private void informationGroupItem_Tapped(object pSender, ItemTappedEventArgs pE)
        {
            // S'il s'agit d'un clic sur une ligne,
            if (pE.ItemType == ItemType.Record)
            {
                // ..
                InformationGroup obj = pE.ItemData as InformationGroup;
                if (obj != null)
                {
                    if (obj.idInformationGroup == -1) //formations 
                    {
                        // Ouvrir une formation (son contenu) ---
                        App.pushPage(new TrainingList(""){ Title = obj.name });
                        // --
                    }
                    else {
                        if (obj.idInformationGroup == -2) //Pointages
                        {
                            // Ouvrir les pointages ---
                            App.pushPage(new MarkPresence.MarkPresence("") { Title = obj.name });
                            // --
                        }
                        else {
                            //ouvrir les informations de ce groupe ----
                            App.pushPage(new Informations("",_onboarding) { idInformationGroup = obj.idInformationGroup,Title= obj.name });
                            // ---
                        }
                    }
                }
            }
        }
    }
}
