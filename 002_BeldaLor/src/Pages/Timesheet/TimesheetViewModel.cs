/*
 * Exposes a timesheet page's state to bindings: it wraps an ITimesheetService and holds the
 * employee header, the monthly summary and the lists of custom events. The summary values come
 * from the monthlyValues dictionary, and their captions come from the service's
 * eventsGroupsLabels. Setting monthlyValues raises change events for every derived property.
 * notifyGroupsLabelsChanged refreshes only the captions and can be called when labels change on
 * their own. Each balance shows the first group in a fixed order whose amount is positive.
 */
using PelneRix.Buffer;
using PelneRix.Client;
using PelneRix.Models;
using PelneRix.RemoteComponents.Timesheet;
using PelneRix.Utils;
using BeldaLor.CustomUIComponents.Inputs;
using BeldaLor.Helpers;
using BeldaLor.Pages.Login;
using BeldaLor.Pages.Survey;
using BeldaLor.Pages.WizardBase;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.DataSource.Extensions;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPdfViewer.XForms;
using Syncfusion.SfRating.XForms;
using Syncfusion.XForms.Buttons;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using static BeldaLor.App;

namespace BeldaLor.Pages.Timesheet
{
    /// <summary>
    /// A row of the custom events list; CarregaFilterCustomEvents selects rows by DtdDataDia.
    /// </summary>
    public class itemLstCustomEvents
    {
        public DateTime DtdDataDia { get; set; }
        public string D1sEventoPonto { get; set; }
        public string QtnEventoPonto { get; set; }
        public int CdiEventoPonto { get; set; }
        public string QtnEventoPontoForAccessibility { get; set; }
    }

    public class TimesheetViewModel : BaseViewModel
    {
        private ITimesheetService _timesheet;
        private string _name;
        private string _job;
        private byte[] _image;
        private Dictionary<EventGroupType, TimesheetEventValueTuple> _monthlyValues;
        /// <summary>
        /// This is returned as scope while no service is set, so bindings get a non-null value with
        /// empty fields.
        /// </summary>
        private ScopeInfo _emptyScopeInfo = new ScopeInfo { Id = 0, Detail = string.Empty, Name = string.Empty, Image = new byte[0] };
        public ITimesheetService timesheet
        {
            get => _timesheet;
            set
            {
                _timesheet = value;
                notifyPropertyChanged(nameof(timesheet));
            }
        }

        /// <summary>
        /// This class raises no change event for this value, so it is read only when a binding
        /// evaluates it.
        /// </summary>
        public bool visibleHeader => client.currentView.Equals(EnumUtils.UserViews.Manager);
        public string name
        {
            get => _name;
            set
            {
                _name = value;
                notifyPropertyChanged(nameof(name));
            }
        }
        public string job
        {
            get => _job;
            set
            {
                _job = value;
                notifyPropertyChanged(nameof(job));
            }
        }
        public byte[] image
        {
            get => _image;
            set
            {
                _image = value;
                notifyPropertyChanged(nameof(image));
            }
        }
        public ScopeInfo scope
        {
            // The setter does nothing, and raises no event, while timesheet is null.
            get => timesheet is null ? _emptyScopeInfo : timesheet.scope;
            set
            {
                if (timesheet != null)
                {
                    timesheet.scope = value;
                    notifyPropertyChanged(nameof(scope));
                }
            }
        }

        public DateTime DiaSelecionado { get; set; }

        public Dictionary<EventGroupType, TimesheetEventValueTuple> monthlyValues
        {
            get => _monthlyValues;
            set
            {
                _monthlyValues = value;
                notifyPropertyChanged(nameof(monthlyValues));
                notifyPropertyChanged(nameof(monthlyWorkedHours));
                notifyPropertyChanged(nameof(monthlyCreditedHours));
                notifyPropertyChanged(nameof(monthlyDebitedHours));
                notifyPropertyChanged(nameof(lastBalance));
                notifyPropertyChanged(nameof(actualBalance));
                notifyPropertyChanged(nameof(monthSummaryGridHeight));
                notifyPropertyChanged(nameof(monthlyCreditedHoursForAccessibility));
                notifyPropertyChanged(nameof(monthlyDebitedHoursForAccessibility));
                notifyPropertyChanged(nameof(monthlyWorkedHoursForAccessibility));

                notifyGroupsLabelsChanged();
            }
        }

