/*
 * Declares a remote health-schedule component. Its async methods return only a success flag and
 * message, while the schedule data is exposed through separate list properties. Those lists cover
 * the user's own schedules, available schedules, professionals, available days and hours, and
 * screen dates. A separate settable flag and async getter govern showing a schedule button.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents.EmployeeSchedule
{
    public interface IEmployeeScheduleService : IRemoteBaseComponentService
    {
        List<EmployeeScheduleModel> infosListMySchedule { get; }
        List<ScheduleListAvailable> infosScheduleListAvailable { get; }
        List<ScheduleProfessionalsList> infosScheduleProfessionalsList { get; }
        List<DaysAvailableList> infosDaysAvailable { get; }
        List<HoursAvailableList> infosHoursAvailable { get; }
        List<ScreenDateList> infosSreenDateList { get; }
        //Methods
        Task<(bool success, string message)> getinfosListMySchedule();
        Task<(bool success, string message)> getScheduleListAvailable();
        /// <summary>
        /// Takes an int schedule-type id and returns only success and message.
        /// </summary>
        Task<(bool success, string message)> getScheduleProfessionaisList(int cdiTpAgenda);
        Task<(bool success, string message)> setNewSchedule(int cdiConAgendaSaude);
        Task<(bool success, string message)> setCancelSchedule(int cdiConAgendaSaude);
        /// <summary>
        /// The month and year are passed as separate ints alongside the professional schedule id.
        /// </summary>
        Task<(bool success, string message)> getDaysAvailable(int cdiAgendaSaudexProf, int cdiMes, int cdiAno);
        /// <summary>
        /// Takes a single DateTime day rather than separate month and year values.
        /// </summary>
        Task<(bool success, string message)> getHoursAvailable(int cdiAgendaSaudexProf, DateTime selectedDay);
        Task<(bool success, string message)> setInfosScreenDateList();
        /// <summary>
        /// The flag has a setter as well as the async getShowBtnSchedule, so it can change without
        /// a server call.
        /// </summary>
        bool isShowBtnSchedule { get; set; }
        Task<(bool success, string message)> getShowBtnSchedule();
    }
}
