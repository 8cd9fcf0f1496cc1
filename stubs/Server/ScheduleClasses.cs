// Stand-in for the HR server's appointment book (not to be had): ConAgendsServerClass as PelneRix's
// EmployeeScheduleRemote calls it. The services, their professionals with the weekdays and hours they
// attend, and the booked slots come from data.json ("schedule"); a slot is made when its day's hours
// are asked for, and a booking or a cancellation changes it.
using System;
using System.Collections.Generic;
using System.Linq;
using PelneRix.Buffer;
using PelneRix.RPCMessages;

namespace BeldaLor.Server
{
    public class ServerProfessional
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<string> Weekdays { get; set; } = new List<string>();
        public List<string> Hours { get; set; } = new List<string>();
    }

    public class ServerService
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<ServerProfessional> Professionals { get; set; } = new List<ServerProfessional>();
    }

    public class ServerSlot
    {
        public int Id { get; set; }
        public int ProfessionalId { get; set; }
        public DateTime When { get; set; }
        // Who booked it; 0: free.
        public int EmployeeId { get; set; }
    }

    public class ServerSchedule
    {
        public bool ShowButton { get; set; }
        public List<ServerService> Services { get; set; } = new List<ServerService>();
        public List<ServerSlot> Slots { get; set; } = new List<ServerSlot>();

        public (ServerService, ServerProfessional) Professional(int pId)
        {
            return Services.SelectMany(s => s.Professionals.Select(p => (s, p))).FirstOrDefault(sp => sp.p.Id == pId);
        }

        // The professional's slots of a day from now on, made on first asking.
        public List<ServerSlot> SlotsOf(ServerProfessional pProfessional, DateTime pDay)
        {
            if (!pProfessional.Weekdays.Contains(pDay.DayOfWeek.ToString()))
                return new List<ServerSlot>();
            foreach (string hour in pProfessional.Hours)
            {
                DateTime when = pDay.Date + TimeSpan.Parse(hour);
                if (!Slots.Exists(s => s.ProfessionalId == pProfessional.Id && s.When == when))
                    Slots.Add(new ServerSlot { Id = Slots.Count == 0 ? 1 : Slots.Max(s => s.Id) + 1, ProfessionalId = pProfessional.Id, When = when });
            }
            return Slots.Where(s => s.ProfessionalId == pProfessional.Id && s.When.Date == pDay.Date && s.When > DateTime.Now).OrderBy(s => s.When).ToList();
        }
    }

    public class ConAgendsServerClass : ServerClass
    {
        private ServerSchedule Schedule => Data.Schedule;

        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            RPCBuffer reply = new RPCBuffer();
            switch (pMsg)
            {
                case 0x70000000: // open; TransMode: nothing to read
                case 0x70001001:
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_GET_MY_APPOINTMENTS_LIST: // [(i employee)] -> R*[i slot, s service, s professional, dt day, dt hour]
                    foreach (ServerSlot slot in Schedule.Slots.Where(s => s.EmployeeId == Session.User.EmployeeId).OrderBy(s => s.When))
                    {
                        (ServerService service, ServerProfessional professional) = Schedule.Professional(slot.ProfessionalId);
                        reply.writeIntField(true, slot.Id);
                        reply.writeStringField(false, service.Name);
                        reply.writeStringField(false, professional.Name);
                        reply.writeDateTimeField(false, slot.When.Date);
                        reply.writeDateTimeField(false, slot.When);
                    }
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_SHOW_SCHEDULE_APP: // [] -> [b show the new appointment button]
                    reply.writeBoolField(true, Schedule.ShowButton);
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_GET_SCHEDULE_LIST_AVAILABLE: // [] -> R*[i service, s name]
                    foreach (ServerService service in Schedule.Services)
                    {
                        reply.writeIntField(true, service.Id);
                        reply.writeStringField(false, service.Name);
                    }
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_GET_PROFISSIONAIS_SCHEDULE_LIST: // [i service] -> R*[i professional, s name]
                    foreach (ServerProfessional professional in Schedule.Services.Where(s => s.Id == pIn.fieldAsInt[0]).SelectMany(s => s.Professionals))
                    {
                        reply.writeIntField(true, professional.Id);
                        reply.writeStringField(false, professional.Name);
                    }
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_GET_DAYS_AVAILABLE_SCHEDULE_LIST: // [i professional], [i month], [i year] -> R*[i day, i month, i year, i last day]
                    ServerProfessional attending = professional(pIn.fieldAsInt[0]);
                    pIn.next();
                    int month = pIn.fieldAsInt[0];
                    pIn.next();
                    DateTime first = new DateTime(pIn.fieldAsInt[0], month, 1);
                    for (DateTime day = first; day.Month == first.Month; day = day.AddDays(1))
                        if (Schedule.SlotsOf(attending, day).Exists(s => s.EmployeeId == 0))
                        {
                            reply.writeIntField(true, day.Day);
                            reply.writeIntField(false, day.Month);
                            reply.writeIntField(false, day.Year);
                            reply.writeIntField(false, DateTime.DaysInMonth(day.Year, day.Month));
                        }
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_GET_HOURS_AVAILABLE_SCHEDULE_LIST: // [i professional], [dt day] -> R*[i slot, s hour]
                    ServerProfessional chosen = professional(pIn.fieldAsInt[0]);
                    pIn.next();
                    foreach (ServerSlot slot in Schedule.SlotsOf(chosen, pIn.fieldAsDateTime[0]).Where(s => s.EmployeeId == 0))
                    {
                        reply.writeIntField(true, slot.Id);
                        reply.writeStringField(false, slot.When.ToString("HH:mm"));
                    }
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_SET_CONAGENDAMENTO: // [i slot]
                    ServerSlot free = slot(pIn.fieldAsInt[0]);
                    if (free.EmployeeId != 0)
                        throw new ServerError("This time is no longer free.");
                    free.EmployeeId = Session.User.EmployeeId;
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_SET_CANCEL_SCHEDULE_CONAGENDAMENTO: // [i slot]
                    ServerSlot booked = slot(pIn.fieldAsInt[0]);
                    if (booked.EmployeeId != Session.User.EmployeeId)
                        throw new ServerError("This appointment is not yours.");
                    booked.EmployeeId = 0;
                    return (pMsg, reply);
            }
            return Unknown(pMsg);
        }

        private ServerProfessional professional(int pId)
        {
            return Schedule.Professional(pId).Item2 ?? throw new ServerError("No professional " + pId);
        }

        private ServerSlot slot(int pId)
        {
            return Schedule.Slots.Find(s => s.Id == pId) ?? throw new ServerError("No appointment " + pId);
        }
    }
}
