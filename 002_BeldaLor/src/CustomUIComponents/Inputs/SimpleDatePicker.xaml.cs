/*
 * Wraps a Xamarin.Forms DatePicker in a reusable view with a bindable title and icon, and exposes
 * the picker's date. A tap on the surrounding stack focuses the picker, and its DateSelected event
 * is re-raised through PickerDateSelect.
 */
using System;
using BeldaLor.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.CustomUIComponents.Inputs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SimpleDatePicker : ContentView
    {
        public SimpleDatePicker()
        {
            InitializeComponent();

            // MyPicker exists only after InitializeComponent builds the XAML, so the subscription
            // must come after it.
            MyPicker.DateSelected += DatePicker_DateSelected;
        }

        /// <summary>
        /// The default title is looked up once, when the type is initialized, so a later language
        /// change does not alter it.
        /// </summary>
        public static readonly BindableProperty PickerTitleProperty =
          BindableProperty.Create("PickerTitle", typeof(string), typeof(SimpleDatePicker), LocalizationExtension.getDisplayString("SelectDate"), BindingMode.TwoWay, null, null, null, null);
        public string PickerTitle
        {
            get => (string)GetValue(PickerTitleProperty);
            set
            {
                SetValue(PickerTitleProperty, value);
                OnPropertyChanged(nameof(PickerTitle));
            }
        }

        public static readonly BindableProperty PickerIconProperty =
          BindableProperty.Create("PickerIcon", typeof(string), typeof(SimpleDatePicker), "\uF073", BindingMode.TwoWay, null, null, null, null);
        public string PickerIcon
        {
            get => (string)GetValue(PickerIconProperty);
            set
            {
                SetValue(PickerIconProperty, value);
                OnPropertyChanged(nameof(PickerIcon));
            }
        }

        public static readonly BindableProperty PickerDateProperty =
          BindableProperty.Create("PickerDate", typeof(DateTime), typeof(SimpleDatePicker), DateTime.Today, BindingMode.TwoWay, null, null, null, null);
        public DateTime PickerDate
        {
            // The date is read from and written to the inner picker, not PickerDateProperty's
            // stored value.
            get => MyPicker.Date;
            set
            {
                MyPicker.Date = value;
                OnPropertyChanged(nameof(PickerDate));
            }
        }

        void MainStack_Tapped(object sender, System.EventArgs e)
        {
            // Focusing the picker opens its date selection, so a tap anywhere on the stack starts
            // picking.
            MyPicker.Focus();
        }

        public event EventHandler<DateChangedEventArgs> PickerDateSelect;
        void DatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            // The inner picker, not this view, is passed on as the sender.
            PickerDateSelect?.Invoke(sender, e);
        }
    }
}
