// Stand-in for Syncfusion's SfRangeSlider: a Xamarin.Forms Slider over Minimum..Maximum whose moves snap
// to StepFrequency and set Value, raising ValueChanging; a Label below shows Value and the CustomLabels
// entry for it.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfRangeSlider.XForms
{
    public enum Orientation { Horizontal }
    public enum ValuePlacement { BottomRight }
    public enum SnapsTo { None }

    public class Items
    {
        public string Label { get; set; }
        public int Value { get; set; }
    }

    public class ValueEventArgs : EventArgs
    {
        public ValueEventArgs(double value) => Value = value;
        public double Value { get; }
    }

    public class SfRangeSlider : ContentView
    {
        readonly Slider slider = new Slider();
        readonly Label label = new Label();
        double minimum, maximum = 100, value;
        bool applying;

        public SfRangeSlider()
        {
            slider.ValueChanged += (s, e) => { if (!applying) Value = StepFrequency > 0 ? Math.Round((e.NewValue - minimum) / StepFrequency) * StepFrequency + minimum : e.NewValue; };
            Content = new StackLayout { Children = { slider, label } };
            Apply();
        }

        public double Minimum { get => minimum; set { minimum = value; Apply(); } }
        public double Maximum { get => maximum; set { maximum = value; Apply(); } }
        public double Value
        {
            get => value;
            set
            {
                if (this.value == value) return;
                this.value = value;
                Apply();
                ValueChanging?.Invoke(this, new ValueEventArgs(value));
            }
        }
        /// <summary>
        /// RangeStart and RangeEnd are only held: the one Slider moves Value alone, while the
        /// Syncfusion control with ShowRange drags two thumbs over them.
        /// </summary>
        public double RangeStart { get; set; }
        public double RangeEnd { get; set; }
        public double StepFrequency { get; set; }
        public double TickFrequency { get; set; }
        public bool ShowRange { get; set; }
        public bool ShowValueLabel { get; set; }
        public bool ShowCustomLabel { get; set; }
        public double FontSize { get => label.FontSize; set => label.FontSize = value; }
        public Color LabelColor { get => label.TextColor; set => label.TextColor = value; }
        public Orientation Orientation { get; set; }
        public ValuePlacement ValuePlacement { get; set; }
        public SnapsTo SnapsTo { get; set; }
        public ObservableCollection<Items> CustomLabels { get; set; }
        public event EventHandler<ValueEventArgs> ValueChanging;

        void Apply()
        {
            applying = true;
            if (minimum < maximum)
            {
                if (maximum > slider.Minimum) { slider.Maximum = maximum; slider.Minimum = minimum; }
                else { slider.Minimum = minimum; slider.Maximum = maximum; }
            }
            slider.Value = value;
            applying = false;
            var custom = CustomLabels?.FirstOrDefault(i => i.Value == value)?.Label;
            // The label is shown whatever ShowValueLabel and ShowCustomLabel say, and no ticks are
            // drawn for TickFrequency.
            label.Text = custom == null ? value.ToString() : value + " " + custom;
        }
    }
}
