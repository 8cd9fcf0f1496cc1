/*
 * Holds one answer choice of a question, with an optional free-text answer and follow-up
 * questions.
 */
using System;
using System.Collections.Generic;

namespace PelneRix.RemoteComponents.QuestionsWizard.Model
{
    public class Alternative
    {
        private bool _isSelected;

        public int id { get; set; }

        public string text { get; set; }

        public bool isSelected { get => _isSelected; set => _isSelected = value; }

        public decimal quantitativeValue { get; set; }

        private string _userAnswer = "";
        public string userAnswer { 
            get => _userAnswer; 
            set { 
                _userAnswer = value;
                // A non-empty answer marks the choice selected and an empty one clears it; the
                // value must not be null, since Equals is called on it.
                isSelected = !value.Equals("");
            } 
        }

        public int grade { get; set; }

        public bool isCommentsObrigatory { get; set; }

        public List<Question> conditionalQuestion = new List<Question>();

        public string alternativeGroupName { get; set; }
    }
}
