// Stand-in for the HR server's approvals (not to be had), over data.json's "timesheet": the manager's
// team members with events waiting (EmployeePendingApprovaMobileGrid), their events and the decision
// on them (mobileGetEventWaitingApprove, mobileDoApproveEvents: an approved event no longer counts as
// debit, a refused one goes back to the event it was), and the punches the employees added by hand
// (ApontamentosAnoGrid, ApontamentosMesGridMobile, ApontamentosPorEventosUtils, the grids
// AprovacaoMarcacoesGrid{Contratados,Datas,Marcacoes}Mobile and AprovacaoMarcacoesManuais: a refused
// punch no longer counts).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using PelneRix.Buffer;
using PelneRix.RPCMessages;

namespace BeldaLor.Server
{
    public static class Approvals
    {
        public const int PENDING = 1, APPROVED = 2, REFUSED = 3;

        public static IEnumerable<(TimesheetEmployee employee, TimesheetDay day, TimesheetEvent ev)> Events(TimesheetData pData, int pEmployee)
        {
            return from m in pData.Employee(pEmployee).Months from d in m.Days from e in d.Events select (pData.Employee(pEmployee), d, e);
        }

        // [i employee, s context] -> [i event, i year, i month, dt day, i event code, s event, f hours, B attachment]...
        public static RPCBuffer Waiting(TimesheetData pData, RPCBuffer pIn)
        {
            RPCBuffer reply = new RPCBuffer();
            foreach ((_, TimesheetDay day, TimesheetEvent ev) in Events(pData, pIn.fieldAsInt[0]).Where(x => x.ev.Approval == PENDING))
            {
                reply.writeIntField(true, ev.Id);
                reply.writeIntField(false, day.Date.Year);
                reply.writeIntField(false, day.Date.Month);
                reply.writeDateTimeField(false, day.Date);
                reply.writeIntField(false, ev.Code);
                reply.writeStringField(false, ev.Name);
                reply.writeFloatField(false, TimeSpan.Parse(ev.Hours, CultureInfo.InvariantCulture).TotalHours);
                reply.writeByteArrayField(false, Attachment(ev));
            }
            return reply;
        }

        // An event's attachment as ApproveTimesheetAttachment reads it: [Int32 name length, name UTF-8, file]; none: empty.
        public static byte[] Attachment(TimesheetEvent pEvent)
        {
            if (pEvent.Attachment.Length == 0)
                return new byte[0];
            byte[] name = Encoding.UTF8.GetBytes(pEvent.AttachmentName);
            return BitConverter.GetBytes(name.Length).Concat(name).Concat(Convert.FromBase64String(pEvent.Attachment)).ToArray();
        }

        // [s context, i employee, i month, i year] [i 30146 approve|30147 refuse, i 2 this event|1 the month's, s]
        // [i year, i month, i employee, i code, i, s, dt day, f hours, i event]
        public static void Decide(TimesheetData pData, RPCBuffer pIn)
        {
            (int employee, int month, int year) = (pIn.fieldAsInt[1], pIn.fieldAsInt[2], pIn.fieldAsInt[3]);
            pIn.next();
            (bool approve, bool single) = (pIn.fieldAsInt[0] == 30146, pIn.fieldAsInt[1] == 2);
            pIn.next();
            int id = pIn.fieldAsInt[8];
            foreach ((_, TimesheetDay day, TimesheetEvent ev) in Events(pData, employee).Where(x => x.ev.Approval == PENDING && (single ? x.ev.Id == id : x.day.Date.Year == year && x.day.Date.Month == month)).ToList())
            {
                ev.Approval = approve ? APPROVED : REFUSED;
                if (approve && ev.Divergent)
                    day.Debited = Math.Max(0, day.Debited - TimeSpan.Parse(ev.Hours, CultureInfo.InvariantCulture).TotalHours);
                else if (!approve)
                {
                    if (ev.Status == "excused")
                        (ev.Code, ev.Name) = (ev.OriginalCode, ev.OriginalName);
                    ev.Status = "";
                }
            }
        }

