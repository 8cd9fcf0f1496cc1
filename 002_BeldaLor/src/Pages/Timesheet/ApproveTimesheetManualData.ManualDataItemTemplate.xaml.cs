/*
 * Builds, in code, the row template for a list of manual timesheet entries. Each item is a white
 * stack holding a three-column grid and a one-unit grey divider. The grid places a status glyph on
 * the left, a converted date label in the middle and an arrow glyph on the right. Colours, the
 * converter and the glyph font family are looked up by key, page resources first and then
 * application resources. Taps on the date area and on the arrow area both go to
 * `TapGestureRecognizer_Tapped`.
 */
using BeldaLor.Helpers;
using Syncfusion.ListView.XForms;
using Syncfusion.ListView.XForms.Control.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Timesheet
{
    public partial class ApproveTimesheetManualData : ContentPageBase
    {
        /// <summary>
        /// Each read builds a new DataTemplate wrapping the factory below, so the factory runs once
        /// per item view the list creates.
        /// </summary>
        private DataTemplate ManualDataItemTemplate => new DataTemplate(CreateManualDataItemView);

        /// <summary>
        /// Returns the page-level resource when the page dictionary has the key, otherwise indexes
        /// the application dictionary without checking for the key. The unchecked cast fails when
        /// the stored value is not of type T.
        /// </summary>
        private T FindTemplateResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// Builds one item view. Each call creates fresh controls and gesture recognizers, so no
        /// view instance is shared between rows.
        /// </summary>
        private object CreateManualDataItemView()
        {
            var rootLayout = new StackLayout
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
            // Rows are 70 units and auto height. Columns are 50 units for the status glyph, star
            // for the date and 100 units for the arrow.
            itemGrid.RowDefinitions.Add(new RowDefinition { Height = 70 });
            itemGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 100 });

            var dayLayout = new StackLayout
            {
                Spacing = 1,
                Margin = new Thickness(0, 10, 0, 4),
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White
            };
            // Keeps the tappable date area visible to screen readers, while the arrow below is
            // hidden from them.
            AutomationProperties.SetIsInAccessibleTree(dayLayout, true);
            var dayTap = new TapGestureRecognizer();
            dayTap.Tapped += TapGestureRecognizer_Tapped;
            dayLayout.GestureRecognizers.Add(dayTap);

            var dayLabel = new Label
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.End,
                TextColor = FindTemplateResource<Color>("ItemTextColor"),
                FontSize = 18,
                LineBreakMode = LineBreakMode.WordWrap,
                MaxLines = 100,
                Margin = new Thickness(0, 5, 0, 0)
            };
            // The bracketed path binds through an indexer on the item's binding context. The
            // "date" parameter is passed to the converter to choose how the value is formatted.
            dayLabel.SetBinding(Label.TextProperty, new Binding("[DH Dia]",
                converter: FindTemplateResource<IValueConverter>("dateConverter"),
                converterParameter: "date"));
            dayLayout.Children.Add(dayLabel);
            // Column 1 of row 0 is the star-sized middle column, so the date takes whatever width
            // the two fixed columns leave.
            itemGrid.Children.Add(dayLayout, 1, 0);

            var statusLayout = new StackLayout
            {
                Padding = new Thickness(0, 0),
                Margin = new Thickness(0, -10, 0, 0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 60,
                WidthRequest = 80,
                BackgroundColor = Color.White
            };
            // FontSize and the solid font family decide how this glyph code renders. The colour is
            // fixed to green rather than taken from the item.
            var statusIcon = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = "\uF111",
                FontSize = 23,
                Margin = new Thickness(0, 0, 0, 0),
                TextColor = Color.Green,
                FontFamily = (string)FindTemplateResource<OnPlatform<string>>("fa-solid"),
                LineBreakMode = LineBreakMode.TailTruncation
            };
            statusLayout.Children.Add(statusIcon);
            itemGrid.Children.Add(statusLayout, 0, 0);

            var arrowLayout = new StackLayout
            {
                Padding = new Thickness(0, 0),
                Margin = new Thickness(50, 0, 0, 0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 100,
                WidthRequest = 80,
                BackgroundColor = Color.White
            };
            var arrowTap = new TapGestureRecognizer();
            arrowTap.Tapped += TapGestureRecognizer_Tapped;
            arrowLayout.GestureRecognizers.Add(arrowTap);

            var arrowLabel = new Label
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                InputTransparent = true,
                FontFamily = (string)FindTemplateResource<OnPlatform<string>>("fa-solid"),
                Margin = new Thickness(0, -10, 20, 0),
                Text = "\uF054",
                FontSize = 21
            };
            AutomationProperties.SetIsInAccessibleTree(arrowLabel, false);
            // A dynamic resource follows later changes to "PrimaryColor". The lookups above read
            // their values only once, when the view is built.
            arrowLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
            arrowLayout.Children.Add(arrowLabel);
            itemGrid.Children.Add(arrowLayout, 2, 0);

            rootLayout.Children.Add(itemGrid);

            // A label one unit high with a grey background serves as the divider between rows.
            var separator = new Label
            {
                BackgroundColor = Color.FromRgb(220, 220, 220),
                HeightRequest = 1,
                Margin = new Thickness(0, 0, 0, 0),
                WidthRequest = 500
            };
            rootLayout.Children.Add(separator);

            return rootLayout;
        }
    }
}
