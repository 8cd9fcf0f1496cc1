// Stand-in for the HR server's generic form providers (not to be had): the ApProviderRemote protocol
// (PROTOCOL.md §4.2) for any provider that data.json defines under "providers": its fields and
// transactions, and rows that setParams' values select. A class that needs messages of its own
// derives from ProviderClass.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using PelneRix.Buffer;
using PelneRix.RPCMessages;

namespace BeldaLor.Server
{
    public class ProviderField
    {
        public string Name { get; set; }
        public int Id { get; set; }
        public string Caption { get; set; }
        public int GroupId { get; set; }
        public string GroupCaption { get; set; }
        // Tallario type: 1-3 int, 8 float, 9 string, 10 date, 11 time, 12 bool, 16 date and time...
        public int Type { get; set; }
        public int Size { get; set; }
        public int Decimals { get; set; }
        public bool Required { get; set; }
        public bool ReadOnly { get; set; }
        public string Lookup { get; set; } = "";
        // Position among the keys; -1: not a key.
        public int Key { get; set; } = -1;
    }

    public class ProviderTransaction
    {
        public string Caption { get; set; }
        public uint Id { get; set; }
        // TransactionType: 0 locate, 1 insert, 2 update, 3 delete.
        public int Type { get; set; }
    }

    public class ProviderDefinition
    {
        public List<ProviderField> Fields { get; set; } = new List<ProviderField>();
        public List<ProviderTransaction> Transactions { get; set; } = new List<ProviderTransaction>();
        // Row values that setParams' values select on, in order (a 0 selects any).
        public List<string> Params { get; set; } = new List<string>();
        // Field values, a lookup's description under NAME_DESCRIPTION, and whatever else the class keeps.
        public List<Dictionary<string, object>> Rows { get; set; } = new List<Dictionary<string, object>>();
        // Texts and settings a derived class reads.
        public Dictionary<string, object> Settings { get; set; } = new Dictionary<string, object>();

        // JSON values become int, double, string, bool or null.
        public void Normalize()
        {
            foreach (Dictionary<string, object> row in Rows)
                foreach (string name in row.Keys.ToList())
                    row[name] = Plain(row[name]);
            foreach (string name in Settings.Keys.ToList())
                Settings[name] = Plain(Settings[name]);
        }

        private static object Plain(object pValue)
        {
            if (!(pValue is JsonElement e))
                return pValue;
            switch (e.ValueKind)
            {
                case JsonValueKind.Number: return e.TryGetInt32(out int i) ? (object)i : e.GetDouble();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Array: return e.EnumerateArray().Select(x => Plain(x)).ToList();
                default: return null;
            }
        }
    }

    public class ProviderClass : ServerClass
    {
        private const uint INIT_DONE = 25; // RPCClientConsts.RPC_EXECUTE_COMPLETE
        private readonly List<object> _params = new List<object>();
        private int _position = -1;

