/*
 * Declares a timesheet component with available dates, a settable scope, and labels per event
 * group. Its async calls return a month's appointment values, or buffers for day details, custom
 * events and justification ids. Each result comes with a success flag and error message.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelneRix.Buffer;
using PelneRix.Models;

namespace PelneRix.RemoteComponents.Timesheet
{
    public interface ITimesheetService : IRemoteBaseComponentService
    {
        List<DateTime> availableDates { get; }
        ScopeInfo scope { get; set; }
        /// <summary>
        /// Each event group maps to an array of label strings.
        /// </summary>
        Dictionary<EventGroupType, string[]> eventsGroupsLabels { get; }

        /// <summary>
        /// Returns the initial year and month together with the dates list.
        /// </summary>
        Task<(int initYear, int initMonth, List<DateTime> availableDates)> getAvailableDates();
        /// <summary>
        /// This overload takes a flag for available dates, beside the parameterless initialize from
        /// the base contract.
        /// </summary>
        Task<(bool success, string errorMessage)> initialize(bool pGetAvailableDates);
        Task<(bool success, string errorMessage, TimesheetValues appointmentValues)> getAppointmentValues(int pYear, int pMonth);
        Task<(bool success, string errorMessage, RPCBuffer details)> getDayDetails(int pPunchId);
        Task<(bool success, string errorMessage, RPCBuffer customMarklings)> getCustomEvents(int pYear, int pMonth);
        Task<(bool success, string errorMessage, RPCBuffer justificationId)> getJustificationId(int pPunchId);
    }
}
