/*
 * Shows one calendar item bound to the ItemLstDatas it is given, and passes the tapped item to
 * whichever handler is assigned to OnItemCell_Click.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Workforce
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemCellCalendar : ContentView
    {
        public EventItemCell_Click OnItemCell_Click;

        public ItemCellCalendar(ItemLstDatas pViewModel)
        {
            InitializeComponent();
            this.BindingContext = pViewModel;
        }

        private void ItemCell_Click(System.Object sender, System.EventArgs e)
        {
            // The tap gesture's parameter must be an ItemLstDatas, or this cast throws.
            ItemLstDatas pModel = (ItemLstDatas)((TappedEventArgs)e).Parameter;

            // If no handler is assigned, the tap is ignored.
            OnItemCell_Click?.Invoke(pModel);
        }
    }
}