        protected virtual ProviderDefinition Definition => Data.Providers.TryGetValue(Name, out ProviderDefinition d) ? d : throw new ServerError("No provider " + Name + " in data.json");
        protected Dictionary<string, object> Current => _position >= 0 && _position < selected().Count ? selected()[_position] : null;

        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            RPCBuffer reply = new RPCBuffer();
            switch (pMsg)
            {
                case GlobalRPCMessages.UM_RPC_INITIALIZE:
                    return (INIT_DONE, reply);
                case GlobalRPCMessages.UM_TABLE_UPPER_CASE_ONLY:
                    reply.writeBoolField(true, false);
                    return (pMsg, reply);
                case GlobalRPCMessages.UM_TABLE_GET_HEADER_LITERALS:
                    foreach (ProviderField f in Definition.Fields)
                    {
                        reply.writeStringField(true, f.Caption);
                        reply.writeIntField(false, f.Id);
                        reply.writeIntField(false, f.GroupId);
                        reply.writeStringField(false, f.GroupCaption ?? "");
                        reply.writeBoolField(false, f.Required);
                        reply.writeStringField(false, f.Name);
                    }
                    return (GlobalRPCMessages.UM_TABLE_HEADER_LITERALS, reply);
                case GlobalRPCMessages.UM_TABLE_GET_HEADER_DATATYPES:
                    foreach (ProviderField f in Definition.Fields)
                    {
                        // [i type, s mask, i size, s lookup, i key, i lang, b readOnly, s help, -, -, -, -, s hint, -, default, ..., i decimals, default on update]
                        reply.writeIntField(true, f.Type);
                        reply.writeStringField(false, "");
                        reply.writeIntField(false, f.Size);
                        reply.writeStringField(false, f.Lookup ?? "");
                        reply.writeIntField(false, f.Key);
                        reply.writeIntField(false, 0);
                        reply.writeBoolField(false, f.ReadOnly);
                        for (int i = 7; i < 19; i++)
                            reply.writeStringField(false, "");
                        reply.writeIntField(false, f.Decimals);
                        reply.writeStringField(false, "");
                    }
                    return (GlobalRPCMessages.UM_TABLE_HEADER_DATATYPES, reply);
                case GlobalRPCMessages.UM_GET_TRANSACTIONS:
                    foreach (ProviderTransaction t in Definition.Transactions)
                    {
                        reply.writeStringField(true, t.Caption);
                        reply.writeIntField(false, 4); // taDefault
                        reply.writeCardinalField(false, t.Id);
                        reply.writeIntField(false, t.Type);
                        reply.writeBoolField(false, true);
                        reply.writeBoolField(false, false);
                        reply.writeIntField(false, t.Type);
                        reply.writeIntField(false, 0);
                        reply.writeIntField(false, 0);
                        reply.writeBoolField(false, false);
                        reply.writeStringField(false, t.Caption);
                        new RPCBuffer().saveToStream(reply.appendBlobField(false)); // no parameters
                        reply.writeStringField(false, "");
                        reply.writeBoolField(false, false);
                    }
                    return (GlobalRPCMessages.UM_TRANSACTION_EXECUTE_OK, reply);
                case GlobalRPCMessages.UM_GET_LANGUAGELIST: // not multilingual
                case GlobalRPCMessages.UM_LOOKUP_PARAMS: // lookups take no parameters
                    return (pMsg, reply);
                case GlobalRPCMessages.UM_TABLE_GET_RELATIONED_FIELD: // no relation fields
                    return (GlobalRPCMessages.UM_TABLE_RELATIONED_FIELD, reply);
                case GlobalRPCMessages.UM_GET_PERMISSION_ALL_NULLS:
                    reply.writeBoolField(true, false);
                    return (pMsg, reply);
                case GlobalRPCMessages.UM_TABLE_SET_PARAMS: // [values...]
                    _params.Clear();
                    for (int i = 0; i < pIn.fieldCount; i++)
                        _params.Add(pIn.fieldAsVariant[i]);
                    _position = -1;
                    return (GlobalRPCMessages.UM_TABLE_SET_PARAMS_OK, reply);
                case GlobalRPCMessages.UM_GET_WARNING_MESSAGES:
                    reply.writeStringField(true, "");
                    return (pMsg, reply);
            }
            ProviderTransaction transaction = Definition.Transactions.Find(t => t.Id == pMsg);
            switch (transaction?.Type)
            {
                case 0: return fetch(pIn);
                case 1: return insert(pIn);
                case 2: return update(pIn);
                case 3: return delete(pIn);
            }
            return Unknown(pMsg);
        }

        // A field's error, or null when the row may be kept; the row is a copy, changed as the class needs.
        protected virtual string Validate(Dictionary<string, object> pRow)
        {
            ProviderField empty = Definition.Fields.Find(f => f.Required && isEmpty(pRow.GetValueOrDefault(f.Name)));
            return empty == null ? null : string.Format("{0} is required.", empty.Caption);
        }

        protected static bool isEmpty(object pValue)
        {
            return pValue == null || pValue is string s && s.Length == 0;
        }

        protected virtual List<Dictionary<string, object>> selected()
        {
            return Definition.Rows.FindAll(row =>
            {
                for (int i = 0; i < _params.Count && i < Definition.Params.Count; i++)
                    if (!(_params[i] is int p && p == 0) && !Equals(value(Definition.Params[i], row.GetValueOrDefault(Definition.Params[i])), value(Definition.Params[i], _params[i])))
                        return false;
                return true;
            });
        }