        // The punches the team added by hand in a month, with the decision pStatus.
        public static IEnumerable<(TimesheetEmployee employee, TimesheetDay day, TimesheetPunch punch)> Punches(IEnumerable<TimesheetEmployee> pTeam, int pYear, int pMonth, int pStatus)
        {
            return from e in pTeam from m in e.Months where m.Year == pYear && m.Month == pMonth
                   from d in m.Days from p in d.Punches where p.Manual && p.Approval == pStatus select (e, d, p);
        }
    }

    // Scopes/PendingApprove: the team members with events waiting.
    public class PendingApproveGrid : ServerGrid
    {
        protected override (string name, int type)[] Columns => new[] { ("CON_CdiContratado", INT), ("CON_DssNome", TEXT), ("CAR_D1sCargo", TEXT), ("CON_DsbFoto", BLOB) };

        protected override IEnumerable<object[]> Rows()
        {
            return Team.Where(e => Approvals.Events(Data.Timesheet, e.EmployeeId).Any(x => x.ev.Approval == Approvals.PENDING))
                .Select(e => new object[] { e.EmployeeId, e.Name, JobTitle(e.EmployeeId), null });
        }
    }

    // The years and months of the team's time sheets.
    public class PunchYearsGrid : ServerGrid
    {
        protected override (string name, int type)[] Columns => new[] { ("DTI_Ano", INT) };

        protected override IEnumerable<object[]> Rows()
        {
            return Team.SelectMany(e => e.Months).Select(m => m.Year).Distinct().OrderBy(y => y).Select(y => new object[] { y });
        }
    }

    // [i year]
    public class PunchMonthsGrid : ServerGrid
    {
        protected override (string name, int type)[] Columns => new[] { ("CDI_Mes", INT), ("D1S_Mes", TEXT) };

        protected override IEnumerable<object[]> Rows()
        {
            return Team.SelectMany(e => e.Months).Where(m => Params.Length > 0 && m.Year == Params[0]).Select(m => m.Month).Distinct().OrderBy(m => m)
                .Select(m => new object[] { m, new DateTime(2000, m, 1).ToString("MMMM", CultureInfo.InvariantCulture) });
        }
    }

