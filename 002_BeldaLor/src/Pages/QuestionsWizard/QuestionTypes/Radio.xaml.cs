/*
 * Renders a question's alternatives as a single-choice radio list and keeps each alternative's
 * isSelected flag in step with the user's pick. The constructor binds the Question and builds one
 * SfRadioButton per alternative, each stacked above a thin divider, all in one group. Checking a
 * button rewrites the flags by matching text, and IsValid reads those flags to decide whether an
 * obligatory answer, and any required comment, was given.
 */
using PelneRix.RemoteComponents.QuestionsWizard.Model;
using BeldaLor.Pages.QuestionsWizard.Inteface;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static BeldaLor.Helpers.LocalizationExtension;

namespace BeldaLor.Pages.QuestionsWizard.QuestionTypes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Radio : ContentView, IWizardValidade
    {
        private Question _question;

        public Radio(Question pQuestion)
        {
            InitializeComponent();

            _question = pQuestion;
            BindingContext = _question;

            // Must run after InitializeComponent, since it fills stackRadioButtons from the XAML.
            createRadioButtons();
        }

        private void createRadioButtons()
        {
            StackLayout stackRadio = null;

            // One shared group key across all buttons makes them mutually exclusive.
            SfRadioGroupKey radioGroup = new SfRadioGroupKey();
            radioGroup.CheckedChanged += CustomGroup_CheckedChanged;
            SfRadioButton checkedRadio = null;

            foreach (var item in _question.alternatives)
            {
                var radio = new SfRadioButton()
                {
                    Text = item.text,
                    GroupKey = radioGroup,
                    CheckedColor = (Color)Application.Current.Resources["PrimaryColor"],
                    Margin = new Thickness(0, 15, 0, 15),
                    LineBreakMode = Syncfusion.XForms.Buttons.LineBreakMode.WordWrap,
                };

                // If several alternatives arrive preselected, the last one wins.
                if (item.isSelected)
                    checkedRadio = radio;

                stackRadio = new StackLayout
                {
                    BackgroundColor = Color.White,

                    Children =
                    {
                        radio,
                        new BoxView
                        {
                           HeightRequest = 0.5,
                           Margin = 0,
                           HorizontalOptions = LayoutOptions.Fill,
                           BackgroundColor = (Color)Application.Current.Resources["GroupTitleHeaderColor"]
                        }
                    }
                };

                stackRadioButtons.Children.Add(stackRadio);
            }

            // Checked only after every button has joined the group and the handler is attached.
            if (checkedRadio != null)
                checkedRadio.IsChecked = true;
        }

        private void CustomGroup_CheckedChanged(object pSender, Syncfusion.XForms.Buttons.CheckedChangedEventArgs pE)
        {
            // Matching is by text, so alternatives with identical text are all marked selected
            // together.
            foreach (var item in _question.alternatives)
                item.isSelected = (item.text == pE.CurrentItem.Text);
        }

        public (bool, string) IsValid()
        {
            bool _isValid = true;

            var message = getDisplayString("ObrigatoryAnswerMsg");

            // Non-obligatory questions return true alongside the default message.
            if (_question.isObrigatory)
            {
                _isValid = false;

                foreach (Alternative item in _question.alternatives)
                {
                    if (item.isSelected)
                    {
                        // Only the first selected alternative is examined; a blank or
                        // whitespace-only comment fails it when that alternative demands one.
                        if (item.isCommentsObrigatory && _question.userComment.Trim().Equals(""))
                        {
                            _isValid = false;
                            message = getDisplayString("CommentRequired");
                            break;
                        }

                        _isValid = true;
                        break;
                    }
                }
            }

            // Example: an obligatory question with nothing selected yields (false,
            // ObrigatoryAnswerMsg).
            return (_isValid, message);
        }

        public VisualElement getTitleElement()
        {
            // Exposes the XAML title label through IWizardValidade.
            return lblTitulo;
        }
    }
}
