/*
 * Shows one question of the questions wizard as a view bound to its Question. It reports to the
 * wizard whether the current answer passes, together with a localized message, and exposes its
 * title label.
 */
using System;
using PelneRix.RemoteComponents.QuestionsWizard.Model;
using BeldaLor.Pages.QuestionsWizard.Inteface;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.QuestionsWizard.QuestionTypes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Check : ContentView, IWizardValidade
    {
        private Question _question;
        public Check(Question pQuestion)
        {
            _question = pQuestion;
            // The question becomes the binding context before the XAML loads, so the markup's
            // bindings read from it once built.
            BindingContext = _question;
            InitializeComponent();
        }

        public (bool ok, string msg) IsValid()
        {
            bool retorno = true;

            string message = Helpers.LocalizationExtension.getDisplayString("ObrigatoryAnswerMsg");

            // Questions that are not obligatory pass with no checks. Otherwise any selected
            // alternative makes the answer valid. A selected alternative that requires a comment
            // while the trimmed comment is empty fails with the comment message and stops the
            // loop. For example, a valid selection followed by such an alternative still gives
            // false.
            if (_question.isObrigatory)
            {
                retorno= false;

                foreach (var itmAlternative in _question.alternatives)
	            {
		            if(itmAlternative.isSelected)
                    {
                        if(itmAlternative.isCommentsObrigatory && _question.userComment.Trim().Equals(""))
                        {
                           retorno = false;

                           message = Helpers.LocalizationExtension.getDisplayString("CommentRequired");
                            break;
                        }

                        retorno = true;
                    }
	            }

            }

            // The message is returned even when the answer passes.
            return (retorno, message);
        }

        public VisualElement getTitleElement()
        {
            return lblTitulo;
        }
    }
}
