// Stand-in for the HR server's time-and-attendance classes (not to be had): TimesheetMobile (the
// month's days, punches, events and hours bank, read by TimesheetRemote and the comp-time portlet)
// and ApontamentoSimplificado (the regularisation pages: punches added or invalidated, events
// excused, justified or marked as analysed), both over the days in data.json's "timesheet".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PelneRix.Buffer;
using PelneRix.RPCMessages;

namespace BeldaLor.Server
{
    /// <summary>
    /// Employees, their months and days, and the lists of occurrences, event swaps and
    /// justifications hang from TimesheetData. TimesheetMobile only reads them, to send month
    /// totals, a day's punch times, events and the newest month's balance. ApontamentoSimplificado
    /// also edits in place the punches and events it finds. Days and events are looked up by id
    /// across every employee, and each lookup helper throws ServerError when nothing matches. Hours
    /// writes a signed value as ±hh:mm, so -1.5 gives "-01:30". ValidPunches drops invalidated and
    /// refused punches and sorts the rest by their time text.
    /// </summary>
    public class TimesheetPunch
    {
        public int Id { get; set; }
        public string Time { get; set; }
        // Set when the app adds or invalidates the punch (AM_APONTSIMPL_SALVABATIDAS).
        public bool Manual { get; set; }
        public bool Invalidated { get; set; }
        public int Occurrence { get; set; }
        public string Remarks { get; set; } = "";
        // A punch the employee added waits for the manager (AprovacaoMarcacoesManuais): 1 pending, 2 approved, 3 refused.
        public int Approval { get; set; }
    }

    public class TimesheetEvent
    {
        public int Id { get; set; }
        public int Code { get; set; }
        public string Name { get; set; }
        public string Hours { get; set; }
        public bool Divergent { get; set; }
        // What the app sent: "excused" (another event in its place), "analysed" or "justified".
        public string Status { get; set; } = "";
        public int OriginalCode { get; set; }
        public string OriginalName { get; set; }
        public int JustificationId { get; set; }
        public string Justification { get; set; } = "";
        public string AttachmentName { get; set; } = "";
        public string Attachment { get; set; } = "";
        // A regularised event waits for the manager (mobileDoApproveEvents): 1 pending, 2 approved, 3 refused.
        public int Approval { get; set; }
    }

    public class TimesheetDay
    {
        public int Id { get; set; }
        public DateTime Date { get; set; }
        public string DayType { get; set; } = "";
        public string Schedule { get; set; } = "";
        public double Worked { get; set; }
        public double Credited { get; set; }
        public double Debited { get; set; }
        public List<TimesheetPunch> Punches { get; set; } = new List<TimesheetPunch>();
        public List<TimesheetEvent> Events { get; set; } = new List<TimesheetEvent>();

        public IEnumerable<TimesheetPunch> ValidPunches => Punches.Where(p => !p.Invalidated && p.Approval != 3).OrderBy(p => p.Time, StringComparer.Ordinal);
        // 1 red: an event still to regularise; 4 green: regularised; 0 plain.
        public int Colour => Events.Any(e => e.Divergent && e.Status == "") ? 1 : Events.Any(e => e.Status != "") ? 4 : 0;
    }

    public class TimesheetMonth
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public double PreviousBalance { get; set; }
        public List<TimesheetDay> Days { get; set; } = new List<TimesheetDay>();

