/*
 * Presents one questionary on the wizard page: its questions and their count are read straight
 * from it, and a 1-based current position drives a localized counter label. Setting the position
 * raises change notifications for both the position and the label, since the label is computed
 * from it on every read. A private builder also produces a fixed list of four sample questions,
 * one for each evaluation mode it uses.
 */
using System.Collections.Generic;
using PelneRix.RemoteComponents.QuestionsWizard.Model;
using PelneRix.RemoteComponents.QuestionsWizard.Service;
using BeldaLor.Helpers;

namespace BeldaLor.Pages.QuestionsWizard.ViewModel
{
    public class WizardMainPageViewModel : BaseViewModel
    {
        Questionary _questionary;
        IWizardQuestionService _remote;
        /// <summary>
        /// Starts at 1, so the first question reads as position 1 rather than 0.
        /// </summary>
        int _questionIndex = 1;

        public List<Question> questions { get { return _questionary.questions; } }

        public int questionsCount { get { return _questionary.questions.Count; } }
        public int questionIndex
        {
            get { return _questionIndex;}
            set
            {
                setProperty(ref _questionIndex, value, "questionIndex");
                // questionPageCounter has no backing field, so without this notification bound
                // views would keep showing the old position.
                notifyPropertyChanged("questionPageCounter");
            }
        }
        public string questionPageCounter
        {
            // Fills the localized SomethingOneOfMany template with the localized word for Question
            // as argument 0, the position as 1 and the count as 2; with position 2 of 4 questions
            // it receives (Question, 2, 4).
            get { return string.Format(LocalizationExtension.getDisplayString("SomethingOneOfMany"),
                LocalizationExtension.getDisplayString("Question"),questionIndex,questionsCount); }
        }

        
        /// <summary>
        /// Keeps the questionary by reference, so questions and questionsCount read its current
        /// list on every access.
        /// </summary>
        public WizardMainPageViewModel(Questionary pQuestionary, IWizardQuestionService pRemote)
        {
            _questionary = pQuestionary;
            _remote = pRemote;
        }
        private List<Question> getQuestions()
        {
            // Ids run 1 to 4 and cover radio, check, rating and dissertative modes; every
            // alternative has id 0, and the dissertative question holds a single alternative that
            // sets only userAnswer.
            return new List<Question>()
            {
                new Question()
                {
                    id = 1,
                    text = "Há quanto tempo você trabalha na empresa?",
                    mdEvaluation = mdEvaluation.Qualitative_Radio,
                    alternatives = new List<Alternative>()
                    {
                        new Alternative(){id = 0, text = "Menos de 1 Ano"},
                        new Alternative(){id = 0, text = "Entre 1 e 2 Anos"},
                        new Alternative(){id = 0, text = "Entre 2 e 3 anos "},
                        new Alternative(){id = 0, text = "Entre 3 e 4 anos "},
                        new Alternative(){id = 0, text = "Mais de 4 anos "},
                    }
                },

                new Question()
                {
                    id = 2,
                    text = "O que você mais gosta do ambiente de trabalho?",
                    mdEvaluation = mdEvaluation.Qualitative_Check,
                     alternatives = new List<Alternative>()
                    {
                        new Alternative(){id = 0, text = "Autonomia"},
                        new Alternative(){id = 0, text = "Descontração"},
                        new Alternative(){id = 0, text = "Desafios"},
                        new Alternative(){id = 0, text = "Flexibilidade"},
                        new Alternative(){id = 0, text = "Estrutura"},
                    }
                },

                new Question()
                {
                    id = 3,
                    text = "Como você avalia o ambiente de trabalho do seu setor? ",
                    complementaryInfo = "Faça uma avaliação baseada em como você percebe o ambiente de trabalho de um modo geral.Avalie com 1 estrela para péssimo e 5 para ótimo",
                    mdEvaluation = mdEvaluation.Rule_Rating,
                         alternatives = new List<Alternative>()
                    {
                        new Alternative(){id = 0, text = "Autonomia"},
                        new Alternative(){id = 0, text = "Descontração"},
                        new Alternative(){id = 0, text = "Desafios"},
                        new Alternative(){id = 0, text = "Flexibilidade"},
                        new Alternative(){id = 0, text = "Estrutura"},
                    }
                },

                new Question()
                {
                    id = 4,
                    text = "O que você avalia que poderia mudar em seu ambiente de trabalho? ",
                    mdEvaluation = mdEvaluation.Dissertative,
                         alternatives = new List<Alternative>()
                    {
                        new Alternative()
                        {
                             userAnswer = ""

                        }
                    }

                }
            };
        }
        public void init()
        {
           
        }

       
    }
}
