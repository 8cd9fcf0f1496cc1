/*
 * Provides a bounded integer stepper: tapping the down or up label moves currentValue by one
 * within minValue and maxValue, raises onDown or onUp with the old and new values, and speaks the
 * new value when an accessibility service is on. Writes to currentValue from a binding, from the
 * tap handlers or from the min and max setters all pass through the clamping setter, which then
 * refreshes both button styles and each label's semantic help.
 */
using System;
using PelneRix.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.CustomUIComponents.Inputs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NumericSelector : ContentView
    {
        /// <summary>
        /// Two-way with default 0; the callback routes bound changes into the CLR setter so they
        /// are clamped and the styles refreshed.
        /// </summary>
        public static readonly BindableProperty currentValueProperty =
            BindableProperty.Create("currentValue", typeof(int), typeof(NumericSelector), 0, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((NumericSelector)bindable).currentValue = (int)newValue);

        public int currentValue
        {
            get => (int)GetValue(currentValueProperty);
            set
            {
                // Checks maxValue first, so with minValue 0 and maxValue 10 a value of 15 becomes
                // 10 and -3 becomes 0; if minValue exceeds maxValue, anything above maxValue
                // yields maxValue.
                var valeurBindes = value > maxValue ? maxValue : value < minValue ? minValue : value;
                // Skipped when the value is already stored (as in the property-changed callback),
                // since SetValue would drop a one-way binding on this property.
                if (valeurBindes != currentValue)
                    SetValue(currentValueProperty, valeurBindes);
                // Raised even when nothing was stored, so the two styles that depend on
                // currentValue are read again.
                OnPropertyChanged("currentValue");
                OnPropertyChanged("minusStyle");
                OnPropertyChanged("plusStyle");

                // At a bound, the button that would leave the range gets the translated disabled
                // help text.
                if (valeurBindes == maxValue)
                {
                    lblUp.SemanticHelp = Translation.getValueFromResource("DisableButton");
                }
                else
                {
                    lblUp.SemanticHelp = "";
                }

                if (valeurBindes == minValue)
                {
                    lblDown.SemanticHelp = Translation.getValueFromResource("DisableButton");
                }
                else
                {
                    lblDown.SemanticHelp = "";
                }
                OnPropertyChanged(lblDown.SemanticHelp);
                OnPropertyChanged(lblUp.SemanticHelp);
            }
        }

        public event EventHandler<NumericSelectorUpDowArgs> onUp;
        public event EventHandler<NumericSelectorUpDowArgs> onDown;


        /// <summary>
        /// Both styles come from this view's Resources; minus turns disabled once currentValue
        /// reaches minValue, plus once it reaches maxValue.
        /// </summary>
        public Style minusStyle => (currentValue > minValue)
            ? (Style)Resources["EnabledButton"]
            : (Style)Resources["DisabledButton"];
        public Style plusStyle => (currentValue < maxValue)
            ? (Style)Resources["EnabledButton"]
            : (Style)Resources["DisabledButton"];
        public static readonly BindableProperty minValueProperty =
            BindableProperty.Create("minValue", typeof(int), typeof(NumericSelector), int.MinValue, BindingMode.TwoWay);

        public int minValue
        {
            get => (int)GetValue(minValueProperty);
            set
            {
                SetValue(minValueProperty, value);
                // Reassigning the current value re-runs the clamp against the new bound, e.g.
                // lowering maxValue to 3 while at 7 moves the value to 3.
                currentValue = currentValue;
            }
        }
        public static readonly BindableProperty maxValueProperty =
            BindableProperty.Create("maxValue", typeof(int), typeof(NumericSelector), int.MaxValue, BindingMode.TwoWay);

        public int maxValue
        {
            get => (int)GetValue(maxValueProperty);
            set
            {
                SetValue(maxValueProperty, value);
                currentValue = currentValue;
            }
        }
        public NumericSelector()
        {
            InitializeComponent();
        }
        void lblDown_Tapped(object pSender, EventArgs pE)
        {
            // The guard makes a tap at the bound a no-op, with no event and no speech.
            if (currentValue > minValue)
            {
                currentValue--;
                // The old value is rebuilt from the new one: going from 5 to 4 raises arguments
                // (5, 4).
                onDown?.Invoke(this, new NumericSelectorUpDowArgs(currentValue + 1, currentValue));
                if (App.IsAccessibilityServiceIsOn())
                {
                    App.SpeechText(currentValue.ToString(), 1f, 1f);
                }
            }
        }
        void lblUp_Tapped(object pSender, EventArgs pE)
        {
            if (currentValue < maxValue)
            {
                currentValue++;
                // Likewise, going from 4 to 5 raises arguments (4, 5).
                onUp?.Invoke(this, new NumericSelectorUpDowArgs(currentValue - 1, currentValue));
                if (App.IsAccessibilityServiceIsOn())
                {
                    App.SpeechText(currentValue.ToString(), 1f, 1f);
                }
            }        
        }

    }
}
