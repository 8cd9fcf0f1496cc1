// Stand-in for the HR server's people classes (not to be had), over data.json's "people": the queries
// that show an employee's data (ExecuteQueriesGrid, with the form for a change request), the employee
// directory (ContratadosXLocalAlfaMobile), the org chart around one employee (NewHierarquiasWebGrid),
// the change requests of one's own data (AlteraDadosMobile, a generic provider whose rows wait for
// approval) and the messages to the ombudsman (OuvidoriaScreenServer).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using PelneRix.Buffer;
using PelneRix.RPCMessages;

namespace BeldaLor.Server
{
    public class ServerPerson
    {
        public int Id { get; set; }
        // The manager's employee id (0: none).
        public int ParentId { get; set; }
        public byte[] Photo { get; set; }
        // The employee's data by column name, as text (dates yyyy-MM-dd).
        public Dictionary<string, string> Fields { get; set; } = new Dictionary<string, string>();
    }

    public class ServerQueryColumn
    {
        public string Field { get; set; }
        public string Caption { get; set; }
        public string ShortCaption { get; set; }
        // Tallario type: 1-3 int, 9 string, 10 date, 12 bool, 14 picture.
        public int Type { get; set; } = 9;
        // What the column shows: "Id", "ParentId" or a field; none: the field of the column's name.
        public string Source { get; set; }

        public ServerQueryColumn() { }

        public ServerQueryColumn(string pField, int pType, string pSource = null)
        {
            Field = Caption = ShortCaption = pField;
            Type = pType;
            Source = pSource;
        }
    }

    // A query that shows one employee, whom its parameter names.
    public class ServerQuery
    {
        public int Id { get; set; }
        public string Parameter { get; set; }
        public List<ServerQueryColumn> Columns { get; set; } = new List<ServerQueryColumn>();
    }

    public class ServerOmbudsmanMessage
    {
        // The sender's user name; empty when sent anonymously.
        public string From { get; set; }
        public string Subject { get; set; }
        public string Text { get; set; }
        public DateTime Sent { get; set; }
    }

    public class PeopleData
    {
        // The workflow form of a change of one's own data (AM_GET_FORMEDIT_WF); 0: none.
        public int ChangeFormId { get; set; }
        // The query that shows a colleague's data (AM_GET_EMPLOYEE_DETAILS_QUERY_ID).
        public int DetailsQueryId { get; set; }
        // Whether the directory shows each one's job title and cost centre.
        public bool ShowJobTitle { get; set; }
        public bool ShowCostCentre { get; set; }
        public List<ServerQuery> Queries { get; set; } = new List<ServerQuery>();
        public List<ServerPerson> Employees { get; set; } = new List<ServerPerson>();
        public List<ServerOmbudsmanMessage> OmbudsmanMessages { get; set; } = new List<ServerOmbudsmanMessage>();
    }

    // The generic grid (ServerGrid) over employees, with their pictures and the details query.
    public abstract class PeopleGrid : ServerGrid
    {
        protected PeopleData People => Data.People;
        protected abstract List<ServerQueryColumn> QueryColumns { get; }
        protected abstract List<ServerPerson> Persons();

        protected ServerPerson Person(int pId) => People.Employees.Find(p => p.Id == pId) ?? throw new ServerError("No employee " + pId);

        protected override (string name, int type)[] Columns => QueryColumns.Select(c => (c.Field, c.Type)).ToArray();

        protected override string Caption(int pColumn, bool pShort) => pShort ? QueryColumns[pColumn].ShortCaption ?? QueryColumns[pColumn].Caption : QueryColumns[pColumn].Caption;

        protected override IEnumerable<object[]> Rows() => Persons().Select(p => QueryColumns.Select(c => cell(p, c)).ToArray());

        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            switch (pMsg)
            {
                case ApplicationRPCMessages.AM_MOBILE_FULLRES_EMPLOYEE_PICTURE: // [i column, i row] -> [B picture]
                    return (pMsg, Blob(pIn));
                case ApplicationRPCMessages.AM_GET_EMPLOYEE_DETAILS_QUERY_ID: // -> [i queryId]
                    RPCBuffer answer = new RPCBuffer();
                    answer.writeIntField(true, People.DetailsQueryId);
                    return (pMsg, answer);
            }
            return base.Exec(pMsg, pIn);
        }

