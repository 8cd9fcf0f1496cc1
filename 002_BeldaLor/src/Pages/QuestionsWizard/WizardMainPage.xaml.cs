/*
 * Runs a questionnaire as a wizard. Each question of a Questionary becomes one tab of an
 * SfTabView. A selected alternative that carries follow-up questions opens them one at a time in
 * stacked pop-ups before the wizard moves to the next tab. Loading, saving, cancelling and closing
 * go through the IWizardQuestionService passed in, and each answer view is checked through
 * IWizardValidade before moving on. Tab index and question index match, so SelectedIndex indexes
 * _questionary.questions directly, while questionIndex holds the same position counted from 1. Two
 * parallel lists track the open follow-up pop-ups, and walking back up that chain decides which
 * follow-up comes next.
 */
using PelneRix.RemoteComponents.QuestionsWizard.Model;
using PelneRix.RemoteComponents.QuestionsWizard.Service;
using BeldaLor.Helpers;
using BeldaLor.Pages.PopUp;
using BeldaLor.Pages.QuestionsWizard.Inteface;
using BeldaLor.Pages.QuestionsWizard.QuestionTypes;
using Syncfusion.XForms.TabView;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;
using VisualElement = Xamarin.Forms.VisualElement;

namespace BeldaLor.Pages.QuestionsWizard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WizardMainPage : ContentPageBase
    {
        private IWizardQuestionService _remote;
        private Questionary _questionary;
        /// <summary>
        /// Open follow-up pop-ups in opening order; entries are added and removed together with
        /// _ListPopUpAbertos, so position i of both lists describes the same pop-up.
        /// </summary>
        private readonly List<Popup> _ListSubQuestion = new List<Popup>();
        /// <summary>
        /// Questions shown by the open follow-up pop-ups, newest last; GetParent scans it from the
        /// end to find which open question led to a given follow-up.
        /// </summary>
        private readonly List<Question> _ListPopUpAbertos = new List<Question>();
        /// <summary>
        /// Raised by closeQuestionary after the questionary has been destroyed on the service and
        /// before the page is popped.
        /// </summary>
        public event HandleEventQuestionary QuestionaryFinished;
        /// <summary>
        /// Position of the current question counted from 1; the navigation methods set it to
        /// SelectedIndex + 1.
        /// </summary>
        private int _questionIndex = 1;
        /// <summary>
        /// Built on first use by callPopupFinalizationOrOkToast and then reused for later
        /// finalizations.
        /// </summary>
        private Popup _confirmationPopup;
        /// <summary>
        /// Built for the question passed in whenever it is null; its close handler sets it back to
        /// null.
        /// </summary>
        private Popup _HelpPopup;
        /// <summary>
        /// Only stores its arguments; questions are fetched later, when the base class calls
        /// internalInitialize.
        /// </summary>
        public WizardMainPage(Questionary pQuestionary, IWizardQuestionService pRemote) : base("")
        {
            InitializeComponent();
            _questionary = pQuestionary;
            _remote = pRemote;

            BindingContext = this;
        }

        public int questionIndex
        {
            get
            {
                return _questionIndex;
            }
            set
            {
                // Example: with 5 questions, setting 5 shows Finish and any lower value shows
                // Proceed.
                btNext.Text = value == _questionary.questions.Count ? LocalizationExtension.getDisplayString("Finish") : LocalizationExtension.getDisplayString("Proceed");
                // Stored before the counter is read below, because questionPageCounter and
                // showOrHideHelpButton read the new value.
                _questionIndex = value;
                lblPageCounter.Text = questionPageCounter.ToUpper();
            }
        }

        public string questionPageCounter
        {
            get
            {
                // Reading the counter also refreshes the help button for questions[questionIndex -
                // 1], so every counter update keeps the button in step with the question shown.
                showOrHideHelpButton();
                // The current position from 1 and the total count are the format arguments, e.g. 3
                // and 5 on the third of five questions.
                return string.Format(LocalizationExtension.getDisplayString("SomethingOneOfMany"), LocalizationExtension.getDisplayString("Question"), questionIndex, _questionary.questions.Count);
            }
        }

        /// <summary>
        /// async void, so callers go on without waiting for the alert to close.
        /// </summary>
        private async void showErrorMessage(string pMessage)
        {
            await DisplayAlert(LocalizationExtension.getDisplayString("ObrigatoryAnswer"), pMessage, LocalizationExtension.getDisplayString("Proceed"));
        }

        private (bool, string) checkObrigatoryAnswer(View pContent)
        {
            // Every view built by getPagesAcordingQuestion and getDataTemplate reaches this cast;
            // a view that does not implement IWizardValidade makes it throw InvalidCastException.
            IWizardValidade controlTemplate = (IWizardValidade)pContent;
            // Item1 tells whether the answer may be accepted, Item2 carries the message that
            // showErrorMessage shows when it may not.
            return controlTemplate.IsValid();
        }

        /// <summary>
        /// Builds the tab page for a main question from its evaluation mode; both Rule and Slider
        /// use RangeSlider here, while getDataTemplate gives Rule its own Rule view.
        /// </summary>
        private SfTabItem getPagesAcordingQuestion(Question question)
        {
            switch (question.mdEvaluation)
            {
                case mdEvaluation.Qualitative_Check:
                    return new SfTabItem() { Content = new Check(question) };
                case mdEvaluation.Dissertative:
                    return new SfTabItem() { Content = new Dissertation(question) };
                case mdEvaluation.Quantitative:
                    return new SfTabItem() { Content = new Quantitative(question) };
                case mdEvaluation.Qualitative_Radio:
                    return new SfTabItem() { Content = new Radio(question) };
                case mdEvaluation.Rule:
                    return new SfTabItem() { Content = new RangeSlider(question) };
                case mdEvaluation.Rule_Rating:
                    return new SfTabItem() { Content = new Rating(question) };
                case mdEvaluation.Rule_Satisfaction:
                    return new SfTabItem() { Content = new Satisfaction(question) };
                case mdEvaluation.Combo:
                    return new SfTabItem() { Content = new Combo(question) };
                case mdEvaluation.Slider:
                    return new SfTabItem() { Content = new RangeSlider(question) };
                case mdEvaluation.Qualitative_Tabulated:
                    return new SfTabItem() { Content = new QualitativeTabuled(question) };
                default:
                    // An unlisted mode stops building the tabs; initQuestionsList catches this and
                    // closes the questionary.
                    throw new NotImplementedException("Evaluation mode not defined");
            }
        }

        /// <summary>
        /// Adds tabs in the order of _questionary.questions, which keeps tab index equal to
        /// question index for every lookup through SelectedIndex.
        /// </summary>
        private TabItemCollection getQuestionsPages()
        {
            List<Question> lista = _questionary.questions;
            TabItemCollection pItems = new TabItemCollection();
            foreach (var question in lista)
            {
                pItems.Add(getPagesAcordingQuestion(question));
            }
            return pItems;
        }

        protected override void internalFinalize(List<System.Threading.Tasks.Task> pEndTasks)
        {
        }

        /// <summary>
        /// Started by internalInitialize without being awaited: fetches questions from the service,
        /// replaces _questionary.questions with them, then builds the tabs and the counter from
        /// that list.
        /// </summary>
        private async void initQuestionsList()
        {
            // Cleared before the full-page indicator is shown; the finally block below hides the
            // indicator itself once loading ends.
            canHideActivityIndicatorAfterInitialize = false;
            try
            {
                showOrHideFullPageActivityIndicator(true);
                // Must be stored before getQuestionsPages and questionPageCounter run, as both
                // read _questionary.questions.
                _questionary.questions = await _remote.getQuestions(_questionary);
                tabViewItems.Items = getQuestionsPages();
                lblPageCounter.Text = questionPageCounter.ToUpper();
            }
            catch (Exception Ex)
            {
                // Any failure while fetching or building shows the error and leaves the
                // questionnaire through closeQuestionary.
                ScreenUtils.showException(Ex);
                closeQuestionary();
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
            }
        }

        /// <summary>
        /// Returns true as soon as loading has started; since initQuestionsList is async void, its
        /// errors are handled inside it and never reach this catch.
        /// </summary>
        protected override bool internalInitialize()
        {
            try
            {
                initQuestionsList();
                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // Takes the alternatives of the question on the current tab to look for follow-ups
            // once the answer passes validation.
            showConditionalQuestionIfhas(_questionary.questions[this.tabViewItems.SelectedIndex].alternatives);

        }

        /// <summary>
        /// Builds the view for a follow-up question shown in a pop-up, padded by 15 on every side.
        /// </summary>
        private View getDataTemplate(Question pQuestion)
        {
            pQuestion.groupName = "";
            var padding = new Thickness(15);
            switch (pQuestion.mdEvaluation)
            {
                case mdEvaluation.Qualitative_Check:
                    var check = new BeldaLor.Pages.QuestionsWizard.QuestionTypes.Check(pQuestion) { Padding = padding };
                    return check;
                case mdEvaluation.Dissertative:
                    var dissertation = new BeldaLor.Pages.QuestionsWizard.QuestionTypes.Dissertation(pQuestion) { Padding = padding };
                    return dissertation;
                case mdEvaluation.Quantitative:
                    var quantitative = new BeldaLor.Pages.QuestionsWizard.QuestionTypes.Quantitative(pQuestion) { Padding = padding };
                    return quantitative;
                case mdEvaluation.Qualitative_Radio:
                    var radio = new BeldaLor.Pages.QuestionsWizard.QuestionTypes.Radio(pQuestion) { Padding = padding };
                    return radio;
                case mdEvaluation.Rule:
                    var QuestionTypesRange = new BeldaLor.Pages.QuestionsWizard.QuestionTypes.Rule(pQuestion) { Padding = padding };
                    return QuestionTypesRange;
                case mdEvaluation.Rule_Rating:
                    var QuestionTypesRating = new BeldaLor.Pages.QuestionsWizard.QuestionTypes.Rating(pQuestion) { Padding = padding };
                    return QuestionTypesRating;
                case mdEvaluation.Rule_Satisfaction:
                    var QuestionTypesSatisfaction = new BeldaLor.Pages.QuestionsWizard.QuestionTypes.Satisfaction(pQuestion) { Padding = padding };
                    return QuestionTypesSatisfaction;
                case mdEvaluation.Combo:
                    var QuestionTypesCombo = new BeldaLor.Pages.QuestionsWizard.QuestionTypes.Combo(pQuestion) { Padding = padding };
                    return QuestionTypesCombo;
                case mdEvaluation.Slider:
                    var QuestionTypesNumeric = new BeldaLor.Pages.QuestionsWizard.QuestionTypes.RangeSlider(pQuestion) { Padding = padding };
                    return QuestionTypesNumeric;
                case mdEvaluation.Qualitative_Tabulated:
                    var QuestionTypesTabulate = new BeldaLor.Pages.QuestionsWizard.QuestionTypes.QualitativeTabuled(pQuestion) { Padding = padding };
                    return QuestionTypesTabulate;
                default:
                    throw new NotImplementedException("Evaluation mode not defined");
            }
        }

        /// <summary>
        /// An invalid answer on the current tab only shows its message; nothing moves.
        /// </summary>
        private void showConditionalQuestionIfhas(List<Alternative> pAlternatives)
        {
            (bool, string) lResult = checkObrigatoryAnswer(this.tabViewItems.Items[this.tabViewItems.SelectedIndex].Content);
            if (lResult.Item1)
            {
                // The first selected alternative with follow-ups wins: its list starts a new
                // pop-up chain at index 0 and the method returns, so later alternatives are not
                // looked at.
                foreach (Alternative item in pAlternatives)
                {
                    if (item.isSelected && item.conditionalQuestion != null &&
                        item.conditionalQuestion.Count > 0)
                    {
                        // Both tracking lists are emptied so the new chain has only the step on
                        // screen as the parent GetParent falls back to.
                        _ListSubQuestion.Clear();
                        _ListPopUpAbertos.Clear();
                        callConditionalPopup(item.conditionalQuestion, 0);
                        return;
                    }
                }
                // No follow-ups to ask: go to the next tab, or offer submission on the last one.
                verifyAndShowMessageIfLastQuestion();
            }
            else
            {
                showErrorMessage(lResult.Item2);
            }
        }

        /// <summary>
        /// Closes every tracked pop-up and empties both lists; used before changing tab and before
        /// submitting.
        /// </summary>
        private void CloseAllPopUp()
        {
            foreach (var item in _ListSubQuestion)
            {
                item?.closePopup();
            }
            _ListSubQuestion.Clear();
            _ListPopUpAbertos.Clear();
        }

        private async void verifyAndShowMessageIfLastQuestion()
        {
            // Example: with 4 questions the last tab has SelectedIndex 3.
            if (tabViewItems.SelectedIndex == _questionary.questions.Count - 1)
            {
                bool result = await DisplayAlert("", LocalizationExtension.getDisplayString("SurveySend"), LocalizationExtension.getDisplayString("Submit"), LocalizationExtension.getDisplayString("Review"));
                // Review returns false and leaves the page and any open pop-ups as they are.
                if (result)
                {
                    CloseAllPopUp();
                    // Saving with quaFinalize is what makes saveQuestionary go on to the
                    // completion pop-up or toast.
                    saveQuestionary(_questionary, QuestionaryUserActions.quaFinalize);
                }
            }
            else
            {
                showNextQuestion();
            }
        }

        /// <summary>
        /// Opens a pop-up for pQuestion[idxQuestion] on top of any open ones; pQuestion is the
        /// follow-up list of one selected alternative, and the index lets Next move to the next
        /// sibling.
        /// </summary>
        private void callConditionalPopup(List<Question> pQuestion, int idxQuestion)
        {
            Popup _conditionalQuestion = null;
            // The view is built once, outside the template, so the Next handler validates the same
            // instance the user edits.
            var popUpContent = getDataTemplate(pQuestion[idxQuestion]);
            // Sized at 95% of the main page, e.g. 760 by 380 on an 800 by 400 page.
            _conditionalQuestion = new Popup(null)
            {
                HeightRequest = ((VisualElement)Application.Current.MainPage).Height * 0.95,
                WidthRequest = ((VisualElement)Application.Current.MainPage).Width * 0.95,
                animationType = PopupAnimationType.patSlideFromRight
            };

            // Both lists grow together here and shrink together in the Back handler, keeping their
            // positions aligned.
            _ListSubQuestion.Add(_conditionalQuestion);
            _ListPopUpAbertos.Add(pQuestion[idxQuestion]);
            _conditionalQuestion.contentTemplate = new DataTemplate(() => {
                popUpContent.BackgroundColor = Xamarin.Forms.Color.FromHex("#F4F6FC");
                return popUpContent;
            });
            _conditionalQuestion.footerTemplate = new DataTemplate(() =>
            {
                Button LastQuestion = new Button()
                {
                    Text = LocalizationExtension.getDisplayString("BackButton"),
                    Style = (Style)Application.Current.Resources["SimpleButton"],
                    FontSize = 17,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                // Back closes only this pop-up and drops it from both lists, so the pop-up
                // beneath, if any, is on screen again with its answer kept.
                LastQuestion.Clicked += new EventHandler((pSender, pE) =>
                {
                    _ListSubQuestion.Remove(_conditionalQuestion);
                    _ListPopUpAbertos.Remove(pQuestion[idxQuestion]);
                    _conditionalQuestion?.closePopup();
                });

                Button NextQuestion = new Button()
                {
                    Text = LocalizationExtension.getDisplayString("Next"),
                    Style = (Style)Application.Current.Resources["DefaultButton"],
                    FontSize = 17,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // Next picks what follows this question in this order: its own follow-ups, then
                // its next sibling, then the next sibling of an ancestor, and last the main flow.
                NextQuestion.Clicked += new EventHandler((pSender, pE) =>
                {
                    (bool, string) lResult = checkObrigatoryAnswer(popUpContent);
                    if (lResult.Item1)
                    {
                        // A question answered without choices (free text, numeric) has no
                        // selected alternative, and so no follow-ups of its own.
                        Alternative alternative = pQuestion[idxQuestion].alternatives.FirstOrDefault(w => w.isSelected == true);
                        int newIndex = idxQuestion + 1;
                        if (alternative?.conditionalQuestion != null &&
                               alternative.conditionalQuestion.Count > 0)
                        {
                            // Nested pop-ups open on top of this one; none is closed until the
                            // chain ends.
                            callConditionalPopup(alternative.conditionalQuestion, 0);
                        }
                        else if (pQuestion.Count > newIndex)
                        {
                            callConditionalPopup(pQuestion, newIndex);
                        }
                        else
                        {
                            // Set when an ancestor still has a sibling left to ask, which stops
                            // the move to the main flow below.
                            bool isConditionalOnParent = false;
                            int lastIndex = _ListPopUpAbertos.Count() - 1;
                            // With one pop-up open its parent is the step on screen, whose list
                            // the sibling test above has already covered, so the walk is skipped.
                            if (lastIndex > 0)
                            {
                                var lastQuestion = _ListPopUpAbertos[lastIndex];
                                var lastQuestionParent = GetParent(_ListPopUpAbertos, lastQuestion);

                                // Walks up from the newest pop-up through its parents. Example:
                                // step S selects follow-ups [A, B] and A selects [A1]; Next on A1
                                // finds parent A, whose list [A1] has no more entries, then moves
                                // up to S, where A is index 0 of two, so B opens at index 1.
                                for (; lastIndex >= 0; lastIndex--, lastQuestionParent = GetParent(_ListPopUpAbertos, lastQuestionParent))
                                {
                                    if (lastQuestionParent != null)
                                    {
                                        // The parent's selected alternative is the one whose list
                                        // holds lastQuestion.
                                        var selectedConditionalAlternative = lastQuestionParent.alternatives.FirstOrDefault(w => w.isSelected == true);
                                        var lastQuestionIndex = selectedConditionalAlternative.conditionalQuestion.IndexOf(lastQuestion);
                                        // A list of one entry has no sibling to open, so the walk
                                        // moves on to the next parent.
                                        if (selectedConditionalAlternative.conditionalQuestion != null && (selectedConditionalAlternative.conditionalQuestion.Count()) > 1)
                                        {
                                            if (lastQuestionIndex < selectedConditionalAlternative.conditionalQuestion.Count() - 1)
                                            {
                                                isConditionalOnParent = true;
                                                callConditionalPopup(selectedConditionalAlternative.conditionalQuestion, lastQuestionIndex + 1);
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // No parent found: the top of the chain is reached.
                                        break;
                                    }
                                    // The current parent becomes the child for the next round, and
                                    // the loop header looks up that child's parent.
                                    lastQuestion = lastQuestionParent;
                                }
                            }
                            // Every ancestor list is used up, so the chain is done and the wizard
                            // returns to the main flow.
                            if (!isConditionalOnParent)
                                verifyAndShowMessageIfLastQuestion();

                        }
                    }
                    else
                    {
                        showErrorMessage(lResult.Item2);
                    }
                });

                StackLayout result = new StackLayout()
                {
                    BackgroundColor = Xamarin.Forms.Color.FromHex("#F4F6FC"),
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(20),
                    Children =
                  {
                            LastQuestion,
                            NextQuestion
                  }
                };
                return result;
            });

            _conditionalQuestion.showPopup();
        }

        /// <summary>
        /// Scans the open pop-ups from newest to oldest and returns the first whose selected
        /// alternative lists pAtual among its follow-ups, else the question of the step on
        /// screen, which opened the first pop-up. A question with no selected alternative (free
        /// text, numeric) has no follow-ups, so it is passed over.
        /// </summary>
        private Question GetParent(List<Question> pPopupAbertos, Question pAtual)
        {
            // The selected alternative's follow-up list must contain pAtual; with no selected
            // alternative the null-conditional result is null, and null compared with 0 gives
            // false.
            bool isParent(Question pQuestion) => pQuestion.alternatives.FirstOrDefault(w => w.isSelected == true)?.conditionalQuestion.IndexOf(pAtual) >= 0;

            // Newest first, so the most recently opened match wins when several could match.
            for (int i = pPopupAbertos.Count() - 1; i >= 0; i--)
            {
                var item = pPopupAbertos[i];
                if (isParent(item))
                {
                    return item;
                }
            }
            // The step on screen is checked last, as it opened the first pop-up of the chain.
            Question step = _questionary.questions[this.tabViewItems.SelectedIndex];
            return isParent(step) ? step : null;
        }

        /// <summary>
        /// Destroys the questionary on the service, raises QuestionaryFinished, then pops this
        /// page, each step awaited in that order.
        /// </summary>
        private async void closeQuestionary()
        {
            await _remote.destroyQuestionary();
            QuestionaryFinished?.Invoke();
            await App.getNavigationPage().PopAsync();
        }

        /// <summary>
        /// The service answers with a success flag and an error text; on success the page closes,
        /// and only a finalize action goes on to the completion message.
        /// </summary>
        private async void saveQuestionary(Questionary pQuestionary, QuestionaryUserActions pQuestionaryUserActions)
        {
            canHideActivityIndicatorAfterInitialize = false;
            try
            {
                showOrHideFullPageActivityIndicator(true);
                (bool wResult, string wError) = await _remote.saveQuestionary(pQuestionary, pQuestionaryUserActions);
                if (wResult == true)
                {
                    closeQuestionary();
                    // Save and exit closes without any completion message.
                    if (pQuestionaryUserActions == QuestionaryUserActions.quaFinalize)
                        callPopupFinalizationOrOkToast();
                }
                else
                {
                    // A refused save keeps the page open with its answers.
                    ScreenUtils.showException(wError);
                }
            }
            catch (Exception Ex)
            {
                ScreenUtils.showException(Ex.Message);
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
            }
        }

        /// <summary>
        /// Exit menu with three actions; choosing Cancel or dismissing the sheet matches none of
        /// them and keeps the wizard open.
        /// </summary>
        private async void callActionSheetOptions()
        {
            string cancelActionString = LocalizationExtension.getDisplayString("CancelSurvey");
            string saveAndExitActionString = LocalizationExtension.getDisplayString("SaveAndExit");
            string exitActionString = LocalizationExtension.getDisplayString("ExitWithoutSave");
            string action = await DisplayActionSheet(LocalizationExtension.getDisplayString("ExitSurvey"), LocalizationExtension.getDisplayString("Cancel"), null, exitActionString, cancelActionString, saveAndExitActionString);
            if (action != null)
            {
                // Cancel survey cancels on the service, Save and exit saves with quaSaveAndExit,
                // and Exit without save closes without saving.
                if (action.Equals(cancelActionString))
                {
                    cancelAction();
                }
                else if (action.Equals(saveAndExitActionString))
                {
                    saveQuestionary(_questionary, QuestionaryUserActions.quaSaveAndExit);
                }
                else if (action.Equals(exitActionString))
                {
                    closeQuestionary();
                }
            }
        }

        private void showOkFinalizationToast()
        {
            ScreenUtils.showOkToast(LocalizationExtension.getDisplayString("AswersSent"), 2000);
        }

        /// <summary>
        /// Shows the completion pop-up with the questionary's own finalization message when
        /// isShowFinalizationPage is set, otherwise only the toast; leaving the pop-up also shows
        /// the toast.
        /// </summary>
        private void callPopupFinalizationOrOkToast()
        {
            if (_questionary.isShowFinalizationPage)
            {
                // The pop-up and its content are built once and reused on later calls.
                if (_confirmationPopup == null)
                {
                    _confirmationPopup = new Popup(null)
                    {
                        HeightRequest = ((VisualElement)Application.Current.MainPage).Height * 0.5,
                        WidthRequest = ((VisualElement)Application.Current.MainPage).Width * 0.95,
                        animationType = PopupAnimationType.patSlideFromRight
                    };
                    _confirmationPopup.contentTemplate = new DataTemplate(() =>
                    {
                        PopupEndMessage message = new PopupEndMessage(LocalizationExtension.getDisplayString("QuestionnaireCompleted"), _questionary.finalizationPageMessage);
                        message.exitAction += new HandleEventQuestionary(() =>
                        {
                            _confirmationPopup?.closePopup();
                            showOkFinalizationToast();
                        });
                        return message;
                    });
                }

                _confirmationPopup.showPopup();
            }
            else
            {
                showOkFinalizationToast();
            }
        }

        private void BtnExit_Clicked(object sender, EventArgs e)
        {
            callActionSheetOptions();
        }

        /// <summary>
        /// Only a successful cancel on the service closes the page; a refusal shows the returned
        /// error and keeps it open.
        /// </summary>
        private async void cancelAction()
        {
            try
            {
                showOrHideFullPageActivityIndicator(true);
                (bool wResult, string wError) = await _remote.cancelQuestionary(_questionary);
                if (wResult == false)
                {
                    ScreenUtils.showException(wError);
                }
                else
                {
                    closeQuestionary();
                }
            }
            catch (Exception Ex)
            {
                ScreenUtils.showException(Ex.Message);
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
            }
        }

        /// <summary>
        /// Hides the help button when the question at questionIndex - 1 has empty help text; e.g.
        /// questionIndex 1 looks at questions[0].
        /// </summary>
        private void showOrHideHelpButton()
        {
            btnHelp.IsVisible = _questionary.questions[questionIndex - 1].help != string.Empty;
        }

        /// <summary>
        /// Closes any open follow-up pop-ups first, then advances the tab and sets questionIndex,
        /// which refreshes button text, counter and help button.
        /// </summary>
        private void showNextQuestion()
        {
            CloseAllPopUp();
            tabViewItems.SelectedIndex = tabViewItems.SelectedIndex + 1;
            // Example: SelectedIndex 1 becomes 2 and questionIndex becomes 3.
            questionIndex = (tabViewItems.SelectedIndex <= 0) ? 1 : tabViewItems.SelectedIndex + 1;
        }

        private void showPrevQuestions()
        {
            // On the first tab there is nothing to go back to, so the exit menu opens instead.
            if (tabViewItems.SelectedIndex <= 0)
            {
                questionIndex = 1;
                callActionSheetOptions();
            }
            else
            {
                tabViewItems.SelectedIndex = tabViewItems.SelectedIndex - 1;
                questionIndex = tabViewItems.SelectedIndex + 1;
            }
        }

        private void BtnBack_Clicked(object sender, EventArgs e)
        {
            showPrevQuestions();
        }
        /// <summary>
        /// On iOS the toolbar is padded by SafeAreaInsets on every side but the bottom.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            var safeInserts = On<iOS>().SafeAreaInsets();
            safeInserts.Bottom = 0;
            CustomToolbar.Padding = safeInserts;
        }

        /// <summary>
        /// Returning true stops the default back navigation, so the hardware back button steps
        /// through questions like the Back button.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            showPrevQuestions();
            return true;
        }

        /// <summary>
        /// Reuses _HelpPopup while it exists, so its content shows the question it was built for;
        /// once closed it is null and the next call builds one for the question passed then.
        /// </summary>
        private void showHelpPopup(Object pSender, Question pQuestion)
        {
            if (_HelpPopup == null)
            {
                _HelpPopup = new Popup(pSender)
                {
                    HeightRequest = ((VisualElement)Application.Current.MainPage).Height * 0.95,
                    WidthRequest = ((VisualElement)Application.Current.MainPage).Width * 0.95,
                    animationType = PopupAnimationType.patSlideFromRight
                };
                _HelpPopup.contentTemplate = new DataTemplate(() =>
                {
                    PopupHelp message = new PopupHelp(pQuestion);
                    message.exitAction += new HandleEventQuestionary(() =>
                    {
                        _HelpPopup?.closePopup();
                    });
                    return message;
                });
            }
            // A further handler is added on every call, including when the pop-up is reused.
            _HelpPopup.onPopupClose += new EventHandler((object b, EventArgs pArgs) =>
            {
                _HelpPopup = null;
            });
            _HelpPopup.showPopup();

        }

        private void BtnHelp_Clicked(object sender, EventArgs e)
        {
            // questionIndex counts from 1, so the question shown is at questionIndex - 1.
            showHelpPopup(sender, _questionary.questions[questionIndex - 1]);
        }
    }
}
