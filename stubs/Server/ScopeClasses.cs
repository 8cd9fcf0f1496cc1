// Stand-in for the HR server's grids (not to be had): the generic grid that ApBaseGridRemote and
// DalriNexRemote page through (columns, rows by page, count, filter, blobs), and the manager's
// scope grid FocusEmployeeByIDMobileGrid (Scopes/Focused: the team whose page the manager opens),
// over the employees of data.json's "timesheet" whose managerId is the user's employee id.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PelneRix.Buffer;

namespace BeldaLor.Server
{
    public abstract class ServerGrid : ServerClass
    {
        // Tallario types of the columns.
        protected const int INT = 3, TEXT = 9, DATE = 10, TIME = 11, BOOL = 12, BLOB = 13, DATETIME = 16;
        private int _page = 10, _next;
        private List<object[]> _rows;
        private readonly List<(int kind, int number, string text)> _filter = new List<(int, int, string)>();

        // The record the page adds after [i maxPage, s ""] (its own parameters), read as integers.
        protected int[] Params { get; private set; } = new int[0];

        protected abstract (string name, int type)[] Columns { get; }

        // One object per column: int, bool, string, DateTime, byte[] (a picture), or null for a blob
        // with no value; a BLOB column's text is its content.
        protected abstract IEnumerable<object[]> Rows();

        // A column's caption (pShort: its short caption): by default its name.
        protected virtual string Caption(int pColumn, bool pShort) => Columns[pColumn].name;

        // The rows of a page, for the maxPage the app gave.
        protected virtual int PageSize(int pMaxPage) => Math.Max(pMaxPage, 1);

        // The regular expression of a filter's value: otLike without a wildcard: the start matches;
        // otEqual: the whole value.
        protected virtual string Pattern(int pOperator, string pValue) => "^" + Regex.Escape(pValue + (pOperator == 12 && !pValue.Contains('*') ? "*" : "")).Replace(@"\*", ".*") + "$";

        // The records after [i maxPage, s ""] (the page's own parameters): the first, read as integers.
        protected virtual (uint, RPCBuffer) Initialize(RPCBuffer pIn)
        {
            if (!pIn.eof)
                Params = Enumerable.Range(0, pIn.fieldCount).Select(i => pIn.fieldAsInt[i]).ToArray();
            return (0x70002002, new RPCBuffer());
        }

        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            RPCBuffer reply = new RPCBuffer();
            switch (pMsg)
            {
                case 0x70002001: // UM_GRID_INITIALIZE [i maxPage, s ""] [params]; ApBaseGridRemote sends no record
                    if (pIn.hasData)
                        _page = pIn.fieldAsInt[0];
                    pIn.next();
                    return Initialize(pIn);
                case 0x70002004: // the columns: [i edit object], then [s caption, i size, i type, i decimals, s mask, i key, i bg, i fg, s short, s name]
                    reply.writeIntField(true, 0);
                    for (int i = 0; i < Columns.Length; i++)
                    {
                        reply.writeStringField(true, Caption(i, false));
                        reply.writeIntField(false, 40);
                        reply.writeIntField(false, Columns[i].type);
                        reply.writeIntField(false, 0);
                        reply.writeStringField(false, "");
                        reply.writeIntField(false, i == 0 ? 0 : -1);
                        reply.writeIntField(false, 0);
                        reply.writeIntField(false, 0);
                        reply.writeStringField(false, Caption(i, true));
                        reply.writeStringField(false, Columns[i].name);
                    }
                    return (0x70002006, reply);
                case 0x70002028: // the row count
                    reply.writeIntField(true, rows().Count);
                    return (0x70002029, reply);
                case 0x7000200E: // requery
                    _rows = null;
                    return (0x7000200F, reply);
                case 0x70002007: // [i dir]: -2 first page, 1 next
                {
                    if (pIn.fieldAsInt[0] == -2)
                        (_rows, _next) = (null, 0);
                    List<object[]> all = rows();
                    if (_next >= all.Count)
                        return (0x7000201D, reply);
                    WriteRows(reply, all.Skip(_next).Take(PageSize(_page)));
                    _next += PageSize(_page);
                    return (0x70002012, reply);
                }
                case 0x7000203F: // filter: [i 0, i column] [i 1, op] [i 2, s value], joined by [i 1, and|or]
                    _filter.Clear();
                    for (pIn.first(); !pIn.eof; pIn.next())
                        if (pIn.fieldCount > 1)
                            _filter.Add(pIn.fieldType[1] == RPCFieldType.dtString ? (pIn.fieldAsInt[0], 0, pIn.fieldAsString[1]) : (pIn.fieldAsInt[0], pIn.fieldAsInt[1], null));
                    (_rows, _next) = (null, 0);
                    return (0x70002015, reply);
                case 0x7000202A: // a blob: [i column, i row, b isFile, (i thumbnail)] -> [value]
                    return (0x7000202B, Blob(pIn));
            }
            return Unknown(pMsg);
        }

