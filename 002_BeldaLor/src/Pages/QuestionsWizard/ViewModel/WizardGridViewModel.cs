/*
 * Loads questionaries from the wizard service into a bindable collection. When one is picked
 * through SelectedItemCommand, it either shows a landing popup first or pushes the questions page
 * directly. The popup's open action closes the popup and then takes the same push path, and each
 * pushed page is handed the handlers of QuestionaryFinishedEvent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using PelneRix.RemoteComponents.QuestionsWizard.Model;
using PelneRix.RemoteComponents.QuestionsWizard.Service;
using BeldaLor.Pages.PopUp;
using BeldaLor.Services;
using Xamarin.Forms;

namespace BeldaLor.Pages.QuestionsWizard.ViewModel
{
    public class WizardGridViewModel : BaseViewModel
    {
        private ObservableCollection<Questionary> _questionaries;
        private IWizardQuestionService _remote;
        private Popup _landingPagePopup;

        public event HandleEventQuestionary QuestionaryFinishedEvent;

        public ObservableCollection<Questionary> questionaries
        {
            get
            {
                return _questionaries;
            }
            set
            {
                setProperty(ref _questionaries, value, "questionaries");
            }
        }

        //------------------------------------------------------------------- COMMANDS
        public Command<object> SelectedItemCommand { get; set; }

        //-------------------------------------------------------------------METHOD
        public WizardGridViewModel(IWizardQuestionService pRemote, string pGridTitle, string pScreenTitle)
        {
            SelectedItemCommand = new Command<object>(SelectedItem);

            this.gridTitle = pGridTitle;
            _remote = pRemote;
            this.screenTitle = pScreenTitle;
        }
        private void showLandingPage(Questionary pQuestionary)
        {
            // Only one landing popup exists at a time; a selection made while it is open is
            // ignored until its close handler resets the field.
            if (_landingPagePopup == null)
            {
                // Sized to 95% of the main page, so a page 800 units high gives a popup 760 high.
                _landingPagePopup = new Popup(null)
                {
                    HeightRequest = Application.Current.MainPage.Height * 0.95,
                    WidthRequest = Application.Current.MainPage.Width * 0.95,
                    animationType = PopupAnimationType.patSlideFromRight
                };

                // The template captures pQuestionary, so the page it builds shows the questionary
                // selected when this popup was created.
                _landingPagePopup.contentTemplate = new DataTemplate(() =>
                {
                    var lPopupLandingPage = new PopupLandingPage(pQuestionary);
                    lPopupLandingPage.exitAction += () => { _landingPagePopup?.closePopup(); };
                    lPopupLandingPage.openAction += () => { _landingPagePopup?.closePopup(); callQuestionsPage(pQuestionary); };
                    return lPopupLandingPage;

                });

                _landingPagePopup.onPopupClose += (pSender, pArgs) => { _landingPagePopup = null; };

                _landingPagePopup.showPopup();
            }
        }
        private void callQuestionsPage(Questionary pQuestionary)
        {
            var page = new WizardMainPage(pQuestionary, _remote);
            // Adds the handlers subscribed at this moment; handlers added to
            // QuestionaryFinishedEvent later are not forwarded to this page, and with none
            // subscribed nothing is added.
            page.QuestionaryFinished += QuestionaryFinishedEvent;
            App.pushPage(page, null);
        }
        private void SelectedItem(object pItem)
        {
            // A parameter that is not a Questionary becomes null and the next line throws
            // NullReferenceException.
            var item = pItem as Questionary;

            if (item.isShowApresentationPage)
            {
                showLandingPage(item);
            }
            else
            {
                callQuestionsPage(item);
            }
        }
        public string gridTitle { get; set; }
        public async Task<List<Questionary>> getQuestionaries()
        {
            return await _remote.getQuestionaries();
        }
        public async Task initGrid()
        {
            var lResp = await _remote.getQuestionaries();
            // Replacing the whole collection goes through the property setter so bound views get a
            // change notification.
            this.questionaries = new ObservableCollection<Questionary>(lResp);

        }
        public string screenTitle { get; set; }
    }
}
