// Stand-in for Syncfusion's SfNumericTextBox: an Entry that holds a number. Typed text is parsed in the
// current culture, rounded to MaximumNumberDecimalDigits and kept within Minimum/Maximum as Value (empty
// text is null with AllowNull, else 0); a Value set by code is shown with FormatString. Each change of
// Value raises ValueChanged.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syncfusion.SfNumericTextBox.XForms
{
    public enum ValueChangeMode { OnKeyFleeting, OnLostFocus }

    public class ValueEventArgs : EventArgs
    {
        public ValueEventArgs(object value) => Value = value;
        public object Value { get; }
    }

    public class SfNumericTextBox : Entry
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(object), typeof(SfNumericTextBox), null, BindingMode.TwoWay, propertyChanged: (b, o, n) =>
        {
            var box = (SfNumericTextBox)b;
            if (!box.updating)
            {
                box.updating = true;
                box.Text = n == null ? "" : System.Convert.ToDouble(n).ToString(box.FormatString, CultureInfo.CurrentCulture);
                box.updating = false;
            }
            box.ValueChanged?.Invoke(box, new ValueEventArgs(n));
        });
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(SfNumericTextBox), Color.Default);

        bool updating;

        public SfNumericTextBox() => TextChanged += (s, e) =>
        {
            if (updating) return;
            updating = true;
            Value = Parse(e.NewTextValue);
            updating = false;
        };

        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public object Minimum { get; set; }
        public object Maximum { get; set; }
        public int MaximumNumberDecimalDigits { get; set; } = 15;
        public bool AllowNull { get; set; }
        public string FormatString { get; set; }
        /// <summary>
        /// Only held: focusing the box selects nothing here, while the Syncfusion control with
        /// SelectAllOnFocus selects all its text.
        /// </summary>
        public bool SelectAllOnFocus { get; set; }
        /// <summary>
        /// Ignored: Value follows every keystroke, whereas the Syncfusion control with OnLostFocus
        /// updates Value only when focus leaves the box.
        /// </summary>
        public ValueChangeMode ValueChangeMode { get; set; }
        public string Watermark { get => Placeholder; set => Placeholder = value; }
        public TextAlignment TextAlignment { get => HorizontalTextAlignment; set => HorizontalTextAlignment = value; }
        public event EventHandler<ValueEventArgs> ValueChanged;

        object Parse(string text)
        {
            if (!double.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out double number))
                return AllowNull ? null : (object)0d;
            number = Math.Round(number, Math.Max(0, Math.Min(15, MaximumNumberDecimalDigits)));
            if (Minimum != null) number = Math.Max(number, System.Convert.ToDouble(Minimum));
            if (Maximum != null) number = Math.Min(number, System.Convert.ToDouble(Maximum));
            return number;
        }
    }
}