        protected virtual object Value(ServerPerson pPerson, string pSource)
        {
            switch (pSource)
            {
                case "Id": return pPerson.Id;
                case "ParentId": return pPerson.ParentId;
                default: return pPerson.Fields.GetValueOrDefault(pSource) ?? "";
            }
        }

        // The column's value, of its type.
        private object cell(ServerPerson pPerson, ServerQueryColumn pColumn)
        {
            object value = Value(pPerson, pColumn.Source ?? pColumn.Field);
            string text = value?.ToString() ?? "";
            switch (pColumn.Type)
            {
                case 1: case 2: case 3: return text.Length == 0 ? 0 : int.Parse(text, CultureInfo.InvariantCulture);
                case 10: return text.Length == 0 ? DateTime.MinValue : DateTime.Parse(text, CultureInfo.InvariantCulture);
                case 12: return value is bool b ? b : text == "true";
                case 14: return pPerson.Photo ?? new byte[0]; // a picture is fetched by itself
                default: return text;
            }
        }
    }

    // One employee's data through a query (the query asks for the employee), and the form for a
    // change request of one's own.
    public class QueryGrid : PeopleGrid
    {
        private ServerQuery _query;
        private ServerPerson _person;

        protected override List<ServerQueryColumn> QueryColumns => _query?.Columns ?? throw new ServerError("No query chosen");
        protected override List<ServerPerson> Persons() => _person == null ? new List<ServerPerson>() : new List<ServerPerson> { _person };

        // R0[i maxPage, s ""] R1[i queryId], then the parameters [s name, value, i type, i origin, s caption, b hasValue].
        protected override (uint, RPCBuffer) Initialize(RPCBuffer pIn)
        {
            for (; !pIn.eof; pIn.next())
                if (pIn.fieldCount == 1)
                    _query = People.Queries.Find(q => q.Id == pIn.fieldAsInt[0]) ?? throw new ServerError("No query " + pIn.fieldAsInt[0]);
                else if (pIn.fieldCount >= 6 && pIn.fieldAsBool[5])
                    _person = Person(pIn.fieldAsInt[1]);
            if (_query == null)
                throw new ServerError("No query chosen");
            if (_person != null)
                return base.Initialize(pIn);
            // -> [s caption, i RPCFieldType (3 integer), i origin (0 query), s name, i compare (0 equal)]
            RPCBuffer parameters = new RPCBuffer();
            parameters.writeStringField(true, _query.Parameter);
            parameters.writeIntField(false, (int)RPCFieldType.dtInteger);
            parameters.writeIntField(false, 0);
            parameters.writeStringField(false, "CONTRATADO");
            parameters.writeIntField(false, 0);
            return (GlobalRPCMessages.UM_WIZARD_REPORT_GET_PARAMS, parameters);
        }

        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            if (pMsg != ApplicationRPCMessages.AM_GET_FORMEDIT_WF) // [s user, s pushId] -> [i formId]
                return base.Exec(pMsg, pIn);
            RPCBuffer answer = new RPCBuffer();
            answer.writeIntField(true, People.ChangeFormId);
            return (pMsg, answer);
        }
    }

    // The employees by name, filtered by name, job title or number.
    public class EmployeeDirectory : PeopleGrid
    {
        private static readonly List<ServerQueryColumn> DirectoryColumns = new List<ServerQueryColumn>
        {
            new ServerQueryColumn("CON_CdiContratado", 1, "Id"), new ServerQueryColumn("CON_DssNome", 9), new ServerQueryColumn("CAR_D1sCargo", 9),
            new ServerQueryColumn("CON_DsbFoto", 14), new ServerQueryColumn("CCU_D1sCentroCusto", 9),
            new ServerQueryColumn("AVQ_OplExibeCargoContato", 12), new ServerQueryColumn("AVQ_OplExibeCCustoContato", 12)
        };

        protected override List<ServerQueryColumn> QueryColumns => DirectoryColumns;

        protected override List<ServerPerson> Persons() => People.Employees.OrderBy(p => p.Fields.GetValueOrDefault("CON_DssNome"), StringComparer.CurrentCultureIgnoreCase).ToList();

        protected override object Value(ServerPerson pPerson, string pSource)
        {
            switch (pSource)
            {
                case "AVQ_OplExibeCargoContato": return People.ShowJobTitle;
                case "AVQ_OplExibeCCustoContato": return People.ShowCostCentre;
                default: return base.Value(pPerson, pSource);
            }
        }

        // A * stands for any text; otLike finds the value anywhere (otEqual: the whole text).
        protected override string Pattern(int pOperator, string pValue) => pOperator == 12 ? Regex.Escape(pValue).Replace(@"\*", ".*") : base.Pattern(pOperator, pValue);
    }

    // The chart around one employee (first the logged-in one): the managers above, the employee
    // with those who share the manager, and those who report to the employee.
    public class HierarchyGrid : PeopleGrid
    {
        private static readonly List<ServerQueryColumn> ChartColumns = new List<ServerQueryColumn>
        {
            new ServerQueryColumn("Id", 1), new ServerQueryColumn("ParentId", 1), new ServerQueryColumn("Nome", 9, "CON_DssNome"),
            new ServerQueryColumn("Cargo", 9, "CAR_D1sCargo"), new ServerQueryColumn("foto", 14)
        };
        private int _focus;

        protected override List<ServerQueryColumn> QueryColumns => ChartColumns;

        protected override List<ServerPerson> Persons()
        {
            ServerPerson focus = Person(_focus == 0 ? Session.User.EmployeeId : _focus);
            List<ServerPerson> managers = new List<ServerPerson>();
            for (ServerPerson p = People.Employees.Find(e => e.Id == focus.ParentId); p != null && !managers.Contains(p); p = People.Employees.Find(e => e.Id == p.ParentId))
                managers.Insert(0, p);
            IEnumerable<ServerPerson> team = focus.ParentId == 0 ? new[] { focus } : reports(focus.ParentId);
            return managers.Concat(team).Concat(reports(focus.Id)).Distinct().ToList();
        }

        private IEnumerable<ServerPerson> reports(int pManager) => People.Employees.Where(p => p.ParentId == pManager).OrderBy(p => p.Fields.GetValueOrDefault("CON_DssNome"));

        // The init buffer, then [i employee]: the one to center on.
        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            if (pMsg != GlobalRPCMessages.UM_GRID_SET_PARAMS)
                return base.Exec(pMsg, pIn);
            pIn.last();
            _focus = Person(pIn.fieldAsInt[0]).Id;
            return (GlobalRPCMessages.UM_GRID_SET_PARAMS_OK, new RPCBuffer());
        }
    }

    // A change of one's own data: kept as a request that waits for approval.
    public class PersonalDataChange : ProviderClass
    {
        protected override string Validate(Dictionary<string, object> pRow)
        {
            string error = base.Validate(pRow);
            if (error == null)
                pRow["STATUS"] = "Pending";
            return error;
        }
    }

    // [b anonymous, s subject, s text]: a message to the ombudsman.
    public class Ombudsman : ServerClass
    {
        private const uint SEND_MESSAGE = 0x71190912;

        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            if (pMsg != SEND_MESSAGE)
                return Unknown(pMsg);
            if (string.IsNullOrWhiteSpace(pIn.fieldAsString[2]))
                throw new ServerError("Write the message to the ombudsman.");
            Data.People.OmbudsmanMessages.Add(new ServerOmbudsmanMessage
            {
                From = pIn.fieldAsBool[0] ? "" : Session.User.User,
                Subject = pIn.fieldAsString[1] ?? "",
                Text = pIn.fieldAsString[2],
                Sent = DateTime.Now
            });
            return (pMsg, new RPCBuffer());
        }
    }
}
