/*
 * Extends TabbedPage with a bindable color for the selected tab's line, which defaults to
 * Color.Default.
 */
using Xamarin.Forms;

namespace BeldaLor.CustomUIComponents.Tabs
{
    public class CustomTabbedPage : TabbedPage
    {
        public CustomTabbedPage() : base()
        {

        }

        /// <summary>
        /// The default binding mode is two-way, so a change made to this property also flows back
        /// to a bound source.
        /// </summary>
        public static readonly BindableProperty SelectedTabLineColorProperty =
        BindableProperty.Create(
        "SelectedTabLineColor",
        typeof(Color),
        typeof(CustomTabbedPage),
        Color.Default,
        BindingMode.TwoWay);

        public Color SelectedTabLineColor
        {
            get { return (Color)GetValue(SelectedTabLineColorProperty); }
            set { SetValue(SelectedTabLineColorProperty, value); }
        }
    }
}