        private List<object[]> rows()
        {
            return _rows ??= Rows().Where(matches).ToList();
        }

        // Left to right: column, operator, value make a condition; "or"/"and" join it to what came before.
        private bool matches(object[] pRow)
        {
            bool? result = null;
            int column = 0, op = 0, join = 10, last = -1;
            foreach ((int kind, int number, string text) in _filter)
            {
                if (kind == 0)
                    column = number;
                else if (kind == 1 && last == 2)
                    join = number;
                else if (kind == 1)
                    op = number;
                else
                {
                    bool condition = Regex.IsMatch(Convert.ToString(pRow[column]) ?? "", Pattern(op, text), RegexOptions.IgnoreCase);
                    result = result == null ? condition : join == 11 ? result.Value || condition : result.Value && condition;
                }
                last = kind;
            }
            return result ?? true;
        }

        // [i column, i row] of the rows sent: a blob's content, bytes (none when empty) or text.
        protected RPCBuffer Blob(RPCBuffer pIn)
        {
            RPCBuffer reply = new RPCBuffer();
            object value = rows()[pIn.fieldAsInt[1]][pIn.fieldAsInt[0]];
            if (value is not byte[] bytes)
                reply.writeStringField(true, Convert.ToString(value));
            else if (bytes.Length > 0)
                reply.writeByteArrayField(true, bytes);
            return reply;
        }

        private static void write(RPCBuffer pOut, bool pNewRecord, int pType, object pValue)
        {
            switch (pValue)
            {
                case int i:
                    pOut.writeIntField(pNewRecord, i);
                    break;
                case bool b:
                    pOut.writeBoolField(pNewRecord, b);
                    break;
                case DateTime d when pType == DATE:
                    pOut.writeDateField(pNewRecord, d);
                    break;
                case DateTime d when pType == TIME:
                    pOut.writeTimeField(pNewRecord, d);
                    break;
                case DateTime d:
                    pOut.writeDateTimeField(pNewRecord, d);
                    break;
                case byte[]: // a picture, fetched by itself
                    pOut.writeStringField(pNewRecord, "");
                    break;
                default: // a string, or "null": a blob with no value; a BLOB's text is fetched by itself
                    pOut.writeStringField(pNewRecord, pType != BLOB ? (string)pValue ?? "null" : string.IsNullOrEmpty((string)pValue) ? "null" : "blob_");
                    break;
            }
        }

        // The rows, a record each, as the pages write them (for a message that answers them all).
        protected void WriteRows(RPCBuffer pOut, IEnumerable<object[]> pRows)
        {
            (string name, int type)[] columns = Columns;
            foreach (object[] row in pRows)
                for (int i = 0; i < row.Length; i++)
                    write(pOut, i == 0, columns[i].type, row[i]);
        }

        protected string JobTitle(int pEmployee)
        {
            return Data.Users.FirstOrDefault(u => u.EmployeeId == pEmployee)?.JobTitle ?? "";
        }

        protected IEnumerable<TimesheetEmployee> Team => Data.Timesheet.Employees.Where(e => e.ManagerId == Session.User.EmployeeId);
    }

    // Scopes/Focused: the manager's team, searched by name, job title or employee id.
    public class FocusEmployeeGrid : ServerGrid
    {
        protected override (string name, int type)[] Columns => new[] { ("CON_CdiContratado", INT), ("CON_DssNome", TEXT), ("CAR_D1sCargo", TEXT), ("CON_DsbFoto", BLOB) };

        protected override IEnumerable<object[]> Rows()
        {
            return Team.Select(e => new object[] { e.EmployeeId, e.Name, JobTitle(e.EmployeeId), null });
        }
    }
}