        public string monthlyWorkedHoursLabel
        {
            get
            {
                string[] stringArray;
                // A caption is the first string of the group's label array; it is empty when there
                // is no service or the group has no label.
                if (timesheet is null || !timesheet.eventsGroupsLabels.TryGetValue(EventGroupType.egWorkedHours, out stringArray))
                    return "";
                return stringArray[0];
            }
        }
        /// <summary>
        /// The Dictionary indexer throws KeyNotFoundException for an absent key, so a non-null
        /// monthlyValues must contain every group these getters read.
        /// </summary>
        public string monthlyWorkedHours => monthlyValues is null ? "00:00" : monthlyValues[EventGroupType.egWorkedHours].totalHour;
        public string monthlyCreditedHoursLabel
        {
            get
            {
                string[] stringArray;
                if (timesheet is null || !timesheet.eventsGroupsLabels.TryGetValue(EventGroupType.egCreditedHours, out stringArray))
                    return "";
                return stringArray[0];
            }
        }
        public string monthlyCreditedHours => monthlyValues is null ? "00:00" : monthlyValues[EventGroupType.egCreditedHours].totalHour;
        public string monthlyDebitedHoursLabel
        {
            get
            {
                string[] stringArray;
                if (timesheet is null || !timesheet.eventsGroupsLabels.TryGetValue(EventGroupType.egDebitedHours, out stringArray))
                    return "";
                return stringArray[0];
            }
        }
        public string monthlyDebitedHours => monthlyValues is null ? "00:00" : monthlyValues[EventGroupType.egDebitedHours].totalHour;
        public string lastBalancesLabel
        {
            get
            {
                // The groups are checked in the order general, positive, negative, and the first
                // one with a positive amount that also has a label wins.
                if (timesheet is null || monthlyValues is null)
                    return "";

                string[] s;
                // For example, with egPreviousBalance at amount 0 and egPreviousBalancePositive at
                // amount 3, the positive group's caption is returned.
                if (monthlyValues[EventGroupType.egPreviousBalance].amount > 0 && timesheet.eventsGroupsLabels.TryGetValue(EventGroupType.egPreviousBalance, out s))
                    return s[0];

                if (monthlyValues[EventGroupType.egPreviousBalancePositive].amount > 0 && timesheet.eventsGroupsLabels.TryGetValue(EventGroupType.egPreviousBalancePositive, out s))
                    return s[0];

                if (monthlyValues[EventGroupType.egPreviousBalanceNegative].amount > 0 && timesheet.eventsGroupsLabels.TryGetValue(EventGroupType.egPreviousBalanceNegative, out s))
                    return s[0];

                return "";
            }
        }

        public string lastBalance
        {
            get
            {
                if (monthlyValues is null)
                    return "00:00";

                // This uses the same order as lastBalancesLabel but checks only the amount, so the
                // value can come from a group whose caption is missing.
                if (monthlyValues[EventGroupType.egPreviousBalance].amount > 0)
                    return monthlyValues[EventGroupType.egPreviousBalance].totalHour;
                else if (monthlyValues[EventGroupType.egPreviousBalancePositive].amount > 0)
                    return monthlyValues[EventGroupType.egPreviousBalancePositive].totalHour;
                else if (monthlyValues[EventGroupType.egPreviousBalanceNegative].amount > 0)
                    return monthlyValues[EventGroupType.egPreviousBalanceNegative].totalHour;

                return "00:00";
            }
        }

        public string actualBalanceLabel
        {
            get
            {
                if (timesheet is null || monthlyValues is null)
                    return "";

                string[] s;
                // The approved balance has priority over the actual positive and actual negative
                // balances.
                if (monthlyValues[EventGroupType.egApprovedBalance].amount > 0 && timesheet.eventsGroupsLabels.TryGetValue(EventGroupType.egApprovedBalance, out s))
                    return s[0];

                if (monthlyValues[EventGroupType.egActualBalancePositive].amount > 0 && timesheet.eventsGroupsLabels.TryGetValue(EventGroupType.egActualBalancePositive, out s))
                    return s[0];

                if (monthlyValues[EventGroupType.egActualBalanceNegative].amount > 0 && timesheet.eventsGroupsLabels.TryGetValue(EventGroupType.egActualBalanceNegative, out s))
                    return s[0];

                return "";
            }
        }

