/*
 * Wraps one Question for a rating view, reading its fields directly and turning the selected
 * alternative's text into a number.
 */
using PelneRix.RemoteComponents.QuestionsWizard.Model;
using Newtonsoft.Json.Linq;

namespace BeldaLor.Pages.QuestionsWizard.ViewModel
{
    public class RatingViewModel : BaseViewModel
    {
        Question _question;
        public RatingViewModel(Question pQuestion)
        {
            _question = pQuestion;
        }

        public int qtdItens
        {
            get
            {
                return _question.alternatives.Count;
            }

        }

        public string text
        {
            get
            {
                return _question.text;
            }

        }

            /// <summary>
            /// Writes through to the question, so the comment is kept with it.
            /// </summary>
            public string userComment
        {
            get { return _question.userComment; }
            set { _question.userComment = value; }
        }

        public int value
        {
            get
            {
                // Parses the text of the first selected alternative, so text "4" gives 4; with
                // nothing selected it gives 0, and non-numeric text makes int.Parse throw
                // FormatException.
                foreach (Alternative lAlternative in _question.alternatives)
                {
                    if (lAlternative.isSelected == true)
                    {
                        return int.Parse(lAlternative.text);
                    }

                }

                return 0;
            }


        }

        public bool isUseComments { get { return _question.isUseComments; } }

        public string complementaryInfo { get { return _question.complementaryInfo; } }
    }
}
