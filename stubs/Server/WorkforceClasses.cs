// Stand-in for the HR server's work-schedule planning (not to be had): WorkforceEscalaTrabalho as the
// work-schedule panel (UserPanelWFMViewModel) calls it. data.json's "workforce" holds the day types and
// the units with their teams and the weekdays each member works; a month's roster is made from those and
// from the days that approved swaps changed. The requests (a day off or a work day asked for, a day off
// swapped with a colleague) are kept with their state: "draft" until the employee saves them, then
// "sent" (a swap waits for the colleague), "approved", "refused", "cancelled" or "discarded".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PelneRix.Buffer;
using PelneRix.RPCMessages;

namespace BeldaLor.Server
{
    public class WorkforceDayType
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public bool Worked { get; set; }
        public bool DayOff { get; set; }
        // May be asked for on a day off (AskWork) or on a work day (AskDayOff).
        public bool AskWork { get; set; }
        public bool AskDayOff { get; set; }
    }

    public class WorkforceMember
    {
        public int EmployeeId { get; set; }
        public string Name { get; set; }
        public List<string> Workdays { get; set; } = new List<string>();
    }

    public class WorkforceTeam
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Shift { get; set; }
        public string Start { get; set; }
        public string End { get; set; }
        public List<WorkforceMember> Members { get; set; } = new List<WorkforceMember>();
    }

    public class WorkforceUnit
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Plan { get; set; }
        // The request asks for a reason (ReasonAsked), which must be given (ReasonRequired).
        public bool ReasonAsked { get; set; }
        public bool ReasonRequired { get; set; }
        public int FormWf { get; set; }
        // 3: the plan is open to the employees' requests.
        public int Stage { get; set; }
        public List<WorkforceTeam> Teams { get; set; } = new List<WorkforceTeam>();
    }

    public class WorkforceDay
    {
        public int EmployeeId { get; set; }
        public DateTime Date { get; set; }
        public int DayTypeId { get; set; }
    }

    public class WorkforceRequest
    {
        public int Id { get; set; }
        public int RequesterId { get; set; }
        public int TeamId { get; set; }
        public string Reason { get; set; } = "";
        public string State { get; set; } = "draft";
        // The days it changes; in a swap, SwapCode 3 is a new day off and 1 a day off given up.
        public List<WorkforceDay> Days { get; set; } = new List<WorkforceDay>();
        public List<int> SwapCodes { get; set; } = new List<int>();

        public bool Live => State == "draft" || State == "sent";
        public bool Swap => SwapCodes.Count > 0;
    }

    public class WorkforceData
    {
        public int WorkTypeId { get; set; }
        public int DayOffTypeId { get; set; }
        public List<WorkforceDayType> DayTypes { get; set; } = new List<WorkforceDayType>();
        public List<WorkforceUnit> Units { get; set; } = new List<WorkforceUnit>();
        // The days that differ from the members' weekdays (approved swaps).
        public List<WorkforceDay> Days { get; set; } = new List<WorkforceDay>();
        public List<WorkforceRequest> Requests { get; set; } = new List<WorkforceRequest>();

        public IEnumerable<(WorkforceUnit, WorkforceTeam)> Teams => Units.SelectMany(u => u.Teams.Select(t => (u, t)));

        public WorkforceDayType DayType(int pEmployeeId, DateTime pDate)
        {
            WorkforceDay changed = Days.LastOrDefault(d => d.EmployeeId == pEmployeeId && d.Date == pDate.Date);
            if (changed != null)
                return DayTypes.First(t => t.Id == changed.DayTypeId);
            bool works = Teams.SelectMany(ut => ut.Item2.Members).First(m => m.EmployeeId == pEmployeeId).Workdays.Contains(pDate.DayOfWeek.ToString());
            return DayTypes.First(t => t.Id == (works ? WorkTypeId : DayOffTypeId));
        }

        public WorkforceRequest LiveRequest(int pEmployeeId, DateTime pDate)
        {
            return Requests.FirstOrDefault(r => r.Live && r.Days.Any(d => d.EmployeeId == pEmployeeId && d.Date == pDate.Date));
        }
    }

    public class WorkforceEscalaTrabalho : ServerClass
    {
        private static readonly DateTime ItemBase = new DateTime(2000, 1, 1);

        private WorkforceData Workforce => Data.Workforce;
        // The month the panel shows and the teams chosen (AM_GET_PERIODICIDADE_WFM).
        private DateTime _month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        private List<int> _teams = new List<int>();

        // A roster day's item id (CdiQuadroPessoaWFMItem): its date and its employee.
        private static int itemId(int pEmployeeId, DateTime pDate) => (pDate - ItemBase).Days * 1000 + pEmployeeId;

        private static int period(DateTime pMonth) => pMonth.Year * 12 + pMonth.Month - 1;

        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            RPCBuffer reply = new RPCBuffer();
            int employee = Session.User.EmployeeId;
            switch (pMsg)
            {
                case ApplicationRPCMessages.AM_GET_TIPO_DIA_WFM: // [] -> R*[i id, s name, s code, b worked, b dayOff, b askWork, b askDayOff]
                    foreach (WorkforceDayType type in Workforce.DayTypes)
                    {
                        reply.writeIntField(true, type.Id);
                        reply.writeStringField(false, type.Name);
                        reply.writeStringField(false, type.Code);
                        reply.writeBoolField(false, type.Worked);
                        reply.writeBoolField(false, type.DayOff);
                        reply.writeBoolField(false, type.AskWork);
                        reply.writeBoolField(false, type.AskDayOff);
                    }
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_GET_UNIDADE_USUARIO_WFM: // [] -> R0[i employee], R*[i team]
                    List<int> teams = Workforce.Teams.Where(ut => ut.Item2.Members.Any(m => m.EmployeeId == employee)).Select(ut => ut.Item2.Id).ToList();
                    if (teams.Count == 0)
                        throw new ServerError("You are on no work-schedule team.");
                    reply.writeIntField(true, employee);
                    foreach (int team in teams)
                        reply.writeIntField(true, team);
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_GET_PERIODICIDADE_WFM: // R0[i month, i year] (0: this month), R*[s team] -> R0[i month, s name, i year, dt from, dt to, i period, i first, i last]
                    DateTime today = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                    _month = pIn.fieldAsInt[0] == 0 ? today : new DateTime(pIn.fieldAsInt[1], pIn.fieldAsInt[0], 1);
                    _teams.Clear();
                    for (pIn.next(); !pIn.eof; pIn.next())
                        _teams.Add(int.Parse(pIn.fieldAsString[0]));
                    reply.writeIntField(true, _month.Month);
                    reply.writeStringField(false, _month.ToString("MMMM", CultureInfo.InvariantCulture));
                    reply.writeIntField(false, _month.Year);
                    reply.writeDateTimeField(false, _month);
                    reply.writeDateTimeField(false, _month.AddMonths(1).AddDays(-1));
                    reply.writeIntField(false, period(_month));
                    reply.writeIntField(false, period(today.AddMonths(-1)));
                    reply.writeIntField(false, period(today.AddMonths(1)));
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_GET_SCOPE_WFM: // [i 0] -> the month's roster of the teams chosen
                    writeScope(reply);
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_SET_FOLGA_SOLICITADA_WFM: // [i team, i employee, dt from, dt to, i day type, s reason, i form]
                    WorkforceRequest request = newRequest(pIn.fieldAsInt[0], pIn.fieldAsString[5]);
                    for (DateTime day = pIn.fieldAsDateTime[2].Date; day <= pIn.fieldAsDateTime[3].Date; day = day.AddDays(1))
                        request.Days.Add(free(new WorkforceDay { EmployeeId = pIn.fieldAsInt[1], Date = day, DayTypeId = pIn.fieldAsInt[4] }));
                    Workforce.Requests.Add(request);
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_SET_TROCAR_FOLGA_WFM: // R0[i team, s reason, i form], R*[i employee, dt day, i 3 new day off / 1 day off given up, b requester]
                    WorkforceRequest swap = newRequest(pIn.fieldAsInt[0], pIn.fieldAsString[1]);
                    for (pIn.next(); !pIn.eof; pIn.next())
                    {
                        swap.Days.Add(free(new WorkforceDay { EmployeeId = pIn.fieldAsInt[0], Date = pIn.fieldAsDateTime[1].Date, DayTypeId = pIn.fieldAsInt[2] == 3 ? Workforce.DayOffTypeId : Workforce.WorkTypeId }));
                        swap.SwapCodes.Add(pIn.fieldAsInt[2]);
                    }
                    Workforce.Requests.Add(swap);
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_SET_CANCELAR_SOLICITACAO_WFM: // [i roster day item, i employee]
                    WorkforceRequest cancelled = Workforce.LiveRequest(pIn.fieldAsInt[1], ItemBase.AddDays(pIn.fieldAsInt[0] / 1000));
                    if (cancelled == null)
                        throw new ServerError("There is no request for this day.");
                    cancelled.State = "cancelled";
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_GET_ITENS_PENDENTES_WFM: // [i employee] -> R0[i requests not saved]
                    reply.writeIntField(true, drafts(pIn.fieldAsInt[0]).Count());
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_SET_DISCART_PENDENTES_WFM: // [i employee]
                    foreach (WorkforceRequest draft in drafts(pIn.fieldAsInt[0]))
                        draft.State = "discarded";
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_SALVA_SOLICT_FOLGAS_WFM: // [i employee]
                    if (!drafts(pIn.fieldAsInt[0]).Any())
                        throw new ServerError("There are no requests to save.");
                    foreach (WorkforceRequest draft in drafts(pIn.fieldAsInt[0]))
                        draft.State = "sent";
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_APROVA_REPROVA_TROCA_FOLGA_WFM: // [i request, b approve]
                    WorkforceRequest asked = Workforce.Requests.FirstOrDefault(r => r.Id == pIn.fieldAsInt[0] && r.Swap && r.State == "sent" && r.RequesterId != employee && r.Days.Any(d => d.EmployeeId == employee));
                    if (asked == null)
                        throw new ServerError("This swap is not waiting for you.");
                    asked.State = pIn.fieldAsBool[1] ? "approved" : "refused";
                    if (pIn.fieldAsBool[1])
                        Workforce.Days.AddRange(asked.Days);
                    return (pMsg, reply);
            }
            return Unknown(pMsg);
        }

        private WorkforceRequest newRequest(int pTeam, string pReason)
        {
            WorkforceUnit unit = Workforce.Teams.First(ut => ut.Item2.Id == pTeam).Item1;
            if (unit.ReasonRequired && string.IsNullOrWhiteSpace(pReason))
                throw new ServerError("Give the reason for the request.");
            return new WorkforceRequest { Id = Workforce.Requests.Count == 0 ? 1 : Workforce.Requests.Max(r => r.Id) + 1, RequesterId = Session.User.EmployeeId, TeamId = pTeam, Reason = pReason ?? "" };
        }

        // A day that another live request already changes cannot be asked for again.
        private WorkforceDay free(WorkforceDay pDay)
        {
            if (Workforce.LiveRequest(pDay.EmployeeId, pDay.Date) != null)
                throw new ServerError(string.Format("There is already a request for {0:dd/MM/yyyy}.", pDay.Date));
            return pDay;
        }

        private IEnumerable<WorkforceRequest> drafts(int pEmployee) => Workforce.Requests.Where(r => r.State == "draft" && r.RequesterId == pEmployee).ToList();

        // Parents before children: R[0 unit], R[1 team], R[3 employee], R[4 day] per day of the month;
        // then R[21 ...] per day of the swaps still open.
        private void writeScope(RPCBuffer pOut)
        {
            DateTime last = _month.AddMonths(1).AddDays(-1);
            foreach (var unit in Workforce.Teams.Where(ut => _teams.Contains(ut.Item2.Id)).GroupBy(ut => ut.Item1))
            {
                pOut.writeIntField(true, 0);
                pOut.writeIntField(false, unit.Key.Id);
                pOut.writeStringField(false, unit.Key.Name);
                pOut.writeStringField(false, unit.Key.Plan);
                pOut.writeIntField(false, unit.Key.ReasonAsked ? 1 : 0);
                pOut.writeIntField(false, unit.Key.ReasonRequired ? 1 : 0);
                pOut.writeIntField(false, unit.Key.FormWf);
                pOut.writeIntField(false, unit.Key.Stage);
                foreach (WorkforceTeam team in unit.Select(ut => ut.Item2))
                {
                    pOut.writeIntField(true, 1);
                    pOut.writeIntField(false, team.Id);
                    pOut.writeStringField(false, team.Name);
                    pOut.writeStringField(false, team.Shift);
                    pOut.writeStringField(false, team.Start);
                    pOut.writeStringField(false, team.End);
                    foreach (WorkforceMember member in team.Members)
                    {
                        pOut.writeIntField(true, 3);
                        pOut.writeIntField(false, member.EmployeeId);
                        zeros(pOut, 8);
                        pOut.writeStringField(false, member.Name);
                        for (DateTime day = _month; day <= last; day = day.AddDays(1))
                            writeDay(pOut, member.EmployeeId, day);
                    }
                }
            }
            foreach (WorkforceRequest swap in Workforce.Requests.Where(r => r.Live && r.Swap && _teams.Contains(r.TeamId)))
            {
                for (int i = 0; i < swap.Days.Count; i++)
                {
                    WorkforceDay day = swap.Days[i];
                    if (day.Date < _month || day.Date > last)
                        continue;
                    pOut.writeIntField(true, 21);
                    pOut.writeIntField(false, day.EmployeeId);
                    pOut.writeDateTimeField(false, day.Date);
                    pOut.writeIntField(false, swap.SwapCodes[i]);
                    pOut.writeStringField(false, swap.SwapCodes[i] == 3 ? "New day off" : "Day off given up");
                    pOut.writeStringField(false, Workforce.DayTypes.First(t => t.Id == day.DayTypeId).Code);
                    // 0 not saved yet; 9 waiting for this employee's approval; 1 sent by this employee.
                    pOut.writeIntField(false, swap.State == "draft" ? 0 : day.EmployeeId == swap.RequesterId ? 1 : 9);
                    pOut.writeIntField(false, swap.Id);
                    pOut.writeStringField(false, swap.Reason);
                }
            }
        }

        // R[i 4, dt day, b worked, s code, -, -, -, -, i item, i asked (1 work, 2 day off; 0 none), -, s code asked,
        //   - x10, i situation (1 active), s situation, - x5, i kind (1 work day, 2 day off, 3 asked for), -, -, -, i alerts (0)]
        private void writeDay(RPCBuffer pOut, int pEmployee, DateTime pDay)
        {
            WorkforceDayType type = Workforce.DayType(pEmployee, pDay);
            WorkforceDay asked = Workforce.LiveRequest(pEmployee, pDay)?.Days.First(d => d.EmployeeId == pEmployee && d.Date == pDay);
            WorkforceDayType askedType = asked == null ? null : Workforce.DayTypes.First(t => t.Id == asked.DayTypeId);
            pOut.writeIntField(true, 4);
            pOut.writeDateTimeField(false, pDay);
            pOut.writeBoolField(false, type.Worked);
            pOut.writeStringField(false, type.Code);
            zeros(pOut, 4);
            pOut.writeIntField(false, itemId(pEmployee, pDay));
            pOut.writeIntField(false, askedType == null ? 0 : askedType.Worked ? 1 : 2);
            zeros(pOut, 1);
            pOut.writeStringField(false, askedType?.Code ?? "");
            zeros(pOut, 10);
            pOut.writeIntField(false, 1);
            pOut.writeStringField(false, "Active");
            zeros(pOut, 5);
            pOut.writeIntField(false, askedType != null ? 3 : type.Worked ? 1 : 2);
            zeros(pOut, 4);
        }

        private static void zeros(RPCBuffer pOut, int pCount)
        {
            for (int i = 0; i < pCount; i++)
                pOut.writeIntField(false, 0);
        }
    }
}
