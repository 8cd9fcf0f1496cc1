/*
 * Converts a vacation period's identifier into a colour, a Boolean flag or an upper-case status
 * label for a Xamarin.Forms binding. The converter parameter must be the VacationRequest page. The
 * page locates the period in its service's status list, and that period's status drives the
 * result. Unknown periods or a null value fall back to black, false or an empty string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using PelneRix.RemoteComponents;
using Xamarin.Forms;

using PelneRix.RemoteComponents.VacationRequest;

namespace BeldaLor.Pages.Vacations
{
    public class StatusPeriodConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                String editPeriod = value as String;
                VacationRequest page = parameter as VacationRequest;
                List<StatusPeriod> listStatus = page.vacationRequestService.statusPeriods;

                // An index of -1 means no period matched; control then drops to the fallback
                // returns below.
                int idxPeriod = page.getIdxPeriod(editPeriod, listStatus);
                if (idxPeriod != -1)
                {
                    // Called before the Boolean branch reads unknownStatusCount and scheduleCount,
                    // so those counts are refreshed first.
                    page.sumStatusTypes();
                    StatusPeriod statuPeriod = listStatus[idxPeriod];

                    // The branch is picked by the target type's simple name, so any type other
                    // than Boolean or Color gets the status text.
                    if (targetType.Name == "Boolean")
                    {
                        // True only if the server has balance details, there is an unknown status
                        // or more than one schedule, and the period is scheduled, auto-scheduled
                        // or pending.
                        return (page.serverHasBalanceDetailsImpl == true && (page.unknownStatusCount > 0 || page.scheduleCount > 1)
                            && (statuPeriod.status == VacationPeriodStatus.vpsScheduled || statuPeriod.status == VacationPeriodStatus.vpsScheduledAuto
                            || statuPeriod.status == VacationPeriodStatus.vpsPendingSchedule));
                    }
                    else if (targetType.Name == "Color")
                    {
                        switch (statuPeriod.status)
                        {
                            case VacationPeriodStatus.vpsScheduled:
                                return (Color)Application.Current.Resources["vacationRequestScheduledPeriod"];
                            case VacationPeriodStatus.vpsPendingSchedule:
                            case VacationPeriodStatus.vpsScheduledAuto:
                                return (Color)Application.Current.Resources["vacationRequestEditablePeriod"];
                            case VacationPeriodStatus.vpsWaitingApproval:
                            case VacationPeriodStatus.vpsTaken:
                                return (Color)Application.Current.Resources["vacationRequestReadOnlyPeriod"];
                            default:
                                return Color.Black;
                        }
                    }
                    else
                    {
                        // A null dssStatus yields null.
                        return statuPeriod.dssStatus?.ToUpper();
                    }
                }
            }

            if (targetType.Name == "Color")
            {
                return Color.Black;
            }
            else if (targetType.Name == "Boolean")
            {
                return false;
            }

            return "";

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way conversion only; any two-way binding throws here.
            throw new NotImplementedException();
        }
    }
}
