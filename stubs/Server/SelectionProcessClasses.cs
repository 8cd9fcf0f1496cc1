// Stand-in for the HR server's internal selection processes (not to be had): Web2Candidato2TiposVagas
// (the kinds of opening and the openings of a kind, as SelectionProcessMain and SelectionProcessResume
// read them) and ProcessosSelecoesNewWebCon (an employee applies to an opening, SelectionProcessDetailPopup).
// The kinds, openings and applications come from data.json ("selectionProcess"); an application is kept,
// and a second one to the same opening is refused.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PelneRix.Buffer;
using PelneRix.RPCMessages;

namespace BeldaLor.Server
{
    public class ServerOpeningType
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class ServerOpening
    {
        public int Id { get; set; }
        public int TypeId { get; set; }
        public string Title { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        // None: the salary is not disclosed.
        public double? Salary { get; set; }
        public DateTime Published { get; set; }
    }

    public class ServerApplication
    {
        public int OpeningId { get; set; }
        public int EmployeeId { get; set; }
        public string Letter { get; set; }
    }

    public class ServerSelectionProcess
    {
        public List<ServerOpeningType> Types { get; set; } = new List<ServerOpeningType>();
        public List<ServerOpening> Openings { get; set; } = new List<ServerOpening>();
        public List<ServerApplication> Applications { get; set; } = new List<ServerApplication>();
    }

    public class Web2Candidato2TiposVagas : ServerClass
    {
        private ServerSelectionProcess Process => Data.SelectionProcess;

        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            RPCBuffer reply = new RPCBuffer();
            switch (pMsg)
            {
                case ApplicationRPCMessages.AM_WEB2_CANDIDATO2_GET_TIPOS_VAGAS: // [i 0], [b true] -> R*[i kind, s name, -, -, i openings]
                    foreach (ServerOpeningType type in Process.Types)
                    {
                        reply.writeIntField(true, type.Id);
                        reply.writeStringField(false, type.Name);
                        // Fields 2 and 3 are not read by the app.
                        reply.writeStringField(false, "");
                        reply.writeStringField(false, "");
                        reply.writeIntField(false, Process.Openings.Count(o => o.TypeId == type.Id));
                    }
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_GENERIC_MESSAGE_1: // [i kind, ...], [b true] -> the openings of the kind
                    openings(reply, pIn.fieldAsInt[0], false);
                    return (ApplicationRPCMessages.AM_WEB2_CANDIDATO2_GET_VAGAS, reply);
                case ApplicationRPCMessages.AM_GET_INSCRITOS_PROCSEL: // [i kind, ...], [b true] -> those the user applied to
                    openings(reply, pIn.fieldAsInt[0], true);
                    return (ApplicationRPCMessages.AM_WEB2_CANDIDATO2_GET_VAGAS, reply);
            }
            return Unknown(pMsg);
        }

        // R*[s city, b applied, -, -, s state, y picture, -, s title, -, i kind, -, -, i opening, -...-,
        // dt published, f salary (s "" when not disclosed), y the user's letter]; the fields marked - are not read by the app.
        private void openings(RPCBuffer pReply, int pType, bool pAppliedOnly)
        {
            foreach (ServerOpening opening in Process.Openings.Where(o => o.TypeId == pType).OrderByDescending(o => o.Published))
            {
                ServerApplication applied = Process.Applications.Find(a => a.OpeningId == opening.Id && a.EmployeeId == Session.User.EmployeeId);
                if (pAppliedOnly && applied == null)
                    continue;
                pReply.writeStringField(true, opening.City);
                pReply.writeBoolField(false, applied != null);
                pReply.writeStringField(false, "");
                pReply.writeStringField(false, "");
                pReply.writeStringField(false, opening.State);
                pReply.writeByteArrayField(false, new byte[0]);
                pReply.writeStringField(false, "");
                pReply.writeStringField(false, opening.Title);
                pReply.writeStringField(false, "");
                pReply.writeIntField(false, opening.TypeId);
                pReply.writeStringField(false, "");
                pReply.writeStringField(false, "");
                pReply.writeIntField(false, opening.Id);
                for (int i = 13; i < 22; i++)
                    pReply.writeStringField(false, "");
                pReply.writeDateTimeField(false, opening.Published);
                if (opening.Salary.HasValue)
                    pReply.writeFloatField(false, opening.Salary.Value);
                else
                    pReply.writeStringField(false, "");
                pReply.writeByteArrayField(false, Encoding.UTF8.GetBytes(applied?.Letter ?? ""));
            }
        }
    }

    public class ProcessosSelecoesNewWebCon : ServerClass
    {
        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            switch (pMsg)
            {
                case ApplicationRPCMessages.AM_INS_INSCRICAO: // [i opening, i 0, s letter]
                    ServerSelectionProcess process = Data.SelectionProcess;
                    ServerOpening opening = process.Openings.Find(o => o.Id == pIn.fieldAsInt[0]) ?? throw new ServerError("No opening " + pIn.fieldAsInt[0]);
                    if (process.Applications.Exists(a => a.OpeningId == opening.Id && a.EmployeeId == Session.User.EmployeeId))
                        throw new ServerError("You have already applied to this opening.");
                    process.Applications.Add(new ServerApplication { OpeningId = opening.Id, EmployeeId = Session.User.EmployeeId, Letter = pIn.fieldAsString[2] });
                    return (pMsg, new RPCBuffer());
            }
            return Unknown(pMsg);
        }
    }
}
