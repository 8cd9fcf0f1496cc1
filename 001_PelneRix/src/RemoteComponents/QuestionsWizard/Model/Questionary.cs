/*
 * Plain data for one questionnaire: its questions, title, timing and dates, the presentation and
 * closing page texts, and whether it is anonymous. Nothing here checks or computes these values;
 * callers fill and read them.
 */
using System;
using System.Collections.Generic;

namespace PelneRix.RemoteComponents.QuestionsWizard.Model
{
    public class Questionary
    {

        public int id { get; set; }

        public List<Question> questions { get; set; }

        public string title { get; set; }

        public int timeForConclusion { get; set; }

        public string percentualOfConclusion { get; set; }

        public DateTime limitDate { get; set; }

        public DateTime createAt { get; set; }

        public bool isShowApresentationPage { get; set; }

        public string apresentationPageMessage { get; set; }

        public bool isShowFinalizationPage { get; set; }

        public string finalizationPageMessage { get; set; }

        public statusEval statusEvaluation { get; set; }

        public bool isAnonymousSurvey { get; set; }
    }
}
