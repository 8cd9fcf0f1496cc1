/*
 * A ContentView that carries a bindable ViewOrder sequence. Its default is an empty View array, so
 * reading it before any value is set gives an empty sequence rather than null.
 */
using System.Collections;
using Xamarin.Forms;

namespace BeldaLor.A11YTools
{
    public class SemanticView : ContentView
    {
        public static readonly BindableProperty ViewOrderProperty = BindableProperty.Create(nameof(ViewOrder),
            typeof(IEnumerable), typeof(SemanticView), new View[0]);

        public IEnumerable ViewOrder
        {
            get => (IEnumerable)GetValue(ViewOrderProperty);
            set => SetValue(ViewOrderProperty, value);
        }
    }
}
