/*
 * Shows a question's alternatives as a rating control whose items are labelled with each
 * alternative's text, records the user's choice on the alternatives, and checks that a required
 * question was answered. The constructor stores the question, builds the items, and leaves the
 * selection to the rating's value-changed handler. IsValid then reads the isSelected flags that
 * handler writes.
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
    public partial class Rule : ContentView, IWizardValidade {
        Question _question;

        public Rule(Question pQuestion) {
            _question = pQuestion;
            this.BindingContext = new RatingViewModel(_question);
            // InitializeComponent must run before createRule, because it creates the named rating
            // control that createRule fills.
            InitializeComponent();
            createRule();
        }

        void createRule() {
            // One rating item per alternative, so a question with five alternatives gives a
            // five-item rating.
            rating.ItemCount = _question.alternatives.Count;
            ObservableCollection<SfRatingItem> _items = new ObservableCollection<SfRatingItem>();
            Color primaryColor = (Color)Application.Current.Resources["PrimaryColor"];
            Color unselectedColor = (Color)Application.Current.Resources["DisabledColor"];
            foreach (Alternative alter in _question.alternatives) {
                // The selected view fills the cell with the primary colour and white text, while
                // the unselected view keeps only text in the disabled colour.
                _items.Add(new SfRatingItem {
                    SelectedView = new Label {
                        TextColor = Color.White,
                        Text = alter.text,
                        BackgroundColor = primaryColor,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center
                    },
                    UnSelectedView = new Label {
                        TextColor = unselectedColor,
                        Text = alter.text,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center
                    }
                });
            }

            rating.Items = _items;
        }

        void rating_ValueChanged(object pSsender, ValueEventArgs pE) {
            foreach (Alternative alter in _question.alternatives) {
                // Every flag is reset, so only an alternative whose text equals the rating value
                // as a string, e.g. "3", stays selected.
                alter.isSelected = alter.text.Equals(pE.Value.ToString());
                if (alter.isSelected)
                {
                    // The alternative's text is parsed as its score, so a selected alternative
                    // must have numeric text.
                    alter.quantitativeValue = int.Parse(alter.text);
                }
            }             
        }

        public (bool, string) IsValid() {
            bool _isValid = true;
            string _msg = LocalizationExtension.getDisplayString("ObrigatoryAnswerMsg");
            // A question that is not required is always valid, and the default message is returned
            // unused.
            if (_question.isObrigatory) {
                _isValid = false;
                // Only the first selected alternative decides: it passes unless it requires a
                // comment and the trimmed comment is empty.
                foreach (Alternative alter in _question.alternatives) {
                    if (alter.isSelected) {
                        if (alter.isCommentsObrigatory && _question.userComment.Trim().Equals("")) {
                            _isValid = false;
                            _msg = LocalizationExtension.getDisplayString("CommentRequired");
                            break;
                        }
                        _isValid = true;
                        break;
                    }
                }
            }
            return (_isValid, _msg);
        }
        public VisualElement getTitleElement() {
            return lblTitulo;
        }
    }
}
