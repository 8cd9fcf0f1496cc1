/*
 * Shows the trainings a user can join and the ones they are registered in, switching between the
 * two lists with a segmented control. Through pop-ups the user can sign up, cancel or mark
 * presence. Loading starts in internalInitialize, which builds the training service and fills both
 * view-model collections. Each successful sign-up, cancellation or presence mark made from the
 * details pop-up reloads both lists and then reapplies the segment index kept in listIndex. A
 * tapped item is stored as viewModel.training, and the details pop-up, the sign-up confirmation
 * and the presence page all act on that shared selection.
 */
using PelneRix.RemoteComponents.OnBoarding.Training;
using PelneRix.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Syncfusion.XForms.Buttons;
using BeldaLor.Helpers;
using Xamarin.Forms;
using CommonTypes = PelneRix.RemoteComponents.OnBoarding;
using Syncfusion.ListView.XForms;
using BeldaLor.Pages.PopUp;

namespace BeldaLor.Pages.OnBoarding.Training
{
    public partial class TrainingList : ContentPageBase
    {
        /// <summary>
        /// Each pop-up field is replaced every time its pop-up is opened, so the close methods
        /// always act on the most recently opened instance.
        /// </summary>
        Popup confirmationPopup;
        Popup detailsPopup;
        /// <summary>
        /// Index of the segment the user last selected, so that a reload, which resets to the first
        /// list, can restore the user's view.
        /// </summary>
        private int listIndex = 0;
        ITrainingService remote;

        public TrainingViewModel viewModel;

        public TrainingList(String pSeverContext) : base(pSeverContext)
        {
            // The binding context is set before InitializeComponent, so the XAML bindings resolve
            // against this view model from the start.
            viewModel = new TrainingViewModel();
            this.BindingContext = viewModel;
            InitializeComponent();
            lstTrainings.ItemTemplate = new DataTemplate(new TrainingItemTemplate().LoadDataTemplate);
        }

        protected override void internalFinalize(List<Task> pEndTasks)
        {
            remote.killProcess();
        }


        private async Task initTrainingList()
        {
            try
            {
                showOrHideFullPageActivityIndicator(true);
                // ConfigureAwait(true) resumes on the captured context, so the observable
                // collections are assigned on the UI thread. The registered list is read
                // synchronously after the available list arrives.
                viewModel.trainingList = new ObservableCollection<CommonTypes.Training.Training>(await remote.getAvailableTrainings().ConfigureAwait(true));
                viewModel.trainingListRegistered = new ObservableCollection<CommonTypes.Training.Training> (remote.getRegisteredTrainings());

                // Always shows the first list after loading. Callers that should keep the user's
                // segment call setCurrentList(listIndex) again afterwards.
                viewModel.setCurrentList(0);
            }
            catch (Exception e)
            {
                ScreenUtils.showException(e.Message);
            }
            finally {
                showOrHideFullPageActivityIndicator(false);
            }
        }

        protected override bool internalInitialize()
        {
            try 
            {
                // The async method runs synchronously up to its first incomplete await, so remote
                // is assigned before this returns true.
                initializeInternal();
                return true;
            }
            catch(Exception pError)
            {
                ScreenUtils.showException(pError);
                return false;
            }
        }

        private async void initializeInternal()
        {
                // Cleared because initTrainingList turns the full-page activity indicator on and
                // off itself.
                canHideActivityIndicatorAfterInitialize = false;
                remote = new TrainingRemote(App.client, "");
                try
                {
                    await initTrainingList();
                }
                catch(Exception pError)
                {
                    throw pError;
                }
        }


        void popPage()
        {
            App.getNavigationPage().PopAsync();
        }

        void SfSegmentedControl_SelectionChanged(System.Object pSender, Syncfusion.XForms.Buttons.SelectionChangedEventArgs pE)
        {
            listIndex = pE.Index;
            viewModel.setCurrentList(pE.Index);
        }

        void lstTrainings_ItemTapped(System.Object pSender, Syncfusion.ListView.XForms.ItemTappedEventArgs pE)
        {
            // Only data records open details, so taps on non-record rows are ignored, and so are
            // records whose data is not a Training.
            if (pE.ItemType == ItemType.Record)
            {
                if (pE.ItemData is CommonTypes.Training.Training trainingSelected)
                {
                    viewModel.training = trainingSelected;
                    callPopupDetails(pSender);
                }
            }
        }

        void ToolbarItem_Clicked(object sender, System.EventArgs e)
        {
            // Opens the presence page with only the grid handle and no training id. Once presence
            // is confirmed, the top page of the navigation stack is popped.
            var markPresencePage = new BeldaLor.Pages.OnBoarding.MarkPresence.MarkPresence("", (remote as TrainingRemote).gridRemoteHandle);
            markPresencePage.afterPresenceConfirmed += () => {
                popPage();
            };

            App.pushPage(markPresencePage);
        }


        void closePopupConfirmation()
        {
            confirmationPopup.closePopup();
        }


