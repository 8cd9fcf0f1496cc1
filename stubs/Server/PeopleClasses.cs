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

    // The generic grid (§4.1) over employees: columns, pages of rows, their pictures, parameters.
    public abstract class PeopleGrid : ServerClass
    {
        private int _pageSize = 10;
        private int _position;
        // The rows sent since the first page, as the app numbers them for their pictures.
        private readonly List<ServerPerson> _sent = new List<ServerPerson>();

        protected PeopleData People => Data.People;
        protected abstract List<ServerQueryColumn> Columns { get; }
        protected abstract List<ServerPerson> Rows();

        protected ServerPerson Person(int pId) => People.Employees.Find(p => p.Id == pId) ?? throw new ServerError("No employee " + pId);

        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            RPCBuffer answer = new RPCBuffer();
            switch (pMsg)
            {
                case GlobalRPCMessages.UM_GRID_INITIALIZE: // [i maxPage, s ""] ...
                    if (pIn.recordCount > 0 && pIn.fieldCount > 0)
                        _pageSize = Math.Max(1, pIn.fieldAsInt[0]);
                    return Initialize(pIn);
                case GlobalRPCMessages.UM_GRID_GET_LITERALS: // -> [i editObject], then per column [s caption, i size, i type, i decimals, s mask, i key, i bg, i fg, s short, s field]
                    answer.writeIntField(true, 0);
                    foreach (ServerQueryColumn c in Columns)
                    {
                        answer.writeStringField(true, c.Caption);
                        answer.writeIntField(false, 20);
                        answer.writeIntField(false, c.Type);
                        answer.writeIntField(false, 0);
                        answer.writeStringField(false, "");
                        answer.writeIntField(false, c == Columns[0] ? 0 : -1);
                        answer.writeIntField(false, 0);
                        answer.writeIntField(false, 0);
                        answer.writeStringField(false, c.ShortCaption ?? c.Caption);
                        answer.writeStringField(false, c.Field);
                    }
                    return (GlobalRPCMessages.UM_GRID_LITERALS, answer);
                case GlobalRPCMessages.UM_GRID_GET_CURSOR_COUNT:
                    answer.writeIntField(true, Rows().Count);
                    return (GlobalRPCMessages.UM_GRID_GET_CURSOR_COUNT_OK, answer);
                case GlobalRPCMessages.UM_GRID_REFRESH: // [i 0]: from the start
                    _position = 0;
                    return (GlobalRPCMessages.UM_GRID_REFRESH_OK, answer);
                case GlobalRPCMessages.UM_GRID_GET_RECORDS: // [i dir]: -2 first page, 1 next
                {
                    List<ServerPerson> rows = Rows();
                    int dir = pIn.fieldAsInt[0];
                    if (dir == -2)
                        _position = 0;
                    else if (dir != 1)
                        return Unknown(pMsg);
                    if (_position == 0)
                        _sent.Clear();
                    if (_position >= rows.Count)
                        return (GlobalRPCMessages.UM_GRID_RECORDS_EOF, answer);
                    foreach (ServerPerson p in rows.Skip(_position).Take(_pageSize))
                    {
                        answer.appendRecord();
                        foreach (ServerQueryColumn c in Columns)
                            write(answer, c.Type, Value(p, c.Source ?? c.Field));
                        _sent.Add(p);
                    }
                    _position += _pageSize;
                    return (GlobalRPCMessages.UM_GRID_RECORDS, answer);
                }
                case GlobalRPCMessages.UM_GRID_GET_BLOB_FIELD: // [i column, i row, b isFile, (i thumbnail)] -> [B picture]
                    return (GlobalRPCMessages.UM_GRID_BLOB_FIELD_OK, picture(pIn.fieldAsInt[1]));
                case ApplicationRPCMessages.AM_MOBILE_FULLRES_EMPLOYEE_PICTURE: // [i column, i row] -> [B picture]
                    return (pMsg, picture(pIn.fieldAsInt[1]));
                case GlobalRPCMessages.UM_GRID_SET_PARAMS: // the init buffer, then the caller's records
                    SetParams(pIn);
                    return (GlobalRPCMessages.UM_GRID_SET_PARAMS_OK, answer);
                case ApplicationRPCMessages.AM_GET_EMPLOYEE_DETAILS_QUERY_ID: // -> [i queryId]
                    answer.writeIntField(true, People.DetailsQueryId);
                    return (pMsg, answer);
            }
            return Other(pMsg, pIn);
        }

        protected virtual (uint, RPCBuffer) Initialize(RPCBuffer pIn) => (GlobalRPCMessages.UM_GRID_INITIALIZED, new RPCBuffer());

        protected virtual void SetParams(RPCBuffer pIn) => Unknown(GlobalRPCMessages.UM_GRID_SET_PARAMS);

        protected virtual (uint, RPCBuffer) Other(uint pMsg, RPCBuffer pIn) => Unknown(pMsg);

        protected virtual object Value(ServerPerson pPerson, string pSource)
        {
            switch (pSource)
            {
                case "Id": return pPerson.Id;
                case "ParentId": return pPerson.ParentId;
                default: return pPerson.Fields.GetValueOrDefault(pSource) ?? "";
            }
        }

        private RPCBuffer picture(int pRow)
        {
            RPCBuffer answer = new RPCBuffer();
            if (pRow < 0 || pRow >= _sent.Count)
                throw new ServerError("No row " + pRow);
            if (_sent[pRow].Photo?.Length > 0)
                answer.writeByteArrayField(true, _sent[pRow].Photo);
            return answer;
        }

        private static void write(RPCBuffer pOut, int pType, object pValue)
        {
            string text = pValue?.ToString() ?? "";
            switch (pType)
            {
                case 1: case 2: case 3: pOut.writeIntField(false, text.Length == 0 ? 0 : int.Parse(text, CultureInfo.InvariantCulture)); break;
                case 10: pOut.writeDateField(false, text.Length == 0 ? DateTime.MinValue : DateTime.Parse(text, CultureInfo.InvariantCulture)); break;
                case 12: pOut.writeBoolField(false, pValue is bool b ? b : text == "true"); break;
                case 14: pOut.writeStringField(false, ""); break; // a picture is fetched by itself
                default: pOut.writeStringField(false, text); break;
            }
        }
    }

    // One employee's data through a query (the query asks for the employee), and the form for a
    // change request of one's own.
    public class QueryGrid : PeopleGrid
    {
        private ServerQuery _query;
        private ServerPerson _person;

        protected override List<ServerQueryColumn> Columns => _query?.Columns ?? throw new ServerError("No query chosen");
        protected override List<ServerPerson> Rows() => _person == null ? new List<ServerPerson>() : new List<ServerPerson> { _person };

        // R0[i maxPage, s ""] R1[i queryId], then the parameters [s name, value, i type, i origin, s caption, b hasValue].
        protected override (uint, RPCBuffer) Initialize(RPCBuffer pIn)
        {
            for (pIn.next(); !pIn.eof; pIn.next())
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

        protected override (uint, RPCBuffer) Other(uint pMsg, RPCBuffer pIn)
        {
            if (pMsg != ApplicationRPCMessages.AM_GET_FORMEDIT_WF) // [s user, s pushId] -> [i formId]
                return Unknown(pMsg);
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
        // Terms (joined to the ones before by AND or OR): column, operator, value.
        private List<(int join, int column, int op, string value)> _filter = new List<(int, int, int, string)>();
        private const int EQUAL = 8, AND = 10, OR = 11, LIKE = 12;

        protected override List<ServerQueryColumn> Columns => DirectoryColumns;

        protected override List<ServerPerson> Rows() => People.Employees.Where(matches).OrderBy(p => p.Fields.GetValueOrDefault("CON_DssNome"), StringComparer.CurrentCultureIgnoreCase).ToList();

        protected override object Value(ServerPerson pPerson, string pSource)
        {
            switch (pSource)
            {
                case "AVQ_OplExibeCargoContato": return People.ShowJobTitle;
                case "AVQ_OplExibeCCustoContato": return People.ShowCostCentre;
                default: return base.Value(pPerson, pSource);
            }
        }

        // Records [i 0, i column], [i 1, y operator], [i 2, s value], [i 1, y AND/OR]...; none: no filter.
        protected override (uint, RPCBuffer) Other(uint pMsg, RPCBuffer pIn)
        {
            if (pMsg != GlobalRPCMessages.UM_GRID_SET_OR_CLEAR_FILTER)
                return Unknown(pMsg);
            List<(int, int, int, string)> filter = new List<(int, int, int, string)>();
            int join = AND, column = -1, op = -1;
            for (pIn.first(); pIn.recordCount > 0 && !pIn.eof; pIn.next())
                switch (pIn.fieldAsInt[0])
                {
                    case 0: column = pIn.fieldAsInt[1]; break;
                    case 1: if (column >= 0) op = pIn.fieldAsInt[1]; else join = pIn.fieldAsInt[1]; break;
                    case 2:
                        if (column < 0 || column >= Columns.Count || (op != LIKE && op != EQUAL) || (join != AND && join != OR))
                            throw new ServerError("Invalid filter");
                        filter.Add((join, column, op, pIn.fieldAsString[1]));
                        column = op = -1;
                        break;
                }
            _filter = filter;
            return (filter.Count > 0 ? GlobalRPCMessages.UM_GRID_SET_FILTER_OK : GlobalRPCMessages.UM_GRID_FILTER_CLEARED, new RPCBuffer());
        }

        private bool matches(ServerPerson pPerson)
        {
            bool result = true;
            for (int i = 0; i < _filter.Count; i++)
            {
                (int join, int column, int op, string value) = _filter[i];
                // A * stands for any text; LIKE finds the value anywhere, = the whole text.
                string pattern = Regex.Escape(value).Replace("\\*", ".*");
                string text = Value(pPerson, Columns[column].Source ?? Columns[column].Field)?.ToString() ?? "";
                bool term = Regex.IsMatch(text, op == LIKE ? pattern : "^" + pattern + "$", RegexOptions.IgnoreCase);
                result = i == 0 ? term : join == OR ? result || term : result && term;
            }
            return result;
        }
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

        protected override List<ServerQueryColumn> Columns => ChartColumns;

        protected override List<ServerPerson> Rows()
        {
            ServerPerson focus = Person(_focus == 0 ? Session.User.EmployeeId : _focus);
            List<ServerPerson> managers = new List<ServerPerson>();
            for (ServerPerson p = People.Employees.Find(e => e.Id == focus.ParentId); p != null && !managers.Contains(p); p = People.Employees.Find(e => e.Id == p.ParentId))
                managers.Insert(0, p);
            IEnumerable<ServerPerson> team = focus.ParentId == 0 ? new[] { focus } : reports(focus.ParentId);
            return managers.Concat(team).Concat(reports(focus.Id)).Distinct().ToList();
        }

        private IEnumerable<ServerPerson> reports(int pManager) => People.Employees.Where(p => p.ParentId == pManager).OrderBy(p => p.Fields.GetValueOrDefault("CON_DssNome"));

        // [i employee]: the one to center on.
        protected override void SetParams(RPCBuffer pIn)
        {
            pIn.last();
            _focus = Person(pIn.fieldAsInt[0]).Id;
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