    // ApproveTimesheetManual's years: 0x7103F06F [] -> [i year, s year]...
    public class PunchYears : ServerClass
    {
        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            if (pMsg != 0x7103F06F)
                return Unknown(pMsg);
            RPCBuffer reply = new RPCBuffer();
            foreach (int year in Data.Timesheet.Employees.Where(e => e.ManagerId == Session.User.EmployeeId).SelectMany(e => e.Months).Select(m => m.Year).Distinct().OrderBy(y => y))
            {
                reply.writeIntField(true, year);
                reply.writeStringField(false, year.ToString());
            }
            return (pMsg, reply);
        }
    }

    // [i year, i month, i status]: the team members with punches added by hand.
    public class PunchEmployeesGrid : ServerGrid
    {
        protected override (string name, int type)[] Columns => new[] { ("CON_CdiContratado", INT), ("CON_DssNome", TEXT) };

        protected override IEnumerable<object[]> Rows()
        {
            return Approvals.Punches(Team, Params[0], Params[1], Params[2]).Select(x => x.employee).Distinct().Select(e => new object[] { e.EmployeeId, e.Name });
        }
    }

    // [i year, i month, i status, i employee]: the days with punches added by hand.
    public class PunchDaysGrid : ServerGrid
    {
        protected override (string name, int type)[] Columns => new[] { ("Id BTC", INT), ("CON_CdiContratado", INT), ("CON_DssNome", TEXT), ("DH Dia", DATETIME) };

        protected override IEnumerable<object[]> Rows()
        {
            return Approvals.Punches(Team.Where(e => e.EmployeeId == Params[3]), Params[0], Params[1], Params[2]).Select(x => (x.employee, x.day)).Distinct()
                .Select(x => new object[] { x.day.Id, x.employee.EmployeeId, x.employee.Name, x.day.Date });
        }
    }

    // [i year, i month, i status, i day]: the day's punches added by hand.
    public class PunchesGrid : ServerGrid
    {
        protected override (string name, int type)[] Columns => new[] { ("BTI_CdiConBatidaRealClassifIt", INT), ("CON_CdiContratado", INT), ("CON_DssNome", TEXT),
            ("BTI_DtdData", DATETIME), ("BTI_HrdBatidaHoraMinuto", TEXT), ("STATUS", TEXT), ("OCO_CdiOcorrencia", INT), ("OCO_D1sOcorrencia", TEXT),
            ("BTI_CdiStatus", INT), ("BTC_CdiDia", INT), ("BTI_OplManual", INT), ("BTI_DssObservacao", TEXT) };

        protected override IEnumerable<object[]> Rows()
        {
            string[] status = { "", "Pending", "Approved", "Refused" };
            return Approvals.Punches(Team, Params[0], Params[1], Params[2]).Where(x => x.day.Id == Params[3])
                .Select(x => new object[] { x.punch.Id, x.employee.EmployeeId, x.employee.Name, x.day.Date, x.punch.Time, status[x.punch.Approval], x.punch.Occurrence,
                    Data.Timesheet.Occurrences.FirstOrDefault(o => o.Id == x.punch.Occurrence)?.Name ?? "", x.punch.Approval, x.day.Id, 1, x.punch.Remarks });
        }
    }

    public class AprovacaoMarcacoesManuais : ServerClass
    {
        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            RPCBuffer reply = new RPCBuffer();
            List<TimesheetEmployee> team = Data.Timesheet.Employees.Where(e => e.ManagerId == Session.User.EmployeeId).ToList();
            switch (pMsg)
            {
                case ApplicationRPCMessages.AM_GET_BATIDAS_ORIGINAIS: // [i employee, dt day] -> [dt punch]...: the punches the clock took
                {
                    DateTime date = pIn.fieldAsDateTime[1].Date;
                    TimesheetDay day = Data.Timesheet.Employee(pIn.fieldAsInt[0]).Months.SelectMany(m => m.Days).FirstOrDefault(d => d.Date == date);
                    foreach (TimesheetPunch punch in day?.Punches.Where(p => !p.Manual).OrderBy(p => p.Time, StringComparer.Ordinal) ?? Enumerable.Empty<TimesheetPunch>())
                        reply.writeDateTimeField(true, date + TimeSpan.Parse(punch.Time, CultureInfo.InvariantCulture));
                    return (pMsg, reply);
                }
                case ApplicationRPCMessages.AM_CHANGE_STATUS_MARCACAO: // [i 68187 approve|68188 refuse, i 1 employees|2 days|3 punches, s, i month, i year, i status] [i id]...
                {
                    (bool approve, int level, int month, int year, int status) = (pIn.fieldAsInt[0] == 68187, pIn.fieldAsInt[1], pIn.fieldAsInt[3], pIn.fieldAsInt[4], pIn.fieldAsInt[5]);
                    HashSet<int> ids = new HashSet<int>();
                    for (pIn.next(); !pIn.eof; pIn.next())
                        ids.Add(pIn.fieldAsInt[0]);
                    if (ids.Count == 0)
                        throw new ServerError("Select the punches to decide on.");
                    foreach ((TimesheetEmployee employee, TimesheetDay day, TimesheetPunch punch) in Approvals.Punches(team, year, month, status).ToList())
                        if (ids.Contains(level == 1 ? employee.EmployeeId : level == 2 ? day.Id : punch.Id))
                            punch.Approval = approve ? Approvals.APPROVED : Approvals.REFUSED;
                    return (pMsg, reply);
                }
            }
            return Unknown(pMsg);
        }
    }
}
