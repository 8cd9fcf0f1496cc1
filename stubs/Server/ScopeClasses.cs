// Stand-in for the HR server's grids (not to be had): the generic grid that ApBaseGridRemote and
// DalriNexRemote page through (columns, rows by page, count, filter), and the manager's scope grid
// FocusEmployeeByIDMobileGrid (Scopes/Focused: the team whose page the manager opens), over the
// employees of data.json's "timesheet" whose managerId is the user's employee id.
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
        protected const int INT = 3, TEXT = 9, BOOL = 12, BLOB = 13, DATETIME = 16;
        private int _page = 10, _next;
        private List<object[]> _rows;
        private readonly List<(int kind, int number, string text)> _filter = new List<(int, int, string)>();

        // The record the page adds after [i maxPage, s ""] (its own parameters), read as integers.
        protected int[] Params { get; private set; } = new int[0];

        protected abstract (string name, int type)[] Columns { get; }

        // One object per column: int, bool, string, DateTime, or null for a blob with no value.
        protected abstract IEnumerable<object[]> Rows();

        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            RPCBuffer reply = new RPCBuffer();
            switch (pMsg)
            {
                case 0x70002001: // UM_GRID_INITIALIZE [i maxPage, s ""] [params]
                    _page = pIn.fieldAsInt[0];
                    pIn.next();
                    if (!pIn.eof)
                        Params = Enumerable.Range(0, pIn.fieldCount).Select(i => pIn.fieldAsInt[i]).ToArray();
                    return (0x70002002, reply);
                case 0x70002004: // the columns: [i edit object], then [s caption, i size, i type, i decimals, s mask, i key, i bg, i fg, s short, s name]
                    reply.writeIntField(true, 0);
                    for (int i = 0; i < Columns.Length; i++)
                    {
                        reply.writeStringField(true, Columns[i].name);
                        reply.writeIntField(false, 40);
                        reply.writeIntField(false, Columns[i].type);
                        reply.writeIntField(false, 0);
                        reply.writeStringField(false, "");
                        reply.writeIntField(false, i == 0 ? 0 : -1);
                        reply.writeIntField(false, 0);
                        reply.writeIntField(false, 0);
                        reply.writeStringField(false, Columns[i].name);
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
                    foreach (object[] row in all.Skip(_next).Take(Math.Max(_page, 1)))
                        for (int i = 0; i < row.Length; i++)
                            write(reply, i == 0, row[i]);
                    _next += Math.Max(_page, 1);
                    return (0x70002012, reply);
                }
                case 0x7000203F: // filter: [i 0, i column] [i 1, op] [i 2, s value], joined by [i 1, and|or]
                    _filter.Clear();
                    for (pIn.first(); !pIn.eof; pIn.next())
                        if (pIn.fieldCount > 1)
                            _filter.Add(pIn.fieldType[1] == RPCFieldType.dtString ? (pIn.fieldAsInt[0], 0, pIn.fieldAsString[1]) : (pIn.fieldAsInt[0], pIn.fieldAsInt[1], null));
                    (_rows, _next) = (null, 0);
                    return (0x70002015, reply);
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
                    // otLike without a wildcard: the start matches; otEqual: the whole value.
                    string pattern = text + (op == 12 && !text.Contains('*') ? "*" : "");
                    bool condition = Regex.IsMatch(Convert.ToString(pRow[column]) ?? "", "^" + Regex.Escape(pattern).Replace(@"\*", ".*") + "$", RegexOptions.IgnoreCase);
                    result = result == null ? condition : join == 11 ? result.Value || condition : result.Value && condition;
                }
                last = kind;
            }
            return result ?? true;
        }

        private static void write(RPCBuffer pOut, bool pNewRecord, object pValue)
        {
            switch (pValue)
            {
                case int i:
                    pOut.writeIntField(pNewRecord, i);
                    break;
                case DateTime d:
                    pOut.writeDateTimeField(pNewRecord, d);
                    break;
                case bool b:
                    pOut.writeBoolField(pNewRecord, b);
                    break;
                default: // a string, or "null": a blob with no value
                    pOut.writeStringField(pNewRecord, (string)pValue ?? "null");
                    break;
            }
        }

        // The rows, a record each, as the pages write them (for a message that answers them all).
        protected static void WriteRows(RPCBuffer pOut, IEnumerable<object[]> pRows)
        {
            foreach (object[] row in pRows)
                for (int i = 0; i < row.Length; i++)
                    write(pOut, i == 0, row[i]);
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
