/*
 * Shows a question answered with a single number, keeps the first alternative's value and selected
 * state in step, and checks that a required question has a positive value.
 */
using System;
using PelneRix.RemoteComponents.QuestionsWizard.Model;
using BeldaLor.Helpers;
using BeldaLor.Pages.QuestionsWizard.Inteface;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfNumericTextBox.XForms;

namespace BeldaLor.Pages.QuestionsWizard.QuestionTypes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Quantitative : ContentView, IWizardValidade
    {
        Question _question;

        public Quantitative(Question pQuestion)
        {
            _question = pQuestion;
            this.BindingContext = _question;
            InitializeComponent();
        }

        /// <summary>
        /// The localized message comes back whether or not the answer is valid. A non-required
        /// question always passes, and a required one fails when its value is 0 or less.
        /// </summary>
        public (bool ok, string msg) IsValid()
        {
            var isValid = true;
            var message = Helpers.LocalizationExtension.getDisplayString("ObrigatoryAnswerMsg");
            if (_question.isObrigatory)
            {
                isValid = _question.alternatives[0].quantitativeValue > 0;
            }

            return (isValid, message);
        }

        void numericTextBox_ValueChanged(System.Object sender, Syncfusion.SfNumericTextBox.XForms.ValueEventArgs e)
        {
            // Assumes at least one alternative exists. A value of 0 clears the selection, and 5
            // sets it.
            _question.alternatives[0].isSelected = _question.alternatives[0].quantitativeValue > 0;
        }

        public VisualElement getTitleElement()
        {
            return lblTitulo;
        }
    }
}
