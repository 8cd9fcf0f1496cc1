/*
 * Keeps a label's screen-reader name and help text in sync with its content and three bindable
 * properties. Changes to SemanticType, SemanticName or the label's Text all lead to
 * SemanticTypeChanged, which rebuilds the accessible name from the current values, adding
 * translated resource strings for the "BUTTON" type. SemanticHelp has its own callback that sets
 * the help text separately.
 */
using PelneRix.Utils;
using System;
using Xamarin.Forms;

namespace BeldaLor.CustomUIComponents.Inputs
{
    public partial class SemanticLabel : Label
    {
        /// <summary>
        /// Because the default is "BUTTON", a label whose type is never set is still announced as a
        /// button once its Text changes.
        /// </summary>
        public static readonly BindableProperty SemanticTypeProperty = BindableProperty.Create(
            "SemanticType", typeof(string), typeof(SemanticLabel), "BUTTON", BindingMode.TwoWay,
            null, SemanticTypeChanged);

        /// <summary>
        /// This reuses SemanticTypeChanged, so a new name rebuilds the whole accessible name from
        /// the current property values, not from the new value alone.
        /// </summary>
        public static readonly BindableProperty SemanticNameProperty = BindableProperty.Create("SemanticName", typeof(string), typeof(SemanticLabel), "", BindingMode.TwoWay, null, new BindableProperty.BindingPropertyChangedDelegate(SemanticTypeChanged));

        public static readonly BindableProperty SemanticHelpProperty = BindableProperty.Create("SemanticHelp", typeof(string), typeof(SemanticLabel), string.Empty, BindingMode.TwoWay, null, new BindableProperty.BindingPropertyChangedDelegate(SemanticLabel.OnSemanticHelpChanged));

        public string SemanticType
        {
            get
            {
                return (string)GetValue(SemanticTypeProperty);
            }
            set
            {
                SetValue(SemanticTypeProperty, value);
            }
        }

        public string SemanticName
        {
            get
            {
                return (string)GetValue(SemanticNameProperty);
            }
            set
            {
                SetValue(SemanticNameProperty, value);
            }
        }

        public string SemanticHelp
        {
            get
            {
                return (string)GetValue(SemanticHelpProperty);
            }
            set
            {
                SetValue(SemanticHelpProperty, value);
            }
        }
        public SemanticLabel()
        {
            InitializeComponent();
            AutomationProperties.SetIsInAccessibleTree(this, true);

            PropertyChanged += SemanticLabel_PropertyChanged;
        }

        private void SemanticLabel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Text"))
            {
                // The current SemanticType is passed as the new value, so the callback's string
                // check applies to the type; if SemanticType is null, nothing is rebuilt.
                SemanticTypeChanged((Label)sender, null, SemanticType);
            }
        }

        private static void SemanticTypeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as SemanticLabel;
            if (view != null && newValue is string)
            {

                string semanticText = view.Text;
                string semanticType = view.SemanticType;
                string semanticHelp = view.SemanticHelp;
                string semanticName = view.SemanticName;
                string semanticDescription = "";

                // ToUpper makes the match case-insensitive, so "button" also qualifies; for any
                // other type the description stays empty and the name ends in ", ".
                if (semanticType.ToUpper() == "BUTTON")
                {
                    semanticDescription = PelneRix.Utils.Translation.getValueFromResource("SemanticLabelButton");
                    // Default help is applied only when SemanticHelp is empty, so help text set
                    // earlier by OnSemanticHelpChanged is not replaced here.
                    if (string.IsNullOrEmpty(semanticHelp))
                    {
                        string helpText = PelneRix.Utils.Translation.getValueFromResource("Helptextdouble");
                        AutomationProperties.SetHelpText(view, helpText);
                    }
                }

                string fullText;
                if (Device.RuntimePlatform != Device.Android)
                {
                    // Labels whose font family contains "Awesome" are treated as icon glyphs, and
                    // their Text is left out of the name.
                    var isfontawesome = view.FontFamily == null ? false : view.FontFamily.Contains("Awesome");
                    // With Text "Save", SemanticName "Form" and type BUTTON, the name is
                    // "Save,Form,D", where D is the translated button description; empty Text or
                    // an icon font gives "Form, D".
                    fullText = !string.IsNullOrWhiteSpace(semanticText) && !isfontawesome ? semanticText + "," + semanticName + "," + semanticDescription : semanticName + ", " + semanticDescription;
                }
                else
                {
                    // On Android, Text is never part of the name; only SemanticName and the
                    // description are used.
                    fullText = semanticName + ", " + semanticDescription;
                }

                AutomationProperties.SetName(view, fullText);
            }
        }
       
        private static void OnSemanticHelpChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as SemanticLabel;
            if (view != null)
            {
                var str = newValue as string;
                if (str != null)
                {
                    var disableButton = Translation.getValueFromResource("DisableButton");
                    var helptextdouble = Translation.getValueFromResource("Helptextdouble");

                    // A help value equal to the DisableButton resource passes through unchanged;
                    // "Tap to save" becomes "Tap to save,H", with H the Helptextdouble resource,
                    // and an empty value becomes ",H".
                    str = str == disableButton ? str ?? "" : str + "," + helptextdouble;
                    AutomationProperties.SetHelpText(view, str);
                }
            }
        }
    }
}
