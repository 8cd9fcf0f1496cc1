/*
 * Builds the day's page entirely in the constructor: a scrolling stack of grey header labels, each
 * followed by two-column rows. The punches section comes first, then the events section. A section
 * whose list is empty shows a localized placeholder header instead of rows. Nothing is loaded
 * later, since internalInitialize only returns true.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeldaLor.Helpers;
using Xamarin.Forms;

namespace BeldaLor.Pages.Timesheet
{
    /// <summary>
    /// One day of the timesheet, opened from TimesheetEventsValues: the day's punches (daysInfo)
    /// and the day's events (lstFilterCustomEvents), each row a description and its time.
    /// </summary>
    public class TimesheetDayDetails : ContentPageBase
    {
        public TimesheetDayDetails(List<TimesheetDayDetailsInfo> pDaysInfo, string pServerContext, IList<itemLstCustomEvents> pEvents) : base(pServerContext)
        {
            // A spacing of 1 leaves a one-unit gap between the shaded rows.
            var layout = new StackLayout { Spacing = 1 };

            layout.Children.Add(header("TimesheetDailyRecords"));
            foreach (var info in pDaysInfo)
                layout.Children.Add(row(info.description, info.valueFmt, info.valueFmtForAccessibility));
            // Checked after the loop, so an empty list gives only the placeholder under its
            // section header; a null list would throw at the foreach above.
            if (pDaysInfo.Count == 0)
                layout.Children.Add(header("NoEntriesTimesheet"));

            layout.Children.Add(header("EventosApurados"));
            foreach (var item in pEvents)
                layout.Children.Add(row(item.D1sEventoPonto, item.QtnEventoPonto, item.QtnEventoPontoForAccessibility));
            if (pEvents.Count == 0)
                layout.Children.Add(header("NoEventTimesheet"));

            Content = new ScrollView { Content = layout };
        }

        private static Label header(string pKey)
        {
            // pKey is a localization key looked up by getDisplayString, not the text shown.
            return new Label { Text = LocalizationExtension.getDisplayString(pKey), FontSize = 14, Padding = new Thickness(15, 20, 15, 5), TextColor = Color.FromHex("#707070") };
        }

        private static View row(string pDescription, string pValue, string pAccessibility)
        {
            var grid = new Grid { BackgroundColor = Color.FromHex("#F7F7F7"), Padding = new Thickness(15, 10) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // The value column is a fixed 80 units wide; the description takes all the width left
            // over.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 80 });
            grid.Children.Add(new Label { Text = pDescription, FontSize = 16 }, 0, 0);
            grid.Children.Add(new Label { Text = pValue, FontSize = 16, HorizontalTextAlignment = TextAlignment.End }, 1, 0);
            // Gives the whole row the accessibility text as its screen-reader name, in place of
            // the formatted value shown.
            AutomationProperties.SetName(grid, pAccessibility);
            return grid;
        }

        protected override bool internalInitialize()
        {
            return true;
        }

        protected override void internalFinalize(List<Task> pEndTasks)
        {
        }
    }
}