        public double ActualBalance => PreviousBalance + Days.Sum(d => d.Credited) - Days.Sum(d => d.Debited);
    }

    public class TimesheetEmployee
    {
        public int EmployeeId { get; set; }
        public string Name { get; set; }
        // The manager whose team the employee is in (Scopes/Focused, Scopes/PendingApprove).
        public int ManagerId { get; set; }
        public List<TimesheetMonth> Months { get; set; } = new List<TimesheetMonth>();
    }

    public class TimesheetChoice
    {
        public int Id { get; set; }
        public string Name { get; set; }
        // Occurrences: offered to invalidate a punch, to add one. Swaps and justifications: the
        // event they apply to (From) and the event put in its place (To).
        public bool Invalidation { get; set; }
        public bool Inclusion { get; set; }
        public int From { get; set; }
        public int To { get; set; }
        public string Short { get; set; } = "";
    }

    public class TimesheetData
    {
        // EventGroupType 1..12 (Id) with its label and short label.
        public List<TimesheetChoice> GroupLabels { get; set; } = new List<TimesheetChoice>();
        public List<TimesheetChoice> Occurrences { get; set; } = new List<TimesheetChoice>();
        public List<TimesheetChoice> EventSwaps { get; set; } = new List<TimesheetChoice>();
        public List<TimesheetChoice> Justifications { get; set; } = new List<TimesheetChoice>();
        // The employee may: mark analysed, excuse, undo, invalidate a punch, add one, justify by hand.
        public bool[] Access { get; set; } = new bool[6];
        public bool RequireRemarks { get; set; }
        public bool HoursBank { get; set; }
        public List<TimesheetEmployee> Employees { get; set; } = new List<TimesheetEmployee>();

        public TimesheetEmployee Employee(int pId)
        {
            return Employees.FirstOrDefault(e => e.EmployeeId == pId) ?? throw new ServerError("No timesheet for employee " + pId);
        }

        public TimesheetMonth Month(int pEmployee, int pYear, int pMonth)
        {
            return Employee(pEmployee).Months.FirstOrDefault(m => m.Year == pYear && m.Month == pMonth) ?? throw new ServerError(string.Format("No timesheet for {0:00}/{1}", pMonth, pYear));
        }

        public TimesheetDay Day(int pId)
        {
            return Employees.SelectMany(e => e.Months).SelectMany(m => m.Days).FirstOrDefault(d => d.Id == pId) ?? throw new ServerError("Unknown day " + pId);
        }

        public TimesheetEvent Event(int pId)
        {
            return Employees.SelectMany(e => e.Months).SelectMany(m => m.Days).SelectMany(d => d.Events).FirstOrDefault(e => e.Id == pId) ?? throw new ServerError("Unknown event " + pId);
        }

        public static string Hours(double pHours)
        {
            TimeSpan span = TimeSpan.FromHours(Math.Abs(pHours));
            return (pHours < 0 ? "-" : "+") + ((int)span.TotalHours).ToString("00") + ":" + span.Minutes.ToString("00");
        }
    }

    // TimesheetRemote and MessageBoardRemote's portlet; the scope is the employee id.
    public class TimesheetMobile : ServerClass
    {
        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            TimesheetData data = Data.Timesheet;
            RPCBuffer reply = new RPCBuffer();
            switch (pMsg)
            {
                case GlobalRPCMessages.UM_RPC_INITIALIZE:
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_GET_TIMESHEET_MOBILE_GROUPS_NAMES:
                    foreach (TimesheetChoice label in data.GroupLabels)
                    {
                        reply.writeIntField(true, label.Id);
                        reply.writeStringField(false, label.Name);
                        reply.writeStringField(false, label.Short);
                    }
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_GET_TIMESHEET_DATES: // [i scope] -> [i year, i month]...
                    foreach (TimesheetMonth month in data.Employee(pIn.fieldAsInt[0]).Months.OrderBy(m => m.Year * 12 + m.Month))
                    {
                        reply.writeIntField(true, month.Year);
                        reply.writeIntField(false, month.Month);
                    }
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_GET_TIMESHEET_VALUES: // [i scope, i year, i month]
                {
                    TimesheetMonth month = data.Month(pIn.fieldAsInt[0], pIn.fieldAsInt[1], pIn.fieldAsInt[2]);
                    foreach (TimesheetDay day in month.Days)
                    {
                        reply.writeIntField(true, day.Id);
                        reply.writeDateTimeField(false, day.Date);
                        writeGroups(reply, day.Worked, day.Credited, day.Debited, 0, 0);
                    }
                    reply.writeIntField(true, -1);
                    reply.writeDateTimeField(false, new DateTime(month.Year, month.Month, 1));
                    writeGroups(reply, month.Days.Sum(d => d.Worked), month.Days.Sum(d => d.Credited), month.Days.Sum(d => d.Debited), month.PreviousBalance, month.ActualBalance);
                    return (pMsg, reply);
                }
                case ApplicationRPCMessages.AM_GET_APPOINTMENT_DETAILS: // [i day] -> [i 0, d date, dt punch]...
                {
                    TimesheetDay day = data.Day(pIn.fieldAsInt[0]);
                    foreach (TimesheetPunch punch in day.ValidPunches)
                    {
                        reply.writeIntField(true, 0);
                        reply.writeDateField(false, day.Date);
                        reply.writeDateTimeField(false, day.Date + TimeSpan.Parse(punch.Time, CultureInfo.InvariantCulture));
                    }
                    return (pMsg, reply);
                }
                case ApplicationRPCMessages.AM_GET_TIMESHEET_CUSTOM_EVENTS: // [i scope, i year, i month] -> [dt day, s event, s hours, i code]...
                    foreach (TimesheetDay day in data.Month(pIn.fieldAsInt[0], pIn.fieldAsInt[1], pIn.fieldAsInt[2]).Days)
                        foreach (TimesheetEvent ev in day.Events)
                        {
                            reply.writeDateTimeField(true, day.Date);
                            reply.writeStringField(false, ev.Name);
                            reply.writeStringField(false, ev.Hours);
                            reply.writeIntField(false, ev.Code);
                        }
                    return (pMsg, reply);
                case 0x71060026: // the comp-time portlet (MessageCodes.timesheetPortletValue): the newest month's balance
                {
                    TimesheetMonth month = data.Employees.FirstOrDefault(e => e.EmployeeId == Session.User.EmployeeId)?.Months.OrderBy(m => m.Year * 12 + m.Month).LastOrDefault();
                    string balance = TimesheetData.Hours(month?.ActualBalance ?? 0);
                    reply.writeStringField(true, balance.Substring(1));
                    reply.writeStringField(false, balance.Substring(0, 1));
                    reply.writeBoolField(false, month != null);
                    reply.writeIntField(false, month?.Month ?? 0);
                    reply.writeStringField(false, month == null ? "" : new DateTime(month.Year, month.Month, 1).ToString("MMMM", CultureInfo.InvariantCulture));
                    reply.writeIntField(false, month?.Year ?? 0);
                    return (pMsg, reply);
                }
            }
            return Unknown(pMsg);
        }

        // (total, count) for EventGroupType 1..12; a balance goes to its positive or negative group.
        private static void writeGroups(RPCBuffer pOut, double pWorked, double pCredited, double pDebited, double pPrevious, double pActual)
        {
            double[] values = new double[13];
            int[] counts = new int[13];
            (values[1], values[2], values[3]) = (pWorked, pCredited, pDebited);
            for (int type = 1; type <= 3; type++)
                counts[type] = values[type] != 0 ? 1 : 0;
            int previous = pPrevious < 0 ? 10 : 9, actual = pActual < 0 ? 12 : 11;
            (values[previous], counts[previous], values[actual], counts[actual]) = (Math.Abs(pPrevious), 1, Math.Abs(pActual), 1);
            for (int type = 1; type <= 12; type++)
            {
                pOut.writeFloatField(false, values[type]);
                pOut.writeIntField(false, counts[type]);
            }
        }
    }

    // The regularisation pages (RegularizeTimeSheetViewModel and its event/punch pages).
    public class ApontamentoSimplificado : ServerClass
    {
        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            TimesheetData data = Data.Timesheet;
            RPCBuffer reply = new RPCBuffer();
            switch (pMsg)
            {
                case ApplicationRPCMessages.AM_APONTSIMPL_CARREGACONTRATADOS: // [] -> rows by kind
                    foreach (TimesheetEmployee employee in data.Employees.Where(e => Context == "BeldaLorContext" || e.EmployeeId == Session.User.EmployeeId))
                    {
                        reply.writeIntField(true, 1);
                        reply.writeIntField(false, employee.EmployeeId);
                        reply.writeStringField(false, employee.Name);
                        reply.writeIntField(false, 0);
                        bool[] a = data.Access;
                        // analysed, excuse, undo, invalidate, add, daily and monthly calculation (not run here), by hand
                        foreach (bool allowed in new[] { a[0], a[1], a[2], a[3], a[4], false, false, a[5] })
                            reply.writeBoolField(false, allowed);
                    }
                    foreach (TimesheetChoice occurrence in data.Occurrences)
                    {
                        reply.writeIntField(true, 2);
                        reply.writeIntField(false, occurrence.Id);
                        reply.writeStringField(false, occurrence.Name);
                        reply.writeIntField(false, occurrence.Invalidation ? 1 : 0);
                        reply.writeIntField(false, occurrence.Inclusion ? 1 : 0);
                        reply.writeIntField(false, 0);
                    }
                    foreach (TimesheetChoice swap in data.EventSwaps)
                    {
                        reply.writeIntField(true, 3);
                        reply.writeIntField(false, swap.Id);
                        reply.writeIntField(false, swap.To);
                        reply.writeStringField(false, swap.Name);
                        reply.writeIntField(false, swap.From);
                    }
                    foreach (TimesheetChoice justification in data.Justifications)
                    {
                        reply.writeIntField(true, 4);
                        reply.writeIntField(false, justification.Id);
                        reply.writeIntField(false, justification.Id);
                        reply.writeStringField(false, justification.Name);
                        reply.writeIntField(false, justification.From);
                    }
                    reply.writeIntField(true, 5);
                    reply.writeIntField(false, 0);
                    reply.writeIntField(false, 0);
                    reply.writeIntField(false, data.RequireRemarks ? 1 : 0);
                    reply.writeIntField(true, 7);
                    reply.writeBoolField(false, data.HoursBank);
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_APONTSIMPL_CARRREGAMESANO: // [i employee] -> [1, y, m, name, blocked]..., [2, y, m]
                {
                    List<TimesheetMonth> months = data.Employee(pIn.fieldAsInt[0]).Months.OrderBy(m => m.Year * 12 + m.Month).ToList();
                    foreach (TimesheetMonth month in months)
                    {
                        reply.writeIntField(true, 1);
                        reply.writeIntField(false, month.Year);
                        reply.writeIntField(false, month.Month);
                        reply.writeStringField(false, new DateTime(month.Year, month.Month, 1).ToString("MMMM", CultureInfo.InvariantCulture));
                        reply.writeIntField(false, 0);
                    }
                    reply.writeIntField(true, 2);
                    reply.writeIntField(false, months.Last().Year);
                    reply.writeIntField(false, months.Last().Month);
                    return (pMsg, reply);
                }
                case ApplicationRPCMessages.AM_APONTSIMPL_CARREGAMARCACOES: // [i employee, s yyyyMM]: a month without days is empty
                {
                    (int year, int month) = (int.Parse(pIn.fieldAsString[1].Substring(0, 4)), int.Parse(pIn.fieldAsString[1].Substring(4)));
                    writeMonth(reply, data.Employee(pIn.fieldAsInt[0]).Months.FirstOrDefault(m => m.Year == year && m.Month == month) ?? new TimesheetMonth(), data.Justifications);
                    return (pMsg, reply);
                }
                case ApplicationRPCMessages.AM_APONTSIMPL_SALVABATIDAS: // [i employee] [i day, i punch, s hh:mm, i 1 invalidate|2 add, i occurrence, i 1, s remarks, ...]
                {
                    pIn.next();
                    TimesheetDay day = data.Day(pIn.fieldAsInt[0]);
                    if (pIn.fieldAsInt[3] == 1)
                    {
                        TimesheetPunch punch = day.Punches.FirstOrDefault(p => p.Id == pIn.fieldAsInt[1]) ?? throw new ServerError("Unknown punch " + pIn.fieldAsInt[1]);
                        punch.Invalidated = true;
                        punch.Occurrence = pIn.fieldAsInt[4];
                        punch.Remarks = pIn.fieldAsString[6];
                    }
                    else
                    {
                        if (!TimeSpan.TryParseExact(pIn.fieldAsString[2], @"hh\:mm", CultureInfo.InvariantCulture, out TimeSpan time))
                            throw new ServerError("Invalid time " + pIn.fieldAsString[2]);
                        day.Punches.Add(new TimesheetPunch { Id = day.Punches.Select(p => p.Id).DefaultIfEmpty(day.Id * 100).Max() + 1, Time = time.ToString(@"hh\:mm"), Manual = true, Occurrence = pIn.fieldAsInt[4], Remarks = pIn.fieldAsString[6], Approval = 1 });
                    }
                    return (pMsg, reply);
                }
                case ApplicationRPCMessages.AM_APONTSIMPL_ABONAEVENTO: // [i event, i new event, s hours, i justification, s remarks, s file, s file base64, ...]
                {
                    TimesheetEvent ev = data.Event(pIn.fieldAsInt[0]);
                    if (pIn.fieldAsInt[1] == ev.Code) // MarcarAnalisado: the event stays
                    {
                        ev.Status = "analysed";
                        return (pMsg, reply);
                    }
                    TimesheetChoice swap = data.EventSwaps.FirstOrDefault(s => s.From == ev.Code && s.To == pIn.fieldAsInt[1]) ?? throw new ServerError("Event " + ev.Name + " cannot be changed to " + pIn.fieldAsInt[1]);
                    (ev.OriginalCode, ev.OriginalName) = (ev.Code, ev.Name);
                    (ev.Code, ev.Name, ev.Hours, ev.Status, ev.Approval) = (swap.To, swap.Name, pIn.fieldAsString[2], "excused", 1);
                    ev.JustificationId = pIn.fieldAsInt[3];
                    ev.Justification = pIn.fieldAsString[4] ?? "";
                    ev.AttachmentName = pIn.fieldAsString[5] ?? "";
                    ev.Attachment = pIn.fieldAsString[6] ?? "";
                    return (pMsg, reply);
                }
                case ApplicationRPCMessages.AM_SET_OBSERV_STATUS_EVENTO: // [i event, s image base64, s remarks]
                {
                    TimesheetEvent ev = data.Event(pIn.fieldAsInt[0]);
                    (ev.Status, ev.Approval) = ("justified", 1);
                    ev.Attachment = pIn.fieldAsString[1] ?? "";
                    ev.Justification = pIn.fieldAsString[2] ?? "";
                    return (pMsg, reply);
                }
                case ApplicationRPCMessages.AM_APONTSIMPL_JUSTIFICATIVA_ID: // [i event] -> [i id, s name]...
                    foreach (TimesheetChoice justification in data.Justifications.Where(j => j.From == pIn.fieldAsInt[0]))
                    {
                        reply.writeIntField(true, justification.Id);
                        reply.writeStringField(false, justification.Name);
                    }
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_APONTSIMPL_DESFAZAJUSTES: // [i employee, dt day, ...]: the day's events back as they were
                {
                    DateTime date = pIn.fieldAsDateTime[1].Date;
                    TimesheetDay day = data.Employee(pIn.fieldAsInt[0]).Months.SelectMany(m => m.Days).FirstOrDefault(d => d.Date == date) ?? throw new ServerError("No day " + date.ToString("yyyy-MM-dd"));
                    foreach (TimesheetEvent ev in day.Events.Where(e => e.Status != ""))
                    {
                        if (ev.Status == "excused")
                            (ev.Code, ev.Name) = (ev.OriginalCode, ev.OriginalName);
                        (ev.Status, ev.JustificationId, ev.Justification, ev.AttachmentName, ev.Attachment, ev.Approval) = ("", 0, "", "", "", 0);
                    }
                    return (pMsg, reply);
                }
            }
            return Unknown(pMsg);
        }

        private static void writeMonth(RPCBuffer pOut, TimesheetMonth pMonth, List<TimesheetChoice> pJustifications)
        {
            foreach (TimesheetDay day in pMonth.Days)
            {
                pOut.writeIntField(true, 1);
                pOut.writeIntField(false, day.Id);
                pOut.writeDateTimeField(false, day.Date);
                pOut.writeIntField(false, day.Punches.Any(p => p.Manual) ? 1 : 0);
                pOut.writeIntField(false, 0);
                pOut.writeStringField(false, day.DayType);
                pOut.writeIntField(false, 0);
                pOut.writeStringField(false, day.Schedule);
                List<TimesheetPunch> punches = day.ValidPunches.ToList();
                for (int i = 0; i < 12; i++)
                    pOut.writeStringField(false, i < punches.Count ? punches[i].Time : "");
                pOut.writeIntField(false, day.Colour);
                pOut.writeIntField(false, day.Colour == 1 ? 1 : 0);
                pOut.writeIntField(false, 0);
                pOut.writeStringField(false, day.Schedule);
                pOut.writeIntField(false, 0);
                pOut.writeIntField(false, 0);
            }
            foreach (TimesheetDay day in pMonth.Days)
                foreach (TimesheetPunch punch in day.ValidPunches)
                {
                    pOut.writeIntField(true, 2);
                    pOut.writeIntField(false, punch.Id);
                    pOut.writeIntField(false, day.Id);
                    pOut.writeStringField(false, punch.Time);
                    pOut.writeIntField(false, punch.Manual ? 2 : 1);
                    pOut.writeIntField(false, 0);
                    pOut.writeStringField(false, punch.Remarks);
                    pOut.writeStringField(false, "");
                    for (int i = 0; i < 7; i++)
                        pOut.writeIntField(false, i == 2 ? punch.Occurrence : 0);
                }
            foreach (TimesheetDay day in pMonth.Days)
                foreach (TimesheetEvent ev in day.Events)
                {
                    pOut.writeIntField(true, 3);
                    pOut.writeIntField(false, ev.Id);
                    pOut.writeDateTimeField(false, day.Date);
                    pOut.writeIntField(false, ev.Code);
                    pOut.writeStringField(false, ev.Name);
                    pOut.writeStringField(false, ev.Hours);
                    pOut.writeIntField(false, ev.Status == "analysed" ? 1 : 0);
                    pOut.writeIntField(false, ev.JustificationId);
                    pOut.writeStringField(false, pJustifications.FirstOrDefault(j => j.Id == ev.JustificationId)?.Name ?? "");
                    pOut.writeStringField(false, ev.Justification);
                    pOut.writeIntField(false, ev.Status == "" ? 0 : 1);
                    pOut.writeIntField(false, ev.Status == "excused" ? 4 : ev.Status == "analysed" ? 2 : ev.Status == "justified" ? 3 : ev.Divergent ? 1 : 0);
                    pOut.writeIntField(false, ev.Attachment.Length);
                    pOut.writeStringField(false, ev.Attachment);
                }
            pOut.writeIntField(true, 4);
            pOut.writeStringField(false, TimesheetData.Hours(pMonth.PreviousBalance));
            pOut.writeStringField(false, TimesheetData.Hours(pMonth.Days.Sum(d => d.Credited)));
            pOut.writeStringField(false, TimesheetData.Hours(pMonth.Days.Sum(d => d.Debited)));
            pOut.writeStringField(false, TimesheetData.Hours(pMonth.ActualBalance));
            pOut.writeStringField(false, TimesheetData.Hours(pMonth.Days.Sum(d => d.Credited)));
        }
    }
}
