/*
 * Hosts a list control, lstSelector, that InitializeComponent creates and that then gets an item
 * template built in code. Each row shows one black label whose text comes from the item's date
 * through the app-wide dateConverter resource, so that resource must be registered before any row
 * is built.
 */
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.CustomUIComponents.Selectors
{
    [XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class ScrollSelector: ContentView
    {
        public ScrollSelector()
        {
            // This must run first, since it creates lstSelector, which the next assignment uses.
            InitializeComponent();

            // Replaces the ItemTemplate declared in XAML, so unselected dates render from the
            // code-built template below, which shows the day alone. Because this assignment runs
            // after InitializeComponent, the XAML two-label day/month layout for unselected items is
            // never used; SelectedItemTemplate is untouched.
            lstSelector.ItemTemplate = getItemTemplate();
        }

        private void lstSelector_Loaded( object pSender, ListViewLoadedEventArgs pE )
        {
        }

        private void lstSelector_ScrollStateChanged( object pSender, ScrollStateChangedEventArgs pE )
        {
        }

        private void lstSelector_SelectionChanged( object pSender, ItemSelectionChangedEventArgs pE )
        {
        }

        private DataTemplate getItemTemplate()
        {
            // The factory runs once for each row built, so each row gets its own label and layout
            // rather than sharing one view.
            return new DataTemplate( () =>
                                     {
                                        // The label shows the item's day, as the XAML template's
                                        // first label does.
                                        Label lblContent = new Label()
                                                           {
                                                               VerticalOptions   = LayoutOptions.Start,
                                                               HorizontalOptions = LayoutOptions.CenterAndExpand,
                                                               TextColor         = Color.Black,
                                                               FontSize          = 16
                                                           };
                                        // The converter is looked up each time a row is built, so
                                        // a missing dateConverter key throws only when rows are
                                        // built, not when the view is constructed; "day" is passed
                                        // to it as the converter parameter.
                                        lblContent.SetBinding( Label.TextProperty, new Binding( "date", converter: (IValueConverter)Application.Current.Resources["dateConverter"], converterParameter: "day" ) );
                                     
                                        // The wrapper fills the row's width while the label
                                        // centers itself inside it, so the day text stays centered
                                        // across the whole row.
                                        StackLayout grdListView = new StackLayout()
                                                                  {
                                                                      VerticalOptions   = LayoutOptions.CenterAndExpand,
                                                                      HorizontalOptions = LayoutOptions.FillAndExpand,
                                                                      Spacing           = 0
                                                                  };
                                        grdListView.Children.Add( lblContent );
                                     
                                        return grdListView;
                                     } );

        }
    }
}
