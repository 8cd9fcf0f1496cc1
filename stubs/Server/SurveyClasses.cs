// Stand-in for the HR server's election, survey and assessment classes (not to be had): the
// elections open to a vote (ListaEleicoesPendentesVotacaoMobile, as MyPendingElectionsRemote calls
// it) with their candidates' grid (MinhasEleicoesPendentesMobileGrid, which takes the votes), the
// grids of the user's surveys and assessments (MinhasEntrevistasAppGrid, MinhasAvaliacoesAppGrid)
// and their question wizards (ConClimaWizard1832, AvaliationWizard3236, as WizardBaseRemote calls
// them). Elections, surveys and assessments come from data.json; votes and answers are kept.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PelneRix.Buffer;
using PelneRix.RemoteComponents;
using PelneRix.RPCMessages;

namespace BeldaLor.Server
{
    public class ServerCandidate
    {
        public int EmployeeId { get; set; }
        public string Name { get; set; }
        public string Information { get; set; } = "";
        public DateTime Registered { get; set; }
        public string Occupation { get; set; } = "";
        public string Responsibility { get; set; } = "";
    }

    public class ServerVote
    {
        public int EmployeeId { get; set; }
        public int CandidateId { get; set; }
    }

    public class ServerElection
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Management { get; set; }
        public DateTime Start { get; set; }
        public DateTime Deadline { get; set; }
        public List<ServerCandidate> Candidates { get; set; } = new List<ServerCandidate>();
        public List<ServerVote> Votes { get; set; } = new List<ServerVote>();
    }

    public class ServerAlternative
    {
        public int Id { get; set; }
        public string Text { get; set; }
        // A comment must go with this alternative (when the question takes comments).
        public bool CommentRequired { get; set; }
        // Qualitative tabulated: the value it proposes.
        public double Value { get; set; }
    }

    public class ServerQuestion
    {
        public int Id { get; set; }
        // The key a conditional question's Parent names, and the parent's alternatives (0-based
        // positions From..Until) that open it.
        public int Key { get; set; }
        public int Parent { get; set; }
        public int From { get; set; }
        public int Until { get; set; }
        public string Group { get; set; } = "";
        public string Text { get; set; }
        public string Help { get; set; } = "";
        // 1 qualitative (Multiple: check boxes, else radio buttons), 2 quantitative, 3 dissertative,
        // 5 qualitative tabulated, 6 rule (a scale RuleFrom..RuleUntil), 7 combo.
        public int Mode { get; set; }
        public bool Multiple { get; set; }
        public bool Required { get; set; }
        public bool Comments { get; set; }
        public int RuleFrom { get; set; }
        public int RuleUntil { get; set; }
        public List<ServerAlternative> Alternatives { get; set; } = new List<ServerAlternative>();
    }

    // One question's answer: the alternatives chosen (with their values), the number given, the text.
    public class ServerAnswer
    {
        public int QuestionId { get; set; }
        public List<int> Alternatives { get; set; } = new List<int>();
        public List<double> Values { get; set; } = new List<double>();
        public double Value { get; set; }
        public string Text { get; set; } = "";
    }

    public class ServerAnswerSheet
    {
        public int EmployeeId { get; set; }
        public bool Finalized { get; set; }
        public List<ServerAnswer> Answers { get; set; } = new List<ServerAnswer>();
    }

    public class ServerQuestionary
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime Deadline { get; set; }
        // Time it takes, hh:mm.
        public string Duration { get; set; } = "00:00";
        public bool Anonymous { get; set; }
        public string Explanation { get; set; } = "";
        public string FinalMessage { get; set; } = "";
        // The employees asked to answer it.
        public List<int> Employees { get; set; } = new List<int>();
        public List<ServerQuestion> Questions { get; set; } = new List<ServerQuestion>();
        public List<ServerAnswerSheet> Sheets { get; set; } = new List<ServerAnswerSheet>();

        public ServerAnswerSheet Sheet(int pEmployeeId)
        {
            ServerAnswerSheet sheet = Sheets.Find(s => s.EmployeeId == pEmployeeId);
            if (sheet == null)
                Sheets.Add(sheet = new ServerAnswerSheet { EmployeeId = pEmployeeId });
            return sheet;
        }

        // Percent of the main questions answered.
        public int Percent(ServerAnswerSheet pSheet)
        {
            List<ServerQuestion> main = Questions.Where(q => q.Parent == 0).ToList();
            return main.Count == 0 ? 0 : main.Count(q => pSheet.Answers.Any(a => a.QuestionId == q.Id)) * 100 / main.Count;
        }
    }

    // The elections open to the user: [execSignal], [getCandidatasVotacao [i emp]] ->
    // [i election, s title, s management, d start, d deadline]..., a row with -1 when there is none.
    public class PendingElections : ServerClass
    {
        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            RPCBuffer reply = new RPCBuffer();
            switch (pMsg)
            {
                case RemoteMessageName.execSignal:
                case GlobalRPCMessages.UM_TABLE_HEADER_LITERALS_ERROR: // the menu's probe (MainMenuRepository.existsServerClass)
                    return (pMsg, reply);
                case RemoteMessageName.getCandidatasVotacao:
                    foreach (ServerElection election in Data.Elections)
                    {
                        reply.writeIntField(true, election.Id);
                        reply.writeStringField(false, election.Title);
                        reply.writeStringField(false, election.Management);
                        reply.writeDateField(false, election.Start);
                        reply.writeDateField(false, election.Deadline);
                    }
                    if (Data.Elections.Count == 0)
                    {
                        reply.writeIntField(true, -1);
                        reply.writeStringField(false, "");
                        reply.writeStringField(false, "");
                        reply.writeDateField(false, DateTime.Today);
                        reply.writeDateField(false, DateTime.Today);
                    }
                    return (pMsg, reply);
            }
            return Unknown(pMsg);
        }
    }

    // A column of a grid: caption, Tallario type (1 int, 9 string, 10 date, 11 time, 12 bool,
    // 13 blob) and field name.
    public class GridColumn
    {
        public string Caption;
        public int Type;
        public string Name;

        public GridColumn(string pCaption, int pType, string pName)
        {
            Caption = pCaption;
            Type = pType;
            Name = pName;
        }
    }

    // The generic grid (ServerGrid) over GridColumns, with their captions; a maxPage of 0 sends all
    // the rows at once, and a filter finds its text anywhere in the column.
    public abstract class GridClass : ServerGrid
    {
        protected abstract List<GridColumn> GridColumns { get; }

        protected override (string name, int type)[] Columns => GridColumns.Select(c => (c.Name, c.Type)).ToArray();

        protected override string Caption(int pColumn, bool pShort) => GridColumns[pColumn].Caption;

        protected override int PageSize(int pMaxPage) => pMaxPage <= 0 ? int.MaxValue : pMaxPage;

        protected override string Pattern(int pOperator, string pValue) => Regex.Escape(pValue);

        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            if (pMsg == GlobalRPCMessages.UM_RPC_INITIALIZE || pMsg == GlobalRPCMessages.UM_TABLE_HEADER_LITERALS_ERROR) // the menu's probe (MainMenuRepository.existsServerClass)
                return (pMsg, new RPCBuffer());
            return base.Exec(pMsg, pIn);
        }
    }

    // An election's candidates (OBJ_ID in the init buffer names the election); on its handle the
    // user votes for one ([i candidate]) or undoes the vote ([i 0]) while the election is open.
    public class ElectionCandidatesGrid : GridClass
    {
        private ServerElection _election;

        protected override List<GridColumn> GridColumns { get; } = new List<GridColumn>
        {
            new GridColumn("Employee", 1, "CON_CdiContratado"),
            new GridColumn("Name", 9, "CON_DssNome"),
            new GridColumn("Information", 9, "CON_DssInformacao"),
            new GridColumn("Registered on", 10, "CAN_DtdInscricao"),
            new GridColumn("Job", 9, "CAR_D1sCargo"),
            new GridColumn("Responsibility", 9, "CON_DssResponsabilidade"),
            new GridColumn("Photo", 13, "CON_DsbFoto"),
        };

        protected override (uint, RPCBuffer) Initialize(RPCBuffer pIn)
        {
            for (; !pIn.eof; pIn.next())
                if (pIn.fieldCount > 1 && pIn.fieldAsString[0] == "OBJ_ID")
                    _election = Data.Elections.Find(e => e.Id == pIn.fieldAsInt[1]);
            return base.Initialize(pIn);
        }

        protected override IEnumerable<object[]> Rows()
        {
            if (_election == null)
                throw new ServerError("Unknown election.");
            return _election.Candidates.Select(c => new object[] { c.EmployeeId, c.Name, c.Information, c.Registered, c.Occupation, c.Responsibility, null }).ToList();
        }

        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            int employee = Session.User.EmployeeId;
            switch (pMsg)
            {
                case ApplicationRPCMessages.AM_MOBILE_FULLRES_EMPLOYEE_PICTURE: // [i column, i row]: no photos are kept
                    return (pMsg, new RPCBuffer());
                case RemoteMessageName.setConfirmVote: // [i candidate]
                    if (_election.Votes.Any(v => v.EmployeeId == employee))
                        throw new ServerError("You have already voted in this election.");
                    if (!_election.Candidates.Any(c => c.EmployeeId == pIn.fieldAsInt[0]))
                        throw new ServerError("Unknown candidate.");
                    open();
                    _election.Votes.Add(new ServerVote { EmployeeId = employee, CandidateId = pIn.fieldAsInt[0] });
                    return (pMsg, new RPCBuffer());
                case RemoteMessageName.setUndoVote: // [i 0]
                    if (!_election.Votes.Any(v => v.EmployeeId == employee))
                        throw new ServerError("You have not voted in this election.");
                    open();
                    _election.Votes.RemoveAll(v => v.EmployeeId == employee);
                    return (pMsg, new RPCBuffer());
            }
            return base.Exec(pMsg, pIn);
        }

        private void open()
        {
            if (DateTime.Today < _election.Start || DateTime.Today > _election.Deadline)
                throw new ServerError("This election is not open to votes.");
        }
    }

    // The user's surveys or assessments that are not finalized yet, with their answers' progress.
    public abstract class QuestionaryGrid : GridClass
    {
        protected abstract List<ServerQuestionary> Questionaries { get; }

        protected abstract object[] Row(ServerQuestionary pQuestionary, int pStatus, string pPercent);

        protected override IEnumerable<object[]> Rows()
        {
            List<object[]> rows = new List<object[]>();
            foreach (ServerQuestionary questionary in Questionaries.Where(q => q.Employees.Contains(Session.User.EmployeeId)))
            {
                ServerAnswerSheet sheet = questionary.Sheet(Session.User.EmployeeId);
                if (!sheet.Finalized)
                    rows.Add(Row(questionary, sheet.Answers.Count == 0 ? 2 : 1, questionary.Percent(sheet).ToString()));
            }
            return rows;
        }
    }

    public class SurveyGrid : QuestionaryGrid
    {
        protected override List<ServerQuestionary> Questionaries => Data.Surveys;

        protected override List<GridColumn> GridColumns { get; } = new List<GridColumn>
        {
            new GridColumn("Interview", 1, "PEN_CdiConEntrevista"),
            new GridColumn("Survey", 9, "PCA_D1SPESQUISACLIMA"),
            new GridColumn("Status", 1, "SCA_CdiStatusConAvaliacao"),
            new GridColumn("Until", 10, "PCA_DtdPeriodoFim"),
            new GridColumn("Created on", 10, "PEN_DtdEntrevista"),
            new GridColumn("Duration", 11, "ENT_HrdHorasMinutos"),
            new GridColumn("Anonymous", 12, "ENT_OplPerguntarAnonimato"),
            new GridColumn("Percent", 9, "Percentual"),
            new GridColumn("Explanation", 13, "ENT_D1bExplicacao"),
            new GridColumn("Final message", 13, "ENT_D1bMensagemFinal"),
        };

        protected override object[] Row(ServerQuestionary q, int pStatus, string pPercent)
        {
            return new object[] { q.Id, q.Title, pStatus, q.Deadline, q.CreatedAt, DateTime.Today + TimeSpan.Parse(q.Duration), q.Anonymous, pPercent, q.Explanation, q.FinalMessage };
        }
    }

    public class AssessmentGrid : QuestionaryGrid
    {
        protected override List<ServerQuestionary> Questionaries => Data.Assessments;

        protected override List<GridColumn> GridColumns { get; } = new List<GridColumn>
        {
            new GridColumn("Assessment", 1, "PAV_CdiConAvaliacao"),
            new GridColumn("Form", 9, "FAV_D1SFORMULARIOAVAL"),
            new GridColumn("Status", 1, "PAV_CdiStatusConAvaliacao"),
            new GridColumn("Until", 10, "PAV_DtdPeriodoAvaliarFim"),
            new GridColumn("Opened on", 10, "PAV_DtdAbertura"),
            new GridColumn("Percent", 9, "Percentual"),
            new GridColumn("Explanation", 13, "FAV_D1BEXPLICACAO"),
        };

        protected override object[] Row(ServerQuestionary q, int pStatus, string pPercent)
        {
            return new object[] { q.Id, q.Title, pStatus, q.Deadline, q.CreatedAt, pPercent, q.Explanation };
        }
    }

    // A questionary's wizard: its questions and the user's answers, answers saved, cancelled or finalized.
    public abstract class QuestionaryWizard : ServerClass
    {
        private ServerQuestionary _questionary;

        protected abstract List<ServerQuestionary> Questionaries { get; }

        private ServerAnswerSheet Sheet => _questionary.Sheet(Session.User.EmployeeId);

        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            RPCBuffer reply = new RPCBuffer();
            switch (pMsg)
            {
                case ApplicationRPCMessages.GWM_SEND_INI_PARAMS: // [i questionary]
                    _questionary = Questionaries.Find(q => q.Id == pIn.fieldAsInt[0] && q.Employees.Contains(Session.User.EmployeeId));
                    if (_questionary == null)
                        throw new ServerError("Unknown questionary " + pIn.fieldAsInt[0] + ".");
                    return (ApplicationRPCMessages.GWM_SEND_INI_PARAMS_OK, reply);
                case ApplicationRPCMessages.GWM_GENERATE_QUESTIONARY:
                    return (ApplicationRPCMessages.GWM_GENERATE_QUESTIONARY_OK, reply);
                case ApplicationRPCMessages.GWM_ANONIMUS_GET: // -> [i anonymous]
                    reply.writeIntField(true, _questionary.Anonymous ? 1 : 0);
                    return (ApplicationRPCMessages.GWM_ANONIMUS_SET, reply);
                case ApplicationRPCMessages.GWM_GET_ALL_QUESTION:
                    foreach (ServerQuestion question in _questionary.Questions)
                        writeQuestion(reply, question);
                    return (pMsg, reply);
                case ApplicationRPCMessages.GWM_GET_ANSWERS:
                    foreach (ServerQuestion question in _questionary.Questions)
                        writeAlternatives(reply, question, Sheet.Answers.Find(a => a.QuestionId == question.Id));
                    return (ApplicationRPCMessages.GWM_GET_ANSWERS_OK, reply);
                case ApplicationRPCMessages.GWM_SET_ANSWERED:
                    Sheet.Answers = readAnswers(pIn);
                    return (ApplicationRPCMessages.GWM_SET_ANSWERED_OK, reply);
                case ApplicationRPCMessages.GWM_CANCEL: // the answers given are dropped
                    Sheet.Answers.Clear();
                    return (ApplicationRPCMessages.GWM_CANCEL_OK, reply);
                case ApplicationRPCMessages.GWM_FINALIZE_QUESTIONARY:
                    if (_questionary.Questions.Any(q => q.Required && q.Parent == 0 && !Sheet.Answers.Any(a => a.QuestionId == q.Id)))
                        return (ApplicationRPCMessages.GWM_FINALIZE_QUESTIONARY_NOTALLRESPONDED, reply);
                    Sheet.Finalized = true;
                    return (ApplicationRPCMessages.GWM_FINALIZE_QUESTIONARY_OK, reply);
            }
            return Unknown(pMsg);
        }

        // [i id, ..., s group (3), s text (5), s help (6), ..., b multiple (16), i mode (17),
        // b hide group (18), b no comments (20), i no head (21), i, (B{22} help, B{0})|i, i,
        // i key, i parent, i from, i until, i, b required] (WizardBaseRemote.getQuestions)
        private static void writeQuestion(RPCBuffer pOut, ServerQuestion pQuestion)
        {
            pOut.writeIntField(true, pQuestion.Id);
            pOut.writeIntField(false, 0);
            pOut.writeIntField(false, 0);
            pOut.writeStringField(false, pQuestion.Group);
            pOut.writeStringField(false, "");
            pOut.writeStringField(false, pQuestion.Text);
            pOut.writeStringField(false, pQuestion.Help);
            for (int i = 7; i < 16; i++)
                pOut.writeStringField(false, "");
            pOut.writeBoolField(false, pQuestion.Multiple);
            pOut.writeIntField(false, pQuestion.Mode);
            pOut.writeBoolField(false, pQuestion.Group == "");
            pOut.writeIntField(false, 0);
            pOut.writeBoolField(false, !pQuestion.Comments);
            pOut.writeIntField(false, 0);
            pOut.writeIntField(false, 0);
            if (pQuestion.Help != "")
            {
                pOut.writeByteArrayField(false, BitConverter.GetBytes(22));
                pOut.writeByteArrayField(false, BitConverter.GetBytes(0));
            }
            else
                pOut.writeIntField(false, 0);
            pOut.writeIntField(false, 0);
            pOut.writeIntField(false, pQuestion.Key);
            pOut.writeIntField(false, pQuestion.Parent);
            pOut.writeIntField(false, pQuestion.From);
            pOut.writeIntField(false, pQuestion.Until);
            pOut.writeIntField(false, 0);
            pOut.writeBoolField(false, pQuestion.Required);
        }

        // [i alternative, i, s text, b chosen, s comment (the answer, for a dissertative question),
        // b comment required, i question, f value (quantitative, rule), f value (tabulated),
        // i rule until, i rule from]; a quantitative, dissertative or rule question has one row.
        private static void writeAlternatives(RPCBuffer pOut, ServerQuestion pQuestion, ServerAnswer pAnswer)
        {
            List<ServerAlternative> alternatives = pQuestion.Mode == 2 || pQuestion.Mode == 3 || pQuestion.Mode == 6
                ? new List<ServerAlternative> { pQuestion.Alternatives.Count > 0 ? pQuestion.Alternatives[0] : new ServerAlternative { Id = pQuestion.Id, Text = pQuestion.Group } }
                : pQuestion.Alternatives;
            foreach (ServerAlternative alternative in alternatives)
            {
                int chosen = pAnswer?.Alternatives.IndexOf(alternative.Id) ?? -1;
                pOut.writeIntField(true, alternative.Id);
                pOut.writeIntField(false, 0);
                pOut.writeStringField(false, alternative.Text);
                pOut.writeBoolField(false, chosen >= 0);
                pOut.writeStringField(false, chosen >= 0 ? pAnswer.Text : "");
                pOut.writeBoolField(false, alternative.CommentRequired);
                pOut.writeIntField(false, pQuestion.Id);
                pOut.writeFloatField(false, chosen >= 0 ? pAnswer.Value : 0);
                pOut.writeFloatField(false, chosen >= 0 && pQuestion.Mode == 5 ? pAnswer.Values[chosen] : alternative.Value);
                pOut.writeIntField(false, pQuestion.RuleUntil);
                pOut.writeIntField(false, pQuestion.RuleFrom);
            }
        }

        // A record per answered question: [i alternative, b multiple, s comment (the answer, for a
        // dissertative question), i index, i question], then [f value, f alternative] (quantitative,
        // rule), [i alternative (, f value)] per alternative chosen (check, tabulated), or
        // [i alternative, i question] (WizardBaseRemote.addToBuffer).
        private List<ServerAnswer> readAnswers(RPCBuffer pIn)
        {
            List<ServerAnswer> answers = new List<ServerAnswer>();
            for (pIn.first(); pIn.hasData && !pIn.eof; pIn.next())
            {
                ServerQuestion question = _questionary.Questions.Find(q => q.Id == pIn.fieldAsInt[4]);
                if (question == null)
                    throw new ServerError("Unknown question " + pIn.fieldAsInt[4] + ".");
                ServerAnswer answer = new ServerAnswer { QuestionId = question.Id, Text = pIn.fieldAsString[2] };
                if (question.Mode == 2 || question.Mode == 6)
                {
                    answer.Value = pIn.fieldAsFloat[5];
                    answer.Alternatives.Add(pIn.fieldAsInt[0]);
                }
                else if (pIn.fieldAsBool[1])
                {
                    for (int i = 5; i < pIn.fieldCount; i += question.Mode == 5 ? 2 : 1)
                    {
                        answer.Alternatives.Add(pIn.fieldAsInt[i]);
                        answer.Values.Add(question.Mode == 5 ? pIn.fieldAsFloat[i + 1] : 0);
                    }
                }
                else
                    answer.Alternatives.Add(pIn.fieldAsInt[0]);
                answers.Add(answer);
            }
            return answers;
        }
    }

    public class SurveyWizard : QuestionaryWizard
    {
        protected override List<ServerQuestionary> Questionaries => Data.Surveys;
    }

    public class AssessmentWizard : QuestionaryWizard
    {
        protected override List<ServerQuestionary> Questionaries => Data.Assessments;
    }
}
