/*
 * Supplies the vacation request page with a date-range helper and a code-built list template for
 * period actions. CalendarRange.GetInstance reduces a list of periods, parsed with a given date
 * format, to one earliest-to-latest span. CalendarRange.Compare tests two spans, treating
 * DateTime.MinValue as an unset bound that matches anything. CreateRequestActionsTemplate builds,
 * for each bound item, a grid with two action frames from CreatePeriodActionFrame in its top row
 * and the send button in its bottom row, taking enabled state, style and help text from bindings
 * on the item. GetPageResource supplies the colors and font family for those frames, checking page
 * resources before application resources.
 */
using Newtonsoft.Json;
using BeldaLor.Helpers;
using Syncfusion.ListView.XForms;
using Syncfusion.SfCalendar.XForms.Popup;
using System;
using System.Collections.Generic;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Vacations
{
    public partial class VacationRequest : ContentPageBase
    {
        /// <summary>
        /// A span covering a set of periods; a bound equal to DateTime.MinValue counts as unset.
        /// </summary>
        public class CalendarRange
        {
            public DateTime StartDate { get; set; } = DateTime.MinValue;
            public DateTime EndDate { get; set; } = DateTime.MinValue;

            /// <summary>
            /// Returns null for an empty list. Otherwise it scans every period and takes the
            /// smallest of all start and end dates as StartDate and the largest as EndDate. For
            /// example, periods 03/05–03/08 and 01/05–01/06 give 01/05–03/08. A string that fails
            /// to parse leaves its date at DateTime.MinValue, which then becomes StartDate.
            /// </summary>
            public static CalendarRange GetInstance(List<Period> presentedPeriods, string vacationDateFormat)
            {
                if (presentedPeriods.Count == 0) return null;

                // Seeding with the opposite extremes lets the first parsed dates replace both
                // values.
                var minDate = DateTime.MaxValue;
                var maxDate = DateTime.MinValue;
                foreach (var p in presentedPeriods)
                {
                    DateTime.TryParseExact(p.StartDate, vacationDateFormat, null, System.Globalization.DateTimeStyles.None, out var pS);
                    DateTime.TryParseExact(p.EndDate, vacationDateFormat, null, System.Globalization.DateTimeStyles.None, out var pE);

                    if (pS < minDate) minDate = pS;
                    if (minDate > pE) minDate = pE;

                    if (pS > maxDate) maxDate = pS;
                    if (pE > maxDate) maxDate = pE;
                }

                return new CalendarRange()
                {
                    StartDate = minDate,
                    EndDate = maxDate
                };
            }

            /// <summary>
            /// Two nulls are equal, and one null with one range is not. For two ranges, each bound
            /// matches when either side is DateTime.MinValue or both are equal. So a range with
            /// StartDate 01/05 and EndDate MinValue equals any range that starts on 01/05.
            /// </summary>
            public static bool Compare(CalendarRange range1, CalendarRange range2)
            {
                if (range1 == null && range2 != null) return false;
                if (range1 != null && range2 == null) return false;
                if (range1 == null && range2 == null) return true;

                return ((range1.StartDate == null || range2.StartDate == null|| range1.StartDate == DateTime.MinValue || range2.StartDate == DateTime.MinValue || range1.StartDate == range2.StartDate)
                        && (range1.EndDate == null || range2.EndDate == null || range1.EndDate == DateTime.MinValue || range2.EndDate == DateTime.MinValue || range1.EndDate == range2.EndDate));
            }
        }

        /// <summary>
        /// The template is a factory: the lambda runs once per item, so each item gets its own
        /// grid, frames and handlers, and all bindings resolve against that item's properties.
        /// </summary>
        private DataTemplate CreateRequestActionsTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    ColumnSpacing = 10,
                    RowSpacing = 25,
                    Padding = new Thickness(15),
                    Margin = new Thickness(0)
                };
                // Row 0 is 75 units high and holds the remove and add frames in two equal star
                // columns; row 1 is 50 units high and holds the send button.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(75) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var removeFrame = CreatePeriodActionFrame(0, "removeEnabled", "removeStyle", "VacationRemovePeriod",
                    "vacationRemovePeriodHelpText", "NoOptionColor", "\uF056", removeTapped);
                grid.Children.Add(removeFrame);

                var addFrame = CreatePeriodActionFrame(1, "addEnabled", "addStyle", "VacationAddPeriod",
                    "vacationAddPeriodHelpText", "SubTitleTextColor", "\uF055", addTapped);
                grid.Children.Add(addFrame);

                var sendButton = new Button
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    FontSize = 17,
                    Text = Localize("VacationSendRequest")
                };
                Grid.SetRow(sendButton, 1);
                Grid.SetColumn(sendButton, 0);
                // Spanning both columns makes the button as wide as the two frames together.
                Grid.SetColumnSpan(sendButton, 2);
                sendButton.SetBinding(VisualElement.StyleProperty, "sendRequestStyle");
                sendButton.SetBinding(VisualElement.IsEnabledProperty, "sendRequestEnabled");
                sendButton.Clicked += btnSendClicked;
                grid.Children.Add(sendButton);

                return grid;
            });
        }

        /// <summary>
        /// Builds a bordered, tappable tile for one column of row 0. The frame itself is the
        /// accessible element, named with the localized textKey text and given bound help text. The
        /// icon and caption labels are taken out of the accessibility tree so the tile is announced
        /// only once. Both labels use the resource color named by colorKey.
        /// </summary>
        private Frame CreatePeriodActionFrame(int column, string enabledPath, string stylePath, string textKey,
            string helpTextPath, string colorKey, string icon, EventHandler tapped)
        {
            var frame = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BorderColor = Color.FromHex("#DFDFDF"),
                CornerRadius = 4,
                HasShadow = false,
                BackgroundColor = Color.White,
                Padding = new Thickness(0),
                Margin = new Thickness(0)
            };
            Grid.SetColumn(frame, column);
            Grid.SetRow(frame, 0);
            frame.SetBinding(VisualElement.IsEnabledProperty, enabledPath);
            frame.SetBinding(VisualElement.StyleProperty, stylePath);
            AutomationProperties.SetIsInAccessibleTree(frame, true);
            AutomationProperties.SetName(frame, Localize(textKey));
            frame.SetBinding(AutomationProperties.HelpTextProperty, helpTextPath);

            // Taps on the tile are passed to the supplied handler.
            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            frame.GestureRecognizers.Add(tap);

            var content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                Spacing = 0
            };

            var iconLabel = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = GetPageResource<Color>(colorKey),
                FontFamily = GetPageResource<string>("fa-solid"),
                FontSize = 25,
                Margin = new Thickness(0, 5, 0, 0),
                Text = icon
            };
            AutomationProperties.SetIsInAccessibleTree(iconLabel, false);
            content.Children.Add(iconLabel);

            // The negative top margin pulls the caption up toward the icon. MaxLines 1 with tail
            // truncation keeps a long translation on a single line.
            var textLabel = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = GetPageResource<Color>(colorKey),
                FontSize = 16,
                Margin = new Thickness(0, -15, 0, 0),
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = Localize(textKey)
            };
            AutomationProperties.SetIsInAccessibleTree(textLabel, false);
            content.Children.Add(textLabel);

            frame.Content = content;
            return frame;
        }

        /// <summary>
        /// Looks up key in the page's own resources first and casts the value to T. Otherwise it
        /// reads the application's resources: an OnPlatform&lt;T&gt; entry is converted to its
        /// value for the running platform, and any other entry is cast directly. A stored value of
        /// another type makes the cast throw InvalidCastException.
        /// </summary>
        private T GetPageResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value)) return (T)value;
            // Fonts are kept per platform (OnPlatform<string>), which converts to the font name.
            var appValue = Application.Current.Resources[key];
            return appValue is OnPlatform<T> onPlatform ? (T)onPlatform : (T)appValue;
        }
    }
}
