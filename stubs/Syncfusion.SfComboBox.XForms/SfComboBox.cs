// Stand-in for Syncfusion's SfComboBox: a Picker over DataSource that shows each item's DisplayMemberPath,
// keeps SelectedItem and raises SelectionChanged when the pick changes; CustomView and the drop-down
// button settings are held.
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.ComboBox
{
    public class SelectionChangedEventArgs : EventArgs { }

    public class DropDownButtonSettings : BindableObject
    {
        public View View { get; set; }
    }

    public class SfComboBox : Picker
    {
        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource), typeof(IEnumerable), typeof(SfComboBox), null,
            propertyChanged: (b, o, n) => ((SfComboBox)b).ItemsSource = n as IList ?? (n as IEnumerable)?.Cast<object>().ToList());

        public SfComboBox() => SelectedIndexChanged += (s, e) => SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());

        public IEnumerable DataSource { get => (IEnumerable)GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }
        public string DisplayMemberPath { get => (ItemDisplayBinding as Binding)?.Path; set => ItemDisplayBinding = new Binding(value); }
        public double TextSize { get => FontSize; set => FontSize = value; }
        /// <summary>
        /// ShowBorder, BorderColor and HighlightedTextColor are only stored here and change nothing
        /// on screen, whereas Syncfusion's combo box draws its border and highlighted text with
        /// them.
        /// </summary>
        public bool ShowBorder { get; set; }
        public Color BorderColor { get; set; }
        public Color HighlightedTextColor { get; set; }
        public View CustomView { get; set; }
        public DropDownButtonSettings DropDownButtonSettings { get; set; }
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
    }
}