        void callPopupConfirmation(Button pButton)
        {
            // The pop-up size is 95% of the main page in each dimension, so a 400-wide page gives
            // a 380-wide pop-up.
            confirmationPopup = new Popup(pButton)
            {
                HeightRequest = Xamarin.Forms.Application.Current.MainPage.Height * 0.95,
                WidthRequest = Xamarin.Forms.Application.Current.MainPage.Width * 0.95,
                animationType = PopupAnimationType.patSlideFromRight
            };

            // The content is built inside the template, so a fresh confirmation view is created
            // and wired to this page's close and sign-up handlers.
            confirmationPopup.contentTemplate = new DataTemplate(() =>
            {
                var signup = new TrainingDetailjustificationPopup(viewModel.training);
                signup.closePopUpEvent += closePopupConfirmation;
                signup.signUpEvent += signupOK;
                return signup;
            });
            confirmationPopup.showPopup();
        }

        async void signupOK(Button pButton)
        {
            try
            {
                showOrHideFullPageActivityIndicator(true);
                // The button stays disabled while the subscribe request runs, so repeated taps
                // cannot send duplicate sign-ups.
                pButton.IsEnabled = false;
                (bool, string) result = await remote.subscribe(viewModel.training);
                if (result.Item1)
                {
                    ScreenUtils.showOkToast(string.Format(getDisplayString("SigninSolicitation"), viewModel.training.trainingName));
                    // On success, the confirmation is closed first and then the details pop-up it
                    // was opened from. After that the lists are reloaded and the user's segment is
                    // restored.
                    closePopupConfirmation();
                    closePopupDetails();
                    await initTrainingList();
                    viewModel.setCurrentList(listIndex);
                }
                else
                {
                    pButton.IsEnabled = true;
                    ScreenUtils.showException(result.Item2);
                }

            }
            catch (Exception e)
            {
                ScreenUtils.showException(e.Message);
            }
            finally
            {
                // Runs on every path, so the button is usable again after a success, a refusal or
                // an exception.
                pButton.IsEnabled = true;
                showOrHideFullPageActivityIndicator(false);
            }
        }


        private async void cancelParticipation()
        {
            try
            {
                // The affirmative answer is passed as the accept button, so a true result means the
                // user chose "Yes" and confirmed the cancellation.
                bool result = await DisplayAlert(App.shortAppName, PelneRix.Utils.Translation.getValueFromResource("CancelConfirmationMsg"), PelneRix.Utils.Translation.getValueFromResource("Yes"), PelneRix.Utils.Translation.getValueFromResource("No"));
                if (result)
                {
                    // The details pop-up is closed before the request, so failures are reported
                    // over the list rather than inside the pop-up.
                    closePopupDetails();
                    showOrHideFullPageActivityIndicator(true);
                    (bool, string) operationResult = await remote.cancelParticipation(viewModel.training);
                    if (operationResult.Item1)
                    {
                        ScreenUtils.showOkToast(string.Format(getDisplayString("CancelParticipationMessage"), viewModel.training.trainingName));
                        await initTrainingList();
                        viewModel.setCurrentList(listIndex);
                    }
                    else
                        ScreenUtils.showOkToast(operationResult.Item2);
                }
            }
            catch (Exception e)
            {
                ScreenUtils.showException(e.Message);
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
            }

        }
        private void markPresence()
        {
            // Unlike the toolbar entry, this passes the selected training's class id. Confirmation
            // then closes details, reloads and keeps the current segment.
            var markPresencePage = new BeldaLor.Pages.OnBoarding.MarkPresence.MarkPresence("", (remote as TrainingRemote).gridRemoteHandle, viewModel.training.idClassTraining);
            markPresencePage.afterPresenceConfirmed += async () => {
                closePopupDetails();
                await initTrainingList();
                viewModel.setCurrentList(listIndex);
            };

            App.pushPage(markPresencePage);
        }

        void closePopupDetails()
        {
            detailsPopup.closePopup();
        }


        void callPopupDetails(object pSender)
        {
            detailsPopup = new Popup(pSender)
            {
                HeightRequest = Xamarin.Forms.Application.Current.MainPage.Height * 0.95,
                WidthRequest = Xamarin.Forms.Application.Current.MainPage.Width * 0.95,
                animationType = PopupAnimationType.patSlideFromRight
            };

            // Each details view is wired to sign-up, close, cancel and presence handlers, and all
            // of them read viewModel.training.
            detailsPopup.contentTemplate = new DataTemplate(() =>
            {
                var details = new TrainingDetailPopup(viewModel.training);
                details.signUpEvent += callPopupConfirmation;
                details.closePopUpEvent += closePopupDetails;
                details.cancelParticipationEvent += cancelParticipation;
                details.markPresenceEvent += markPresence;

                return details;
            });
            detailsPopup.showPopup();
        }

        private void BackBtn_Clicked(object sender, System.EventArgs e)
        {
            popPage();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Takes the iOS safe-area insets but zeroes the bottom one, so the toolbar is padded
            // only away from the top and side screen edges.
            var Padding = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(On<Xamarin.Forms.PlatformConfiguration.iOS>());
            Padding.Bottom = 0;
            CustomToolbar.Padding = Padding;
        }
    }
}
