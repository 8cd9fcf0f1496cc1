/*
 * A Xamarin.Forms view shows one wizard question, with the Question model as its binding context,
 * and checks whether a mandatory answer is complete. The constructor keeps the question for
 * IsValid to read, and getTitleElement returns the title label.
 */
using PelneRix.RemoteComponents.QuestionsWizard.Model;
using BeldaLor.Helpers;
using BeldaLor.Pages.QuestionsWizard.Inteface;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.QuestionsWizard.QuestionTypes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QualitativeTabuled : ContentView, IWizardValidade
    {
        /// <summary>
        /// The same object serves as the binding context and as the source that IsValid reads for
        /// alternatives and userComment.
        /// </summary>
        private Question _question;

        public QualitativeTabuled(Question pQuestion)
        {

            _question = pQuestion;
            BindingContext = _question;
            InitializeComponent();
        }

        /// <summary>
        /// A non-mandatory question always passes, and the ObrigatoryAnswerMsg text still comes
        /// back with it. A mandatory question fails with that message when no alternative is both
        /// selected and holds a positive value.
        /// </summary>
        public (bool, string) IsValid()
        {
            string msg = LocalizationExtension.getDisplayString("ObrigatoryAnswerMsg");
            bool pResult = true;

            if (_question.isObrigatory)
            {
                pResult = false;

                // Stops at the first conflict, because a selected alternative needs a value above
                // zero and a valued one must be selected. For example, A selected with 3 passes,
                // then B unselected with 2 fails with CheckBoxNotSelected.
                foreach (Alternative pAlternative in _question.alternatives)
                {
                    if (pAlternative.isSelected)
                    {
                        if (pAlternative.quantitativeValue > 0)
                        {
                            // The comment belongs to the whole question, so any selected
                            // alternative that requires a comment needs it filled.
                            if (pAlternative.isCommentsObrigatory && string.IsNullOrWhiteSpace(_question.userComment))
                            {
                                pResult = false;
                                msg = LocalizationExtension.getDisplayString("CommentRequired");
                                break;
                            }
                            else
                            {
                                pResult = true;
                            }
                        }
                        else
                        {
                            pResult = false;
                            msg = string.Format(LocalizationExtension.getDisplayString("ValueCheckBoxNotInformed"), pAlternative.text);
                            break;
                        }
                    }

                    if (pAlternative.quantitativeValue > 0)
                    {
                        if (!pAlternative.isSelected)
                        {
                            pResult = false;
                            msg = string.Format(LocalizationExtension.getDisplayString("CheckBoxNotSelected"), pAlternative.quantitativeValue);
                            break;
                        }
                        else
                            pResult = true;
                    }
                }
            }
            return (pResult, msg);
        }

        public VisualElement getTitleElement()
        {
            return lblTitulo;
        }

    }
}
