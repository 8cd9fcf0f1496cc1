/*
 * Wraps one Question for single-choice display, reading its fields directly and storing the chosen
 * answer as isSelected flags on its alternatives, so the question itself holds the answer.
 */
using System.Collections.Generic;
using System.Linq;
using PelneRix.RemoteComponents.QuestionsWizard.Model;

namespace BeldaLor.Pages.QuestionsWizard.ViewModel
{
    public class ComboViewModel : BaseViewModel
    {
        Question _question;
        public ComboViewModel(Question pQuestion)
        {
            _question = pQuestion;
        }

        public Alternative selectedAlternative { get { return _question.alternatives.Where(p => p.isSelected == true).FirstOrDefault(); } 
            set
            { 
                // Clears every flag first so at most one alternative stays selected; a null value
                // clears them all and then throws NullReferenceException.
                foreach (var alternative in _question.alternatives)
                {
                    alternative.isSelected = false;
                }

                value.isSelected = true;
            }
        }

        public List<Alternative> alternatives { get { return _question.alternatives; }}

        public string text { get { return _question.text; } }

        public string complementaryInfo { get { return _question.complementaryInfo; } }

        public bool isUseComments { get { return _question.isUseComments; } }

        public string userComment
        {
            get { return _question.userComment; }
            set { _question.userComment = value; }
        }
    }
}
