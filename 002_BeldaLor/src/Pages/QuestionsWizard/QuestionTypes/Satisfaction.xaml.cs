/*
 * Shows a five-item rating control for one wizard question and writes the chosen rating back onto
 * that question's alternatives. The constructor binds a RatingViewModel, loads the XAML, then
 * builds the rating items from app-level font and colour resources. Each rating change marks the
 * alternative whose text matches the value as selected and clears the others. IsValid later reads
 * that selection, plus the question's comment, to decide whether the wizard may move on.
 */
using System;
using System.Collections.ObjectModel;
using PelneRix.RemoteComponents.QuestionsWizard.Model;
using BeldaLor.Helpers;
using BeldaLor.Pages.QuestionsWizard.Inteface;
using BeldaLor.Pages.QuestionsWizard.ViewModel;
using Syncfusion.SfRating.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.QuestionsWizard.QuestionTypes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Satisfaction : ContentView, IWizardValidade
    {

        /// <summary>
        /// Shared by the ValueChanged handler and IsValid; selection state lives on its
        /// alternatives, not in this view.
        /// </summary>
        private Question _question;

        public Satisfaction(Question pQuestion)
        {

            _question = pQuestion;
            // Set before InitializeComponent so XAML bindings see the view model when the tree is
            // built.
            BindingContext = new RatingViewModel(_question);
            InitializeComponent();
            // Must follow InitializeComponent, since ratingSatisfaction is only created when the
            // XAML loads.
            createRule();
        }

        void createRule()
        {
            // A missing key or a resource of another type throws here, before any item is built.
            OnPlatform<string> fonteLight = (OnPlatform<string>)Application.Current.Resources["fa-regular"];
            OnPlatform<string> fonteSolid = (OnPlatform<string>)Application.Current.Resources["fa-solid"];
            Color colorBackgroudStar = (Color)Application.Current.Resources["PrimaryColor"];
            Color colorSemEscolha = (Color)Application.Current.Resources["DisabledColor"];
            ObservableCollection<SfRatingItem> ItensQuest = new ObservableCollection<SfRatingItem>();
            // Matches the five items added below.
            ratingSatisfaction.ItemCount = 5;

            // Each item uses one glyph for both states: the selected view uses the solid font and
            // primary colour, the unselected view the regular font and disabled colour.
            SfRatingItem item1 = new SfRatingItem();
            item1.SelectedView = new Label { TextColor = colorBackgroudStar, FontSize = 50, Text="\uf556", FontFamily= fonteSolid };
            item1.UnSelectedView = new Label { TextColor = colorSemEscolha, FontSize = 50, Text = "\uf556", FontFamily = fonteLight };

            SfRatingItem item2 = new SfRatingItem();
            item2.SelectedView = new Label { TextColor = colorBackgroudStar, FontSize = 50, Text = "\uf119", FontFamily = fonteSolid };
            item2.UnSelectedView = new Label { TextColor = colorSemEscolha, FontSize = 50, Text = "\uf119", FontFamily = fonteLight };

            SfRatingItem item3 = new SfRatingItem();
            item3.SelectedView = new Label { TextColor = colorBackgroudStar, FontSize = 50, Text = "\uf11a", FontFamily = fonteSolid };
            item3.UnSelectedView = new Label { TextColor = colorSemEscolha, FontSize = 50, Text = "\uf11a", FontFamily = fonteLight };

            SfRatingItem item4 = new SfRatingItem();
            item4.SelectedView = new Label { TextColor = colorBackgroudStar, FontSize = 50, Text = "\uf5b8", FontFamily = fonteSolid };
            item4.UnSelectedView = new Label { TextColor = colorSemEscolha, FontSize = 50, Text = "\uf5b8", FontFamily = fonteLight };

            SfRatingItem item5 = new SfRatingItem();
            item5.SelectedView = new Label { TextColor = colorBackgroudStar, FontSize = 50, Text = "\uf59a", FontFamily = fonteSolid };
            item5.UnSelectedView = new Label { TextColor = colorSemEscolha, FontSize = 50, Text = "\uf59a", FontFamily = fonteLight };

            ItensQuest.Add(item1);
            ItensQuest.Add(item2);
            ItensQuest.Add(item3);
            ItensQuest.Add(item4);
            ItensQuest.Add(item5);

            ratingSatisfaction.Items = ItensQuest; 

        }

        private void ratingSatisfaction_ValueChanged(object pSender, ValueEventArgs pE)
        {
           
            // Matching is by text, so a value of 3 becomes "3" and selects only the alternative
            // whose text is "3"; every other alternative is cleared.
            foreach (Alternative alternative in _question.alternatives)
            {
                alternative.isSelected = alternative.text.Equals(pE.Value.ToString());
                if (alternative.isSelected)
                {
                    // Only the selected alternative is parsed, and its text already equals the
                    // rating string; unselected alternatives keep their old quantitativeValue.
                    alternative.quantitativeValue = int.Parse(alternative.text);
                }
            }

        }

        /// <summary>
        /// The message is returned even when the answer is valid, so callers must check the bool. A
        /// question that is not obligatory is always valid.
        /// </summary>
        public (bool, string) IsValid()
        {
            bool valida = true;
            string msg = LocalizationExtension.getDisplayString("ObrigatoryAnswerMsg");
            if (_question.isObrigatory)
            {
                valida = false;

                foreach (Alternative alternative in _question.alternatives)
                {

                    // Only the first selected alternative counts: a blank or whitespace-only
                    // comment fails it when that alternative requires one.
                    if (alternative.isSelected)
                    {
                        if (alternative.isCommentsObrigatory && _question.userComment.Trim().Equals(""))
                        {
                            valida = false;
                            msg = LocalizationExtension.getDisplayString("CommentRequired");
                            break;
                        }
                        valida = true;
                        break;
                    }
                }
            }
            return (valida, msg);
        }

        /// <summary>
        /// Returns the title label defined in the XAML.
        /// </summary>
        public VisualElement getTitleElement()
        {
            return this.lblTitulo;
        }
    }
}
