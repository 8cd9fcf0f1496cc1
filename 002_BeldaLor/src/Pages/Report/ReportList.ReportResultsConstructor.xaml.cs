/*
 * Builds a page that lists report results. Each row shows a description with a page count, a
 * status with a formatted percentage, and a progress bar. The constructor stores the given list
 * and hands it to the list view as its item source. It then assigns a code-built data template
 * whose factory constructs a new row layout each time it is invoked. Each row's labels and bar
 * take their text and value by binding to named properties of the row's item, while colors, height
 * and the page-count format come from application resources read when a row is built.
 */
using BeldaLor.Data;
using BeldaLor.Models;
using BeldaLor.Services;
using BeldaLor.Services.IServices;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Report
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportList : ContentPageBase
    {
        /// <summary>
        /// Holds the same list instance passed to the constructor; List&lt;T&gt; raises no change
        /// notifications, so items added or removed later do not appear in the list view.
        /// </summary>
        private List<ReportResult> ReportResults { get; set; }
        
        public ReportList(List<ReportResult> reportResults)
        {
                // Must run first: it creates the elements declared in the page markup, including
                // the list view used on the next lines.
                InitializeComponent();
                ReportResults = reportResults;
                ListView.ItemsSource = ReportResults;

                // The factory runs for each row the list view builds, so the resource lookups
                // inside happen then; a missing key or a value of another type fails its cast at
                // that point, not in the constructor.
                var template1 = new DataTemplate(() =>
                {
                //define stacklayout to arrange ui labels horizontally
                var horizontalItemStackLayout = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = 10,
                    Spacing = 0,
                    HeightRequest = (double)Application.Current.Resources["defaultListViewItemHeight"],
                    BackgroundColor = (Color)Application.Current.Resources["ItemBackgroundColor"],
                };

                //define the first item
                var localResultLabelStackLayout = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Orientation = StackOrientation.Vertical,
                    Padding = 0,
                    Margin = 0,
                    Spacing = 10
                };

               //define the first  item
                Label description = new Label()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.End,
                    VerticalTextAlignment = TextAlignment.End,
                    TextColor = (Color)Application.Current.Resources["ItemTextColor"],
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 1,
                    Margin = 0,
                    };

                    //bind the description property of ReportResult
                    description.SetBinding(Label.TextProperty, new Binding("description"));

                    //define the second  item
                    Label PgCountLabel = new Label()
                    {
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        VerticalOptions = LayoutOptions.End,
                        VerticalTextAlignment = TextAlignment.End,
                        TextColor = (Color)Application.Current.Resources["SubItemTextColor"],
                        LineBreakMode = LineBreakMode.NoWrap,
                        MaxLines = 1,
                        Margin = 0,
                        FontSize = 10
                    };

                //bind the pageCount property of ReportResult
                PgCountLabel.SetBinding(Label.TextProperty, new Binding("pageCount", stringFormat: (string)Application.Current.Resources["pageCountFormat"]));

                //add properties for first item
                localResultLabelStackLayout.Children.Add(description);
                // The page count's wording comes from the pageCountFormat resource string applied
                // by its binding, not from this code.
                localResultLabelStackLayout.Children.Add(PgCountLabel);
                

                //define the second item
                var progressStackLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Orientation = StackOrientation.Vertical,
                    Padding = 0,
                    Margin = 0,
                    Spacing = 10
                };
                    Label angle = new Label()
                    {
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalOptions = LayoutOptions.End,
                        VerticalTextAlignment = TextAlignment.End,
                        HorizontalTextAlignment = TextAlignment.Start,
                        TextColor = (Color)Application.Current.Resources["SubItemTextColor"],
                        LineBreakMode = LineBreakMode.TailTruncation,
                        MaxLines = 1,
                        Margin = 0,
                        FontSize = 10
                    };

                    // Right-aligned and not wrapped; its binding below formats percentProgress
                    // with N2 and a percent sign, so 42.5 shows as 42.50%.
                    Label progressLabel = new Label
                    {
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        VerticalOptions = LayoutOptions.End,
                        VerticalTextAlignment = TextAlignment.End,
                        HorizontalTextAlignment = TextAlignment.End,
                        TextColor = (Color)Application.Current.Resources["SubItemTextColor"],
                        LineBreakMode = LineBreakMode.NoWrap,
                        MaxLines = 1,
                        Margin = 0,
                        FontSize = 14
                    };

                // Binding paths are resolved by name at runtime against each item, so they must
                // match the property names exactly, including case.
                angle.SetBinding(Label.TextProperty, new Binding("status"));
                
                //bind the percentProgress property of ReportResult
                progressLabel.SetBinding(Label.TextProperty, new Binding("percentProgress", stringFormat: "{0:N2}%"));

                //add properties for second item
                progressStackLayout.Children.Add(angle);
                progressStackLayout.Children.Add(progressLabel);


                // ProgressBar works on a 0 to 1 scale, so the bar reads the separate progress
                // property rather than the percentage: a progress of 0.425 fills a little under
                // half of the bar.
                ProgressBar progressBar = new ProgressBar
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    ProgressColor = (Color)Application.Current.Resources["PrimaryColorDarker"]
                };

                    //bind the progress property of ReportResult
                    progressBar.SetBinding(ProgressBar.ProgressProperty, new Binding("progress"));

                // The three parts sit side by side with zero spacing; both columns and the bar ask
                // to fill and expand, so they share the row's remaining width.
                horizontalItemStackLayout.Children.Add(localResultLabelStackLayout);
                horizontalItemStackLayout.Children.Add(progressStackLayout);
                horizontalItemStackLayout.Children.Add(progressBar);
                // Each invocation returns a new layout tree, so rows share no view objects.
                return horizontalItemStackLayout;
            });

            // Assigned after the item source; the list view builds its rows from this template.
            ListView.ItemTemplate = template1;
        }
    }
}