        // R0[i entry] R1[i direction] or R0[keys...] -> 0x70001004 R0[the row] or 0x70001005 (none).
        private (uint, RPCBuffer) fetch(RPCBuffer pIn)
        {
            List<Dictionary<string, object>> rows = selected();
            if (pIn.recordCount == 2)
            {
                pIn.next();
                switch (pIn.fieldAsInt[0])
                {
                    case 0: _position = 0; break;
                    case 1: _position++; break;
                    case -1: _position--; break;
                    case 9: _position = rows.Count - 1; break;
                }
            }
            else
                _position = rows.FindIndex(row => keysMatch(row, pIn));
            if (_position < 0 || _position >= rows.Count)
                return (GlobalRPCMessages.UM_TABLE_REGISTER_ERROR, new RPCBuffer());
            RPCBuffer reply = new RPCBuffer();
            reply.appendRecord();
            foreach (ProviderField f in Definition.Fields)
            {
                write(reply, f.Type, rows[_position].GetValueOrDefault(f.Name));
                if (!string.IsNullOrEmpty(f.Lookup))
                    reply.writeStringField(false, rows[_position].GetValueOrDefault(f.Name + "_DESCRIPTION") as string ?? "");
            }
            return (GlobalRPCMessages.UM_TABLE_REGISTER, reply);
        }

        // R0[i entry, i emp, ...] R1[keys] R*[value, i headerIdx, ...] -> 0x7000100B R0[keys] or 0x7000100E R0[s error].
        private (uint, RPCBuffer) update(RPCBuffer pIn)
        {
            pIn.next();
            Dictionary<string, object> row = Definition.Rows.Find(r => keysMatch(r, pIn));
            if (row == null)
                return (GlobalRPCMessages.UM_TABLE_REGISTER_NOT_EXISTS, new RPCBuffer());
            Dictionary<string, object> changed = new Dictionary<string, object>(row);
            for (pIn.next(); !pIn.eof; pIn.next())
                if (pIn.fieldAsInt[1] < Definition.Fields.Count && pIn.fieldAsInt[0] != 999999)
                    changed[Definition.Fields[pIn.fieldAsInt[1]].Name] = read(pIn, 0, Definition.Fields[pIn.fieldAsInt[1]].Type);
            return post(row, changed, GlobalRPCMessages.UM_TABLE_UPDATE_RECORD_SUCCESS, GlobalRPCMessages.UM_TABLE_UPDATE_RECORD_ERROR);
        }

        // R0[i -1, i emp, ...] then per field R[value], optional R[s "fieldsIndex", ...] -> 0x7000100A R0[keys] or 0x7000100D R0[s error].
        private (uint, RPCBuffer) insert(RPCBuffer pIn)
        {
            Dictionary<string, object> row = new Dictionary<string, object>();
            for (int i = 0; i < Definition.Params.Count && i < _params.Count; i++)
                row[Definition.Params[i]] = _params[i];
            pIn.next();
            foreach (ProviderField f in Definition.Fields)
            {
                row[f.Name] = read(pIn, 0, f.Type);
                // A new row's integer key is the next free number.
                if (f.Key >= 0 && row[f.Name] is int k && k <= 0)
                    row[f.Name] = Definition.Rows.Select(r => r.GetValueOrDefault(f.Name) is int n ? n : 0).DefaultIfEmpty(0).Max() + 1;
                pIn.next();
            }
            return post(null, row, GlobalRPCMessages.UM_TABLE_INSERT_RECORD_SUCCESS, GlobalRPCMessages.UM_TABLE_INSERT_RECORD_ERROR);
        }

        // R0[i entry, i emp] R1[keys] -> 0x70001009 or 0x7000100F (not found).
        private (uint, RPCBuffer) delete(RPCBuffer pIn)
        {
            pIn.next();
            int index = Definition.Rows.FindIndex(r => keysMatch(r, pIn));
            if (index < 0)
                return (GlobalRPCMessages.UM_TABLE_REGISTER_NOT_EXISTS, new RPCBuffer());
            Definition.Rows.RemoveAt(index);
            return (GlobalRPCMessages.UM_TABLE_DELETE_RECORD_SUCCESS, new RPCBuffer());
        }

