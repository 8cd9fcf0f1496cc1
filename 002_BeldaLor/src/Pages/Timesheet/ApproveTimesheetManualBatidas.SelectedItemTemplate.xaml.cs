/*
 * Builds in code the list-item view for one punch record ("batida") on this timesheet approval
 * page, in place of a XAML data template. CreateBatidaItemView lays out a time label, a date
 * label, a green check glyph and an arrow glyph in a grid, then adds a thin divider under it. Both
 * labels read their text through indexer bindings on the item's binding context. Colours, the
 * converter and the icon font come from FindStaticResource, which checks the page's resources
 * first and then the application's.
 */
using BeldaLor.Helpers;
using System.Collections.Generic;
using Syncfusion.ListView.XForms;
using System;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace BeldaLor.Pages.Timesheet
{
    public partial class ApproveTimesheetManualBatidas : ContentPageBase
    {
        /// <summary>
        /// The constructor only passes an empty string to the base page and builds the
        /// XAML-declared content; item views come later from CreateBatidaItemView.
        /// </summary>
        public ApproveTimesheetManualBatidas(string JDi_Id, List<Tuple<string, long, System.Windows.Input.ICommand>> _dynamicMenu, bool _isApproved = false) : base("")
        {
            InitializeComponent();

        }

        /// <summary>
        /// A key defined on the page shadows an application-level entry with the same key. Only a
        /// key missing from the page reaches the application dictionary.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Each call returns a new, unshared tree, so the method can run once per list item. Cells:
        /// check icon at row 0 col 0, time at row 0 col 1, arrow at row 0 col 2, date at row 1 col
        /// 1.
        /// </summary>
        private View CreateBatidaItemView()
        {
            var itemLayout = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(0, 0, 0, 0),
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                BackgroundColor = Color.White
            };

            var itemGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                RowSpacing = 0,
                BackgroundColor = Color.White
            };
            // Two rows: a fixed 30-unit top row for time and icons, then an auto-sized row for the
            // date. Three columns: a fixed 50-unit icon column, then two star columns that split
            // the remaining width evenly.
            itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            itemGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // Punch time
            var timeLayout = new StackLayout
            {
                Spacing = 1,
                Margin = new Thickness(0, 0, 0, 4),
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White
            };
            // The time area stays in the accessibility tree so screen readers can reach it. Its
            // tap handler is the same one used by the date and arrow areas, so tapping any of the
            // three runs identical code.
            AutomationProperties.SetIsInAccessibleTree(timeLayout, true);
            var timeTap = new TapGestureRecognizer();
            timeTap.Tapped += TapGestureRecognizer_Tapped;
            timeLayout.GestureRecognizers.Add(timeTap);

            var timeLabel = new Label
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.End,
                TextColor = (Color)FindStaticResource("ItemTextColor"),
                FontSize = 18,
                LineBreakMode = LineBreakMode.WordWrap,
                MaxLines = 100,
                Margin = new Thickness(0, 5, 0, 0)
            };
            // The square-bracket path calls the binding context's indexer with this string key.
            // The item must therefore expose a string-keyed indexer rather than a named property.
            timeLabel.SetBinding(Label.TextProperty, new Binding("[BTI_HrdBatidaHoraMinuto]"));
            timeLayout.Children.Add(timeLabel);
            Grid.SetColumn(timeLayout, 1);
            Grid.SetRow(timeLayout, 0);
            itemGrid.Children.Add(timeLayout);

            // Status date
            var dateLayout = new StackLayout
            {
                Margin = new Thickness(0, 0, 0, 4),
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White
            };
            AutomationProperties.SetIsInAccessibleTree(dateLayout, true);
            var dateTap = new TapGestureRecognizer();
            dateTap.Tapped += TapGestureRecognizer_Tapped;
            dateLayout.GestureRecognizers.Add(dateTap);

            var dateGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                RowSpacing = 0,
                BackgroundColor = Color.White
            };
            dateGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // A fixed 500-unit column gives the date label its width, whatever width the outer
            // star column has.
            dateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(500) });

            var dateLabel = new Label
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.End,
                TextColor = (Color)FindStaticResource("ItemTextColor"),
                FontSize = 18,
                LineBreakMode = LineBreakMode.WordWrap,
                MaxLines = 100,
                Margin = new Thickness(0, 5, 0, 0)
            };
            // The raw value under "[BTI_DtdData]" passes through the shared "dateConverter"
            // resource with parameter "date" before it is displayed.
            dateLabel.SetBinding(Label.TextProperty, new Binding("[BTI_DtdData]",
                converter: (IValueConverter)FindStaticResource("dateConverter"),
                converterParameter: "date"));
            Grid.SetColumn(dateLabel, 0);
            dateGrid.Children.Add(dateLabel);
            dateLayout.Children.Add(dateGrid);
            Grid.SetColumn(dateLayout, 1);
            Grid.SetRow(dateLayout, 1);
            itemGrid.Children.Add(dateLayout);

            // Check icon
            var checkLayout = new StackLayout
            {
                Padding = new Thickness(0, 0),
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 60,
                WidthRequest = 200,
                BackgroundColor = Color.White
            };
            // The check glyph has no gesture recognizer, so taps on the icon column do nothing.
            // The "fa-solid" resource is stored as OnPlatform<string>, and the cast picks the font
            // name for the current platform.
            var checkLabel = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = "\uF058",
                Margin = new Thickness(0, 20, 0, 0),
                FontSize = 23,
                TextColor = Color.Green,
                FontFamily = (string)(OnPlatform<string>)FindStaticResource("fa-solid"),
                LineBreakMode = LineBreakMode.TailTruncation
            };
            checkLayout.Children.Add(checkLabel);
            Grid.SetColumn(checkLayout, 0);
            Grid.SetRow(checkLayout, 0);
            itemGrid.Children.Add(checkLayout);

            // Arrow icon
            var arrowLayout = new StackLayout
            {
                Margin = new Thickness(80, 20, 20, 0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 60,
                WidthRequest = 80,
                BackgroundColor = Color.White
            };
            // The recognizer sits on arrowLayout rather than the label, so the whole 80x60 area
            // responds to taps.
            var arrowTap = new TapGestureRecognizer();
            arrowTap.Tapped += TapGestureRecognizer_Tapped;
            arrowLayout.GestureRecognizers.Add(arrowTap);

            // InputTransparent lets touches fall through the glyph to arrowLayout's recognizer.
            // The glyph is hidden from accessibility because it is decorative and carries no text
            // meaning.
            var arrowLabel = new Label
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                InputTransparent = true,
                FontFamily = (string)(OnPlatform<string>)FindStaticResource("fa-solid"),
                Text = "\uF054",
                FontSize = 21
            };
            AutomationProperties.SetIsInAccessibleTree(arrowLabel, false);
            // SetDynamicResource makes the arrow follow later replacements of "PrimaryColor". The
            // ItemTextColor values above are read once, when the view is built.
            arrowLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
            arrowLayout.Children.Add(arrowLabel);
            Grid.SetColumn(arrowLayout, 2);
            Grid.SetRow(arrowLayout, 0);
            itemGrid.Children.Add(arrowLayout);

            itemLayout.Children.Add(itemGrid);

            // A 1-unit-high label with a light grey background serves as the divider below each
            // item.
            var separator = new Label
            {
                BackgroundColor = Color.FromRgb(220, 220, 220),
                HeightRequest = 1,
                Margin = new Thickness(0, 0, 0, 0),
                WidthRequest = 500
            };
            itemLayout.Children.Add(separator);

            return itemLayout;
        }
    }
}
