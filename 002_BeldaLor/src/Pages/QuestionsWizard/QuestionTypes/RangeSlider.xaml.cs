/*
 * Shows a question as a slider over its alternatives, each alternative's text read as a whole
 * number. The constructor binds the question and builds the slider from the first and last
 * alternatives, restoring any saved selection. While the thumb moves, the alternative whose text
 * matches the value becomes the only selected one, and its group name is shown. IsValid checks
 * that selection against the question's required flags.
 */
using BeldaLor.Helpers;
using BeldaLor.Pages.QuestionsWizard.Inteface;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelneRix.RemoteComponents.QuestionsWizard.Model;
using Syncfusion.SfRangeSlider.XForms;
using System.Collections.Generic;
using System;

namespace BeldaLor.Pages.QuestionsWizard.QuestionTypes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RangeSlider : ContentView, IWizardValidade
    {
        Question _question;

        public RangeSlider(Question pQuestion)
        {
            // BindingContext is set before InitializeComponent, and setup runs after it, because
            // setup needs the named XAML elements.
            _question = pQuestion;
            BindingContext = _question;
            InitializeComponent();
            initializeRangeSlider();
        }

        /// <summary>
        /// A question that is not obligatory is always valid. Otherwise only the first selected
        /// alternative counts: with none selected the result is false with ObrigatoryAnswerMsg, and
        /// if it needs a comment, a blank userComment gives false with CommentRequired.
        /// </summary>
        public (bool, string) IsValid()
        {
            bool isValid = true;
            string errorMsg = "ObrigatoryAnswerMsg".getDisplayString();
            if (_question.isObrigatory)
            {
                isValid = false;
                foreach (var a in _question.alternatives)
                {
                    if (a.isSelected)
                    {
                        if (a.isCommentsObrigatory && _question.userComment.Trim().Equals(""))
                        {
                            isValid = false;
                            errorMsg = "CommentRequired".getDisplayString();
                            break;
                        }
                        else
                        {
                            isValid = true;
                            break;
                        }
                    }
                }
            }

            return (isValid, errorMsg);
        }

        /// <summary>
        /// The frame is made visible here, so the label appears only once a group name has been
        /// set.
        /// </summary>
        private void setLabelText(string pText)
        {
            lblCustomGroupName.Text = pText;
            frmLblCustomGroupName.IsVisible = true;
        }

        /// <summary>
        /// Needs at least one alternative, with numeric text, ordered so the first is the lowest
        /// and the last the highest. For example, texts "1" to "5" give min 1 and max 5, with
        /// custom labels only at those two ends.
        /// </summary>
        private void initializeRangeSlider()
        {
            rangeSlider.Value = 0;
            List<Items> items = new List<Items>();
            for (int i = 0; i < _question.alternatives.Count; i++)
            {
                if (_question.alternatives[i].isSelected)
                {
                    // The slider holds the alternative's numeric text here, the same scale that
                    // Minimum and Maximum come from.
                    rangeSlider.Value = int.Parse(_question.alternatives[i].text);
                    setLabelText(_question.alternatives[i].alternativeGroupName);
                    break;
                }
            }
            int count = _question.alternatives.Count;
            int min = int.Parse(_question.alternatives[0].text);
            int max = int.Parse(_question.alternatives[count - 1].text);
            items.Add(
                new Items()
                {
                    Label = _question.alternatives[0].alternativeGroupName,
                    Value = min
                }
            );
            items.Add(
                new Items()
                {
                    Label = _question.alternatives[count - 1].alternativeGroupName,
                    Value = max
                }
            );
            rangeSlider.ShowCustomLabel = true;
            rangeSlider.ShowValueLabel = true;
            rangeSlider.ShowRange = false;
            rangeSlider.TickFrequency = 1;
            rangeSlider.Minimum = min;
            rangeSlider.Maximum = max;
            rangeSlider.RangeStart = min;
            rangeSlider.RangeEnd = max;
            rangeSlider.StepFrequency = 1;
            rangeSlider.ValuePlacement = ValuePlacement.BottomRight;
            rangeSlider.Orientation = Orientation.Horizontal;
            rangeSlider.CustomLabels = new System.Collections.ObjectModel.ObservableCollection<Items>(items);
            // The handler is attached after Value is set, so restoring a saved answer does not run
            // it.
            rangeSlider.ValueChanging += RangeSlider_ValueChanging;
        }

        private void RangeSlider_ValueChanging(object pSender, ValueEventArgs pE)
        {
            // Each alternative is reassigned, which clears the old choice. Matching compares text
            // to the value's string form, so "03" would never match 3.
            foreach (var alt in _question.alternatives)
            {
                alt.isSelected = alt.text.Equals(pE.Value.ToString());
                if (alt.isSelected)
                {
                    alt.quantitativeValue = int.Parse(alt.text);
                    setLabelText(alt.alternativeGroupName);
                }
            }
        }

        public VisualElement getTitleElement()
        {
            return lblTitulo;
        }
    }
}
