/*
 * Plain data for one question: its choices, the user's comment, and flags for whether an answer or
 * comments are required. userComment and groupName start empty, not null.
 */
using System.Collections.Generic;

namespace PelneRix.RemoteComponents.QuestionsWizard.Model
{
    public class Question
    {

        public List<Alternative> alternatives { get; set; }

        public int id { get; set; }

        public int relativePk { get; set; }

        public string text { get; set; }

        public string complementaryInfo { get; set; }

        public string userComment { get; set; } = "";
        public string groupName { get; set; } = "";

        public mdEvaluation mdEvaluation { get; set; }

        public bool isObrigatory { get; set; }

        public bool isUseComments { get; set; }

        public string help { get; set; }
    }
}
