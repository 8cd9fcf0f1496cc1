/*
 * Shows a free-text answer view for one Question, which is set as the binding context before the
 * XAML loads. IsValid checks whether a required answer is filled in, and getTitleElement returns
 * the title label.
 */
using PelneRix.RemoteComponents.QuestionsWizard.Model;
using BeldaLor.Helpers;
using BeldaLor.Pages.QuestionsWizard.Inteface;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.QuestionsWizard.QuestionTypes
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Dissertation : ContentView, IWizardValidade
	{
		Question _question;
		public Dissertation(Question pQuestion)
		{
			_question = pQuestion;
			BindingContext = _question;
			InitializeComponent();
		}

        public (bool, string) IsValid()
        {
			string msg = LocalizationExtension.getDisplayString("ObrigatoryAnswerMsg");
            // A required answer passes only if the first alternative's trimmed text is over two
            // characters long, so "ab " fails. The message is returned in every case.
            if (_question.isObrigatory)
			    return (!_question.alternatives[0].userAnswer.Trim().Equals(string.Empty) && _question.alternatives[0].userAnswer.Trim().Length > 2, msg);
			else
				return (true, msg);
        }

		public VisualElement getTitleElement()
		{
			return lblTitulo;
		}
	}
}
