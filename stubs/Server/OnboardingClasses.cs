// Stand-in for the HR server's onboarding classes (not to be had): OnboardingServerClass (the groups,
// their items, an item's details and files, the employee's team, and the status the employee reached
// on each item, as OnBoardingRemote reads them) and the training grid AutoInscricaoEventosOnBoardingGrid,
// on whose handle TrainingRemote lists the trainings and signs up or cancels, and MarkPresenceRemote
// checks the employee in to a class (AM_MARCA_PRESENCA). Kept in data.json under "onboarding".
using System;
using System.Collections.Generic;
using System.Linq;
using PelneRix.Buffer;
using PelneRix.RPCMessages;

namespace BeldaLor.Server
{
    public class ServerOnboardingGroup
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
    }

    // Type is OnBoardingInfoDetailsType (0 text, 1 video, 2 file); a file is a PDF of its Lines, named Text.
    public class ServerOnboardingDetail
    {
        public int Id { get; set; }
        public int Type { get; set; }
        public string Text { get; set; }
        public List<string> Lines { get; set; } = new List<string>();
    }

    // Type is OnBoardingInfoType (0 an item to read, 1 the employee's team).
    public class ServerOnboardingItem
    {
        public int Id { get; set; }
        public int Group { get; set; }
        public string Name { get; set; }
        public int Type { get; set; }
        public List<ServerOnboardingDetail> Details { get; set; } = new List<ServerOnboardingDetail>();
    }

    // A member of employee Of's team; Type is OnboardingTeamRecordType (0 superior, 1 team mate, 2 own team).
    public class ServerTeamMember
    {
        public int Of { get; set; }
        public int Type { get; set; }
        public string Name { get; set; }
        public string Position { get; set; }
        public int EmployeeId { get; set; }
    }

    // The status (OnBoardingStatusType: 1 pending, 2 read, 3 finished) an employee reached on an item.
    public class ServerOnboardingStatus
    {
        public int EmployeeId { get; set; }
        public int Item { get; set; }
        public int Status { get; set; }
    }

    // A training and its scheduled class.
    public class ServerTraining
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool Ideal { get; set; }
        public bool Desired { get; set; }
        public string Description { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string Place { get; set; }
        public int Hours { get; set; }
        public int ClassId { get; set; }
    }

    public class ServerTrainingSignup
    {
        public int EmployeeId { get; set; }
        public int Training { get; set; }
        public string Justification { get; set; }
        public bool Present { get; set; }
    }

    public class ServerOnboarding
    {
        public const int FINISHED = 3;

        public List<ServerOnboardingGroup> Groups { get; set; } = new List<ServerOnboardingGroup>();
        public List<ServerOnboardingItem> Items { get; set; } = new List<ServerOnboardingItem>();
        public List<ServerTeamMember> Team { get; set; } = new List<ServerTeamMember>();
        public List<ServerOnboardingStatus> Statuses { get; set; } = new List<ServerOnboardingStatus>();
        public List<ServerTraining> Trainings { get; set; } = new List<ServerTraining>();
        public List<ServerTrainingSignup> Signups { get; set; } = new List<ServerTrainingSignup>();

        public int Status(int pEmployeeId, int pItem) => Statuses.Find(s => s.EmployeeId == pEmployeeId && s.Item == pItem)?.Status ?? 1;

        // The items to read that the employee has not finished (the home board's onboarding count).
        public int Unread(int pEmployeeId) => Items.Count(i => i.Type == 0 && Status(pEmployeeId, i.Id) != FINISHED);
    }

    public class OnboardingServerClass : ServerClass
    {
        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            ServerOnboarding data = Data.Onboarding;
            int employee = Session.User.EmployeeId;
            RPCBuffer reply = new RPCBuffer();
            switch (pMsg)
            {
                case GlobalRPCMessages.UM_RPC_INITIALIZE:
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_GET_ONBOARDING_GRUPOSDADOS: // [i employee] -> R*[i id, s name, s icon]
                    foreach (ServerOnboardingGroup group in data.Groups)
                    {
                        reply.writeIntField(true, group.Id);
                        reply.writeStringField(false, group.Name);
                        reply.writeStringField(false, group.Icon ?? "");
                    }
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_GET_ONBOARDING_DADOS: // [i group] -> R*[i id, s name, i type, i status]
                    foreach (ServerOnboardingItem item in data.Items.Where(i => i.Group == pIn.fieldAsInt[0]))
                    {
                        reply.writeIntField(true, item.Id);
                        reply.writeStringField(false, item.Name);
                        reply.writeIntField(false, item.Type);
                        reply.writeIntField(false, data.Status(employee, item.Id));
                    }
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_GET_ONBOARDING_DADOSDETALHES: // [i item] -> R*[i type, s text, i id]
                    foreach (ServerOnboardingDetail detail in item(data, pIn.fieldAsInt[0]).Details)
                    {
                        reply.writeIntField(true, detail.Type);
                        reply.writeStringField(false, detail.Text);
                        reply.writeIntField(false, detail.Id);
                    }
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_GET_ONBOARDING_DADOSEQUIPE: // -> R*[i type, s name, s position, i employee, s photo]
                    foreach (ServerTeamMember member in data.Team.Where(m => m.Of == employee))
                    {
                        reply.writeIntField(true, member.Type);
                        reply.writeStringField(false, member.Name);
                        reply.writeStringField(false, member.Position);
                        reply.writeIntField(false, member.EmployeeId);
                        reply.writeStringField(false, "");
                    }
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_GET_DOWNLOAD_DADOSARQUIVO: // [i detail] -> R0[B data, s name, -, s mime]
                    ServerOnboardingDetail file = data.Items.SelectMany(i => i.Details).FirstOrDefault(d => d.Id == pIn.fieldAsInt[0] && d.Type == 2)
                        ?? throw new ServerError("Unknown file " + pIn.fieldAsInt[0]);
                    reply.writeByteArrayField(true, ReportFiles.Pdf(file.Lines));
                    reply.writeStringField(false, file.Text);
                    reply.writeStringField(false, "");
                    reply.writeStringField(false, "application/pdf");
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_ONBOARDING_SET_DADO_LIDO: // [i item, i status]
                    int id = item(data, pIn.fieldAsInt[0]).Id;
                    data.Statuses.RemoveAll(s => s.EmployeeId == employee && s.Item == id);
                    data.Statuses.Add(new ServerOnboardingStatus { EmployeeId = employee, Item = id, Status = pIn.fieldAsInt[1] });
                    return (pMsg, reply);
            }
            return Unknown(pMsg);
        }

        private static ServerOnboardingItem item(ServerOnboarding pData, int pId)
        {
            return pData.Items.Find(i => i.Id == pId) ?? throw new ServerError("Unknown onboarding item " + pId);
        }
    }

    // The training grid (a ServerGrid) and the messages sent on its handle.
    public class TrainingGrid : ServerGrid
    {
        protected override (string name, int type)[] Columns => new[] { ("Id", INT), ("Training", TEXT), ("Ideal", BOOL), ("Desired", BOOL), ("Description", TEXT),
            ("Start", DATETIME), ("End", DATETIME), ("Place", TEXT), ("Duration", TEXT), ("Subscribed", BOOL), ("Class", INT), ("Status id", INT), ("Status", TEXT) };

        // [i id, s name, b ideal, b desired, s description, dt start, dt end, s place, s hours, b subscribed, i class, i status id, s status]
        protected override IEnumerable<object[]> Rows()
        {
            foreach (ServerTraining training in Data.Onboarding.Trainings)
            {
                ServerTrainingSignup signup = Data.Onboarding.Signups.Find(s => s.EmployeeId == Session.User.EmployeeId && s.Training == training.Id);
                yield return new object[] { training.Id, training.Name, training.Ideal, training.Desired, training.Description, training.Start, training.End,
                    training.Place, training.Hours.ToString(), signup != null, training.ClassId, signup?.Present == true ? 1 : 0, signup?.Present == true ? "Present" : "" };
            }
        }

        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            ServerOnboarding data = Data.Onboarding;
            int employee = Session.User.EmployeeId;
            RPCBuffer reply = new RPCBuffer();
            switch (pMsg)
            {
                case ApplicationRPCMessages.AM_GET_DATA: // -> the rows
                    WriteRows(reply, Rows());
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_AUTOINSCRICAO_SETBLOB: // sign up: [i training, s justification]
                    ServerTraining training = data.Trainings.Find(t => t.Id == pIn.fieldAsInt[0]) ?? throw new ServerError("Unknown training " + pIn.fieldAsInt[0]);
                    if (data.Signups.Exists(s => s.EmployeeId == employee && s.Training == training.Id))
                        throw new ServerError("You are already signed up for " + training.Name + ".");
                    if (string.IsNullOrWhiteSpace(pIn.fieldAsString[1]))
                        throw new ServerError("Give a justification for your sign-up.");
                    data.Signups.Add(new ServerTrainingSignup { EmployeeId = employee, Training = training.Id, Justification = pIn.fieldAsString[1] });
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_GET_DELETE_REGISTRO: // cancel: [b by class, i class or training]
                    bool byClass = pIn.fieldAsBool[0];
                    int id = pIn.fieldAsInt[1];
                    ServerTrainingSignup signup = data.Signups.Find(s => s.EmployeeId == employee && data.Trainings.Exists(t => t.Id == s.Training && (byClass ? t.ClassId : t.Id) == id))
                        ?? throw new ServerError("You are not signed up for this training.");
                    data.Signups.Remove(signup);
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_MARCA_PRESENCA: // [i class] -> R0[b ok, s reason]
                    ServerTraining attended = data.Trainings.Find(t => t.ClassId > 0 && t.ClassId == pIn.fieldAsInt[0]);
                    ServerTrainingSignup mine = attended == null ? null : data.Signups.Find(s => s.EmployeeId == employee && s.Training == attended.Id);
                    reply.writeBoolField(true, mine != null && !mine.Present);
                    reply.writeStringField(false, mine == null ? "You are not signed up for this class." : mine.Present ? "AlreadySigned" : "");
                    if (mine != null)
                        mine.Present = true;
                    return (pMsg, reply);
            }
            return base.Exec(pMsg, pIn);
        }
    }
}
