/*
 * Shows a question as a rating control and records the chosen rating in that question's
 * alternatives. The same question object backs the view model, the value-changed handler and
 * IsValid, so selection flags set on rating feed validation.
 */
using System;
using PelneRix.RemoteComponents.QuestionsWizard.Model;
using BeldaLor.Helpers;
using BeldaLor.Pages.QuestionsWizard.Inteface;
using BeldaLor.Pages.QuestionsWizard.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.QuestionsWizard.QuestionTypes {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Rating : ContentView, IWizardValidade {
        private Question _question;

        public Rating (Question pQuestion) {
            _question = pQuestion;
            BindingContext = new RatingViewModel(_question);
            InitializeComponent();
            
           
        }

        /// <summary>
        /// Flags only the alternative whose text equals the rating value. For a value of 4, the
        /// alternative with text "4" is selected and gets quantitativeValue 4, while unselected
        /// alternatives keep their earlier quantitativeValue.
        /// </summary>
        private void SfRating_ValueChanged (object pSender, Syncfusion.SfRating.XForms.ValueEventArgs pE) {
            foreach (Alternative alternative in this._question.alternatives) {
                alternative.isSelected = alternative.text.Equals(pE.Value.ToString());
                if (alternative.isSelected) {
                    alternative.quantitativeValue = int.Parse(alternative.text);
                }
                
                
            }
        }

        /// <summary>
        /// Obligatory questions pass once a selected alternative is found, unless that alternative
        /// requires a comment and the trimmed user comment is blank.
        /// </summary>
        public (bool ok, string msg) IsValid () {
            bool valid = true;
            string msg = LocalizationExtension.getDisplayString("ObrigatoryAnswerMsg");
            if (_question.isObrigatory) {
                foreach (Alternative alternative in _question.alternatives) {
                    valid = false;
                    if (alternative.isSelected) {
                        if (alternative.isCommentsObrigatory && _question.userComment.Trim().Equals("")) {
                            valid = false;
                            msg = LocalizationExtension.getDisplayString("CommentRequired");
                            break;
                        }
                       
                        valid = true;
                        break;
                    }
                }
                
               
            }

            return (valid, msg);
        }

        /// <summary>
        /// Returns the title label declared in the XAML.
        /// </summary>
        public VisualElement getTitleElement () {
            return lblTitulo;
        }
    }
}