        public string actualBalance
        {
            get
            {
                if (monthlyValues is null)
                    return "00:00";

                // This mirrors actualBalanceLabel's order; "00:00" is returned when no group has a
                // positive amount.
                if (monthlyValues[EventGroupType.egApprovedBalance].amount > 0)
                    return monthlyValues[EventGroupType.egApprovedBalance].totalHour;
                else if (monthlyValues[EventGroupType.egActualBalancePositive].amount > 0)
                    return monthlyValues[EventGroupType.egActualBalancePositive].totalHour;
                else if (monthlyValues[EventGroupType.egActualBalanceNegative].amount > 0)
                    return monthlyValues[EventGroupType.egActualBalanceNegative].totalHour;

                return "00:00";
            }
        }

        /// <summary>
        /// Only insertTimesheetDates raises the change event for this value, so adding to
        /// monthScope directly does not update the UI.
        /// </summary>
        public bool hasDateToSelect => monthScope.Count > 0;

        public ISet<YearMonth> monthScope { get; } = new HashSet<YearMonth>();

        /// <summary>
        /// The summary grid is hidden, at height 0, whenever no previous-balance caption is chosen.
        /// </summary>
        public double monthSummaryGridHeight => lastBalancesLabel.Length > 0 ? 120 : 0;

        public ObservableCollection<TimesheetEventInfo> timesheetEventInfos = new ObservableCollection<TimesheetEventInfo>();

        public ObservableCollection<itemLstCustomEvents> lstCustomEvents { get; } = new ObservableCollection<itemLstCustomEvents>();
        public ObservableCollection<itemLstCustomEvents> lstFilterCustomEvents { get; } = new ObservableCollection<itemLstCustomEvents>();

        /// <summary>
        /// The ForAccessibility strings are included because they are built from the captions.
        /// </summary>
        public void notifyGroupsLabelsChanged()
        {
            notifyPropertyChanged(nameof(lastBalancesLabel));
            notifyPropertyChanged(nameof(actualBalanceLabel));
            notifyPropertyChanged(nameof(monthlyWorkedHoursLabel));
            notifyPropertyChanged(nameof(monthlyCreditedHoursLabel));
            notifyPropertyChanged(nameof(monthlyDebitedHoursLabel));
            notifyPropertyChanged(nameof(monthlyCreditedHoursForAccessibility));
            notifyPropertyChanged(nameof(monthlyDebitedHoursForAccessibility));
            notifyPropertyChanged(nameof(monthlyWorkedHoursForAccessibility));
        }

        /// <summary>
        /// A HashSet ignores an item equal to one already in it, but the change event is raised
        /// either way.
        /// </summary>
        public void insertTimesheetDates(in YearMonth pItem)
        {
            monthScope.Add(pItem);
            notifyPropertyChanged(nameof(hasDateToSelect));
        }

        /// <summary>
        /// DiaSelecionado has no change event, so this must be called after it is set. The DateTime
        /// comparison is exact, so a time of day on either side stops a match.
        /// </summary>
        public void CarregaFilterCustomEvents()
        {
            lstFilterCustomEvents.Clear();
            foreach(var item in lstCustomEvents.Where(w => w.DtdDataDia == this.DiaSelecionado))
            {
                lstFilterCustomEvents.Add(item);
            }
        }

        /// <summary>
        /// Each accessible text joins the caption and the spoken time with two spaces.
        /// </summary>
        public string monthlyCreditedHoursForAccessibility => monthlyCreditedHoursLabel + "  " + GetHoraMinutoForAccessibility("", monthlyCreditedHours);
        public string monthlyDebitedHoursForAccessibility => monthlyDebitedHoursLabel + "  " + GetHoraMinutoForAccessibility("", monthlyDebitedHours);
        public string monthlyWorkedHoursForAccessibility => monthlyWorkedHoursLabel + "  " + GetHoraMinutoForAccessibility("", monthlyWorkedHours);
        /// <summary>
        /// Reads the date and balance column headers as one phrase for screen readers.
        /// </summary>
        public string lstTimesheetEventsHeaderForAccessibility => $"{LocalizationExtension.getDisplayString("TimesheetDateHeader")}" + "  " + $"{LocalizationExtension.getDisplayString("TimesheetBalanceHeader")}";
    }
}
