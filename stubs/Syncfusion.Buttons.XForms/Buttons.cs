// Stand-in for Syncfusion's buttons package: SfButton (a ContentView that raises Clicked when tapped),
// SfCheckBox (a CheckBox beside a Label), SfRadioButton with SfRadioGroupKey (one checked per key),
// SfSwitch (a Switch that reports IsOn through StateChanged) and SfSegmentedControl (a row of Buttons,
// one per item of ItemsSource, that sets SelectedIndex and raises SelectionChanged).
using System;
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    /// <summary>
    /// CommandParameter is stored, but this stub has no Command to hand it to; a tap only raises
    /// Clicked. Syncfusion's SfButton passes CommandParameter to its Command.
    /// </summary>
    public enum LineBreakMode { WordWrap, CharacterWrap }
    public enum SelectionIndicatorPosition { Fill, Bottom }
    public enum SegmentDisplayMode { Text }

    public class SfButton : ContentView
    {
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(SfButton));
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public event EventHandler Clicked;
        public SfButton() => GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Clicked?.Invoke(this, EventArgs.Empty)) });
    }

    public class SfCheckBox : ContentView
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(SfCheckBox), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfCheckBox)b).box.IsChecked = (bool)n);
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SfCheckBox), null, propertyChanged: (b, o, n) => ((SfCheckBox)b).label.Text = (string)n);
        readonly CheckBox box = new CheckBox();
        readonly Label label = new Label { VerticalOptions = LayoutOptions.Center };

        public SfCheckBox()
        {
            box.CheckedChanged += (s, e) => IsChecked = e.Value;
            // A finger on the text checks the box too.
            label.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => IsChecked = !IsChecked) });
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { box, label } };
        }

        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color CheckedColor { get => box.Color; set => box.Color = value; }
        /// <summary>
        /// LineBreakMode is only held; the caption Label keeps its own wrapping. Syncfusion's
        /// checkbox applies this setting to its text.
        /// </summary>
        public LineBreakMode LineBreakMode { get; set; }
    }

    public class SfRadioGroupKey
    {
        internal readonly List<SfRadioButton> Buttons = new List<SfRadioButton>();
        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;

        internal void Checked(SfRadioButton button)
        {
            foreach (var other in Buttons)
                if (other != button) other.IsChecked = false;
            CheckedChanged?.Invoke(this, new CheckedChangedEventArgs(button));
        }
    }

    public class CheckedChangedEventArgs : EventArgs
    {
        public CheckedChangedEventArgs(SfRadioButton currentItem) => CurrentItem = currentItem;
        public SfRadioButton CurrentItem { get; }
    }

    public class SfRadioButton : RadioButton
    {
        SfRadioGroupKey key;
        public SfRadioButton() => CheckedChanged += (s, e) => { if (e.Value) key?.Checked(this); };
        public string Text { get => Content as string; set => Content = value; }
        public SfRadioGroupKey GroupKey { get => key; set { key = value; key.Buttons.Add(this); } }
        /// <summary>
        /// CheckedColor and LineBreakMode are only held; the base RadioButton draws with its own
        /// colours and wrapping. Syncfusion's radio button colours its checked mark and wraps its
        /// text by them.
        /// </summary>
        public Color CheckedColor { get; set; }
        public LineBreakMode LineBreakMode { get; set; }
    }

    public class SwitchStateChangedEventArgs : EventArgs
    {
        public SwitchStateChangedEventArgs(bool? newValue) => NewValue = newValue;
        public bool? NewValue { get; }
    }

    public class SfSwitch : Switch
    {
        public static readonly BindableProperty IsOnProperty = BindableProperty.Create(nameof(IsOn), typeof(bool?), typeof(SfSwitch), false, BindingMode.TwoWay, propertyChanged: (b, o, n) =>
        {
            var s = (SfSwitch)b;
            s.IsToggled = (bool?)n == true;
            s.StateChanged?.Invoke(s, new SwitchStateChangedEventArgs((bool?)n));
        });
        public SfSwitch() => Toggled += (s, e) => IsOn = e.Value;
        public bool? IsOn { get => (bool?)GetValue(IsOnProperty); set => SetValue(IsOnProperty, value); }
        public event EventHandler<SwitchStateChangedEventArgs> StateChanged;
    }

    public class SelectionIndicatorSettings
    {
        public Color Color { get; set; }
        public double CornerRadius { get; set; }
        public SelectionIndicatorPosition Position { get; set; }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(int index) => Index = index;
        public int Index { get; }
    }

    public class SfSegmentedControl : ContentView
    {
        static BindableProperty P<T>(string name, T def = default, BindingMode mode = BindingMode.OneWay, BindableProperty.BindingPropertyChangedDelegate changed = null)
            => BindableProperty.Create(name, typeof(T), typeof(SfSegmentedControl), def, mode, propertyChanged: changed ?? ((b, o, n) => ((SfSegmentedControl)b).Paint()));

        public static readonly BindableProperty ItemsSourceProperty = P<IEnumerable>(nameof(ItemsSource), changed: (b, o, n) => ((SfSegmentedControl)b).Build());
        public static readonly BindableProperty SelectedIndexProperty = P(nameof(SelectedIndex), -1, BindingMode.TwoWay, (b, o, n) =>
        {
            var s = (SfSegmentedControl)b;
            s.Paint();
            s.SelectionChanged?.Invoke(s, new SelectionChangedEventArgs((int)n));
        });
        public static readonly BindableProperty SelectionTextColorProperty = P(nameof(SelectionTextColor), Color.Default);
        public static readonly BindableProperty ColorProperty = P(nameof(Color), Color.Default);
        public static readonly BindableProperty BorderColorProperty = P(nameof(BorderColor), Color.Default);
        public static readonly BindableProperty FontColorProperty = P(nameof(FontColor), Color.Default);
        public static readonly BindableProperty DisplayModeProperty = P<SegmentDisplayMode>(nameof(DisplayMode));
        public static readonly BindableProperty CornerRadiusProperty = P<double>(nameof(CornerRadius));
        public static readonly BindableProperty SegmentCornerRadiusProperty = P<double>(nameof(SegmentCornerRadius));
        public static readonly BindableProperty SegmentHeightProperty = P<double>(nameof(SegmentHeight));
        public static readonly BindableProperty FontSizeProperty = P(nameof(FontSize), 14d);

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public Color SelectionTextColor { get => (Color)GetValue(SelectionTextColorProperty); set => SetValue(SelectionTextColorProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public Color FontColor { get => (Color)GetValue(FontColorProperty); set => SetValue(FontColorProperty, value); }
        public SegmentDisplayMode DisplayMode { get => (SegmentDisplayMode)GetValue(DisplayModeProperty); set => SetValue(DisplayModeProperty, value); }
        public double CornerRadius { get => (double)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public double SegmentCornerRadius { get => (double)GetValue(SegmentCornerRadiusProperty); set => SetValue(SegmentCornerRadiusProperty, value); }
        public double SegmentHeight { get => (double)GetValue(SegmentHeightProperty); set => SetValue(SegmentHeightProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        /// <summary>
        /// Paint never reads SelectionAnimationDuration, VisibleSegmentsCount, DisplayMode,
        /// CornerRadius, SegmentCornerRadius, SegmentHeight or the indicator's Position and
        /// CornerRadius. A selection only recolours the whole Button at once, and every item gets a
        /// segment. Syncfusion's segmented control shapes, sizes and animates its selection
        /// indicator by these settings.
        /// </summary>
        public double SelectionAnimationDuration { get; set; }
        public int VisibleSegmentsCount { get; set; }
        public SelectionIndicatorSettings SelectionIndicatorSettings { get; set; } = new SelectionIndicatorSettings();
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        readonly StackLayout row = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
        public SfSegmentedControl() => Content = row;

        void Build()
        {
            row.Children.Clear();
            foreach (var item in ItemsSource ?? new object[0])
            {
                int index = row.Children.Count;
                row.Children.Add(new Button { Text = item?.ToString(), HorizontalOptions = LayoutOptions.FillAndExpand, Command = new Command(() => SelectedIndex = index) });
            }
            Paint();
        }

        void Paint()
        {
            for (int i = 0; i < row.Children.Count; i++)
            {
                var button = (Button)row.Children[i];
                bool selected = i == SelectedIndex;
                button.TextColor = selected ? SelectionTextColor : FontColor;
                button.BackgroundColor = selected ? SelectionIndicatorSettings.Color : Color;
                button.BorderColor = BorderColor;
                button.FontSize = FontSize;
            }
        }
    }
}