        private (uint, RPCBuffer) post(Dictionary<string, object> pOld, Dictionary<string, object> pNew, uint pOk, uint pFailed)
        {
            RPCBuffer reply = new RPCBuffer();
            string error = Validate(pNew);
            if (error != null)
            {
                reply.writeStringField(true, error);
                return (pFailed, reply);
            }
            if (pOld == null)
                Definition.Rows.Add(pNew);
            else
                Definition.Rows[Definition.Rows.IndexOf(pOld)] = pNew;
            reply.appendRecord();
            foreach (ProviderField f in keyFields())
                write(reply, f.Type, pNew.GetValueOrDefault(f.Name));
            return (pOk, reply);
        }

        private List<ProviderField> keyFields()
        {
            return Definition.Fields.Where(f => f.Key >= 0).OrderBy(f => f.Key).ToList();
        }

        private bool keysMatch(Dictionary<string, object> pRow, RPCBuffer pKeys)
        {
            List<ProviderField> keys = keyFields();
            for (int i = 0; i < keys.Count; i++)
                if (i >= pKeys.fieldCount || !Equals(value(keys[i].Name, pRow.GetValueOrDefault(keys[i].Name)), value(keys[i].Name, read(pKeys, i, keys[i].Type))))
                    return false;
            return true;
        }

        // A value in the form rows keep, for comparing: numbers as double, dates as DateTime.
        private object value(string pName, object pValue)
        {
            ProviderField f = Definition.Fields.Find(x => x.Name == pName);
            if (pValue == null)
                return null;
            if (f != null && isDate(f.Type))
                return date(pValue);
            return pValue is string || pValue is bool ? pValue : Convert.ToDouble(pValue, CultureInfo.InvariantCulture);
        }

        private static bool isDate(int pType) => pType == 10 || pType == 11 || pType == 16;

        protected static DateTime? date(object pValue)
        {
            if (pValue is DateTime d)
                return d.ToOADate() > 0 ? d : (DateTime?)null;
            return pValue is string s && s.Length > 0 ? DateTime.Parse(s, CultureInfo.InvariantCulture) : (DateTime?)null;
        }

        protected static object read(RPCBuffer pIn, int pIndex, int pType)
        {
            if (pIndex >= pIn.fieldCount)
                return null;
            switch (pType)
            {
                case 1: case 2: case 3: case 4: case 5: case 6: case 7: return pIn.fieldAsInt[pIndex];
                case 8: case 19: return pIn.fieldAsFloat[pIndex];
                case 10: case 11: case 16: return date(pIn.fieldAsDateTime[pIndex]);
                case 12: return pIn.fieldAsBool[pIndex];
                case 13: case 14: case 18: return pIn.fieldAsByteArray[pIndex];
                default: return pIn.fieldAsString[pIndex];
            }
        }

        protected static void write(RPCBuffer pOut, int pType, object pValue)
        {
            switch (pType)
            {
                case 1: case 2: case 3: case 4: case 5: case 6: case 7: pOut.writeIntField(false, Convert.ToInt32(pValue ?? 0, CultureInfo.InvariantCulture)); break;
                case 8: case 19: pOut.writeFloatField(false, Convert.ToDouble(pValue ?? 0, CultureInfo.InvariantCulture)); break;
                case 10: pOut.writeDateField(false, date(pValue) ?? DateTime.MinValue); break;
                case 11: pOut.writeTimeField(false, date(pValue) ?? DateTime.MinValue); break;
                case 16: pOut.writeDateTimeField(false, date(pValue) ?? DateTime.MinValue); break;
                case 12: pOut.writeBoolField(false, pValue is bool b && b); break;
                case 13: case 14: case 18: pOut.writeByteArrayField(false, pValue as byte[] ?? new byte[0]); break;
                default: pOut.writeStringField(false, pValue?.ToString() ?? ""); break;
            }
        }
    }
}
