// Stand-in for the HR server's workflow classes (not to be had): the grid of the requests waiting
// for the user (PendenciasWFMobileGrid), with their transactions and the decisions taken on them,
// and the workflow inspector (WorkFlowInspectorWithoutCheckAccessProvider), the generic provider
// (ProviderClasses.cs) over one form's requests, which shows a request and starts a new one. Over
// data.json's "workflow": the forms (a provider definition each; its rows are the requests), the
// transactions a step offers, and each employee's approver. The requests' attachments are listed
// and fetched through the web actions WFAttachments and GetTmpFile (WorkflowAttachments).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using PelneRix.Buffer;

namespace BeldaLor.Server
{
    public class WorkflowForm
    {
        public int Id { get; set; }
        public string Caption { get; set; }
        // Its requests take attachments (the inspector lists them).
        public bool Attachments { get; set; }
        // The form's fields and its locate and insert transactions; the rows are its requests:
        // the field values, and requester, status, decision, remarks, decidedBy, decidedOn.
        public ProviderDefinition Provider { get; set; } = new ProviderDefinition();
    }

    public class WorkflowTransaction
    {
        public int Id { get; set; }
        public string Caption { get; set; }
        // WorkflowTransactionType: 1 approval, 2 rejection...
        public int Type { get; set; }
        public bool NoRemarks { get; set; }
        public bool RemarksRequired { get; set; }
        // The request's status once the transaction is executed.
        public string Status { get; set; }
    }

    public class WorkflowData
    {
        public List<WorkflowForm> Forms { get; set; } = new List<WorkflowForm>();
        public List<WorkflowTransaction> Transactions { get; set; } = new List<WorkflowTransaction>();
        // Employee id -> the employee id of who approves the employee's requests.
        public Dictionary<string, int> Approvers { get; set; } = new Dictionary<string, int>();
        public List<WorkflowAttachment> Attachments { get; set; } = new List<WorkflowAttachment>();

        public const string ENTRY = "LWF_CdiLancamentoWF";
        public const string PENDING = "pending";

        public IEnumerable<(WorkflowForm form, Dictionary<string, object> row)> Entries() =>
            Forms.SelectMany(f => f.Provider.Rows.Select(r => (f, r)));

        public (WorkflowForm form, Dictionary<string, object> row) Entry(int pId) =>
            Entries().FirstOrDefault(e => Convert.ToInt32(e.row[ENTRY]) == pId);

        public int Approver(object pRequester) =>
            Approvers.TryGetValue(Convert.ToString(pRequester, CultureInfo.InvariantCulture), out int a) ? a : 0;
    }

    // A file attached to a request: a PDF of its lines, titled with its description.
    public class WorkflowAttachment
    {
        public int Entry { get; set; }
        public int Key { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int Type { get; set; }
        public DateTime Date { get; set; }
        public string DocType { get; set; }
        public List<string> Lines { get; set; } = new List<string>();
    }

    // The requests waiting for the session's user, a page at a time (PROTOCOL.md §4.1, ServerGrid), newest first.
    public class PendingWorkflowGrid : ServerGrid
    {
        protected override (string name, int type)[] Columns => new[]
        {
            (WorkflowData.ENTRY, INT), ("FWF_CdiFormularioWF", INT), ("FWF_D1SFORMULARIOWF", TEXT),
            ("LWF_DssReferencia", TEXT), ("LWF_DtdEtapaWorkflow", DATETIME)
        };

        private WorkflowData Workflow => Data.Workflow;

        // What the list's search box holds: the form, the reference or the request number begins with it.
        private string _filter = "";

        private string reference(Dictionary<string, object> pRow) => Data.Users.Find(u => Equals(u.EmployeeId, pRow.GetValueOrDefault("requester")))?.FullName ?? "";

        private IEnumerable<(WorkflowForm form, Dictionary<string, object> row)> entries() =>
            Workflow.Entries().Where(e => Equals(e.row.GetValueOrDefault("status"), WorkflowData.PENDING)
                && Workflow.Approver(e.row.GetValueOrDefault("requester")) == Session.User.EmployeeId)
                .OrderByDescending(e => Convert.ToInt32(e.row[WorkflowData.ENTRY]));

        protected override IEnumerable<object[]> Rows()
        {
            return entries().Where(e => new[] { e.form.Caption, reference(e.row), Convert.ToString(e.row[WorkflowData.ENTRY]) }.Any(t => t.StartsWith(_filter, StringComparison.CurrentCultureIgnoreCase)))
                .Select(e => new object[] { Convert.ToInt32(e.row[WorkflowData.ENTRY]), e.form.Id, e.form.Caption, reference(e.row),
                    DateTime.Parse(Convert.ToString(e.row["LWF_DtdEtapaWorkflow"]), CultureInfo.InvariantCulture) });
        }

        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            RPCBuffer answer = new RPCBuffer();
            switch (pMsg)
            {
                case 0x70002001 when pIn.fieldCount == 0: // UM_GRID_INITIALIZE [] before a transaction: the grid stays as it is
                    return (0x70002002, answer);
                case 0x7000203F: // filter: records [i tag, value], tag 2 the value searched for (PendingRequests.searchTextTyped); none: no filter
                    _filter = "";
                    for (pIn.first(); !pIn.eof; pIn.next())
                        if (pIn.fieldCount > 1 && pIn.fieldAsInt[0] == 2 && _filter.Length == 0)
                            _filter = pIn.fieldAsString[1].TrimEnd('*');
                    return base.Exec(pMsg, new RPCBuffer()); // ServerGrid's own filter stays empty
                case 0x70001020: // [i entry] -> 0x70001021 R*[i trxId, s caption, b noRemarks, -, b remarksRequired, i type]
                    pending(pIn.fieldAsInt[0]);
                    foreach (WorkflowTransaction t in Workflow.Transactions)
                    {
                        answer.writeIntField(true, t.Id);
                        answer.writeStringField(false, t.Caption);
                        answer.writeBoolField(false, t.NoRemarks);
                        answer.writeIntField(false, 0);
                        answer.writeBoolField(false, t.RemarksRequired);
                        answer.writeIntField(false, t.Type);
                    }
                    return (0x70001021, answer);
                case 0x71037005: // [i entry, i trxId, s remarks, s signature]: the decision is kept
                {
                    Dictionary<string, object> row = pending(pIn.fieldAsInt[0]);
                    WorkflowTransaction t = Workflow.Transactions.Find(x => x.Id == pIn.fieldAsInt[1]) ?? throw new ServerError("No workflow transaction " + pIn.fieldAsInt[1]);
                    string remarks = pIn.fieldAsString[2];
                    if (t.RemarksRequired && string.IsNullOrWhiteSpace(remarks))
                        throw new ServerError("Remarks are required for " + t.Caption);
                    row["status"] = t.Status;
                    row["decision"] = t.Caption;
                    row["remarks"] = remarks;
                    row["decidedBy"] = Session.User.User;
                    row["decidedOn"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                    return (pMsg, answer);
                }
            }
            return base.Exec(pMsg, pIn);
        }

        // A request waiting for the session's user.
        private Dictionary<string, object> pending(int pEntry)
        {
            var entry = entries().FirstOrDefault(e => Convert.ToInt32(e.row[WorkflowData.ENTRY]) == pEntry);
            return entry.row ?? throw new ServerError("Request " + pEntry + " is not waiting for you.");
        }
    }

    // One form's requests through the generic provider: the request the inspector was opened on
    // (its fields read-only), or a new one the wizard sends, which then waits for the requester's
    // approver.
    public class WorkflowInspector : ProviderClass
    {
        private WorkflowForm _form;
        private int _entry;

        // The request the inspector was opened on, whose attachments the web actions list.
        public int Entry => _entry;

        protected override ProviderDefinition Definition => (_form ?? throw new ServerError("No workflow form opened")).Provider;

        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            RPCBuffer reply = new RPCBuffer();
            switch (pMsg)
            {
                case 0x70000000: // UM_RPC_INITIALIZE R0[i wfParentId, i wfFormId]...
                    _form = Data.Workflow.Forms.Find(f => f.Id == pIn.fieldAsInt[1]) ?? throw new ServerError("No workflow form " + pIn.fieldAsInt[1]);
                    break;
                case 0x70001024: // the form's base field -> R0[i baseFieldIdx, -, -, -, s emptyMsg, -, -, b autoHelp, i summaryRpt, i refFieldId]
                    reply.writeIntField(true, 0);
                    for (int i = 1; i < 7; i++)
                        reply.writeStringField(false, "");
                    reply.writeBoolField(false, false);
                    reply.writeIntField(false, 0);
                    reply.writeIntField(false, 0);
                    return (pMsg, reply);
                case 0x71037295: // [i entry] -> R0[b isVacation, i×5]
                    _entry = pIn.fieldAsInt[0];
                    reply.writeBoolField(true, false);
                    for (int i = 0; i < 5; i++)
                        reply.writeIntField(false, 0);
                    return (pMsg, reply);
                case 0x70001026: // ([i entry] or [i step]) -> R0[b overridden, b canInsert, b canUpdate, b canDelete, -, b checkOnInsert]
                    reply.writeBoolField(true, false);
                    reply.writeBoolField(false, _entry <= 0);
                    reply.writeBoolField(false, false);
                    reply.writeBoolField(false, false);
                    reply.writeBoolField(false, false);
                    reply.writeBoolField(false, false);
                    return (pMsg, reply);
                case 0x70001022: // [b hideReadOnly, b canUpload, i operation|step] -> 0x70001023, per field [b visible, b readOnly, b conditioner, -, b hidden]
                    foreach (ProviderField f in Definition.Fields)
                    {
                        reply.writeBoolField(true, !f.Name.StartsWith("LWF_"));
                        reply.writeBoolField(false, f.ReadOnly || _entry > 0);
                        reply.writeBoolField(false, false);
                        reply.writeIntField(false, 0);
                        reply.writeBoolField(false, false);
                    }
                    // Named flags after the fields: the form and its step take attachments.
                    foreach (string flag in new[] { "FPermiteAnexos", "PermiteAnexoEtapa" })
                    {
                        reply.writeBoolField(true, _form.Attachments);
                        reply.writeStringField(false, flag);
                    }
                    return (0x70001023, reply);
                case 0x70007008: // [i formId] -> the child forms: none
                    return (pMsg, reply);
                case 0x7103729D: // [i entry] -> 0x7103729E R0[s scopeClass]: no scope to choose
                    reply.writeStringField(true, "");
                    return (0x7103729E, reply);
                case 0x70001043: // pre-consistency: R0[i -1, i emp, c trx, ...], then per field R[value, b null] -> per field R[value, b unchanged]
                    pIn.first();
                    for (int i = 0; i < Definition.Fields.Count; i++)
                    {
                        pIn.next();
                        reply.writeFieldFromBuffer(true, pIn, 0);
                        reply.writeBoolField(false, true);
                    }
                    return (pMsg, reply);
                case 0x70001056: // the pre-consistency's values back -> the values the server changed: none
                    return (pMsg, pIn);
            }
            return base.Exec(pMsg, pIn);
        }

        // The request the inspector shows, or the session user's own requests once a new one is sent.
        protected override List<Dictionary<string, object>> selected()
        {
            return Definition.Rows.FindAll(r => _entry > 0 ? Convert.ToInt32(r[WorkflowData.ENTRY]) == _entry : Equals(r.GetValueOrDefault("requester"), Session.User.EmployeeId));
        }

        protected override string Validate(Dictionary<string, object> pRow)
        {
            string error = base.Validate(pRow);
            if (error != null || pRow.ContainsKey("status"))
                return error;
            pRow[WorkflowData.ENTRY] = Data.Workflow.Entries().Select(e => Convert.ToInt32(e.row[WorkflowData.ENTRY])).DefaultIfEmpty(0).Max() + 1;
            pRow["LWF_CdiEtapaWorkflow"] = 1;
            pRow["LWF_DtdEtapaWorkflow"] = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            pRow["requester"] = Session.User.EmployeeId;
            pRow["status"] = WorkflowData.PENDING;
            return null;
        }
    }

    // The web actions over the attachments of the request an inspector shows (the JSON RPCClientWeb
    // posts): WFAttachments lists them (operation getfiles) or makes one a temporary file (downloadfile),
    // whose bytes GetTmpFile then answers.
    public static class WorkflowAttachments
    {
        public static async Task<IResult> Answer(ServerHost pServer, HttpRequest pRequest)
        {
            Session session = pServer.find(pRequest);
            Dictionary<string, string> input = await JsonSerializer.DeserializeAsync<Dictionary<string, string>>(pRequest.Body);
            lock (pServer.Data)
            {
                if (session == null || !session.Transactions.TryGetValue(uint.Parse(input["hwd"]), out ServerClass c) || !(c is WorkflowInspector inspector))
                    return Results.Text("No workflow inspector " + input.GetValueOrDefault("hwd"), statusCode: 400);
                List<WorkflowAttachment> files = pServer.Data.Workflow.Attachments.FindAll(a => a.Entry == inspector.Entry);
                switch (input["operation"])
                {
                    case "getfiles": // -> files: [name, description, type, key as text, -, date, -, document type]
                        return Results.Json(new { files = files.Select(a => new object[] { a.Name, a.Description, a.Type, a.Key.ToString(CultureInfo.InvariantCulture), null, a.Date, null, a.DocType }) });
                    case "downloadfile": // [pk] -> file: the temporary file's link
                        WorkflowAttachment file = files.Find(a => a.Key.ToString(CultureInfo.InvariantCulture) == input["pk"]);
                        if (file == null)
                            return Results.Text("No attachment " + input["pk"] + " on request " + inspector.Entry, statusCode: 404);
                        string key = Guid.NewGuid().ToString("N");
                        session.TmpFiles[key] = ReportFiles.Pdf(file.Lines, file.Description);
                        return Results.Json(new { file = "GetTmpFile?f=" + key + "&fn=" + Uri.EscapeDataString(file.Name) });
                }
                return Results.Text("Unknown operation " + input["operation"], statusCode: 400);
            }
        }

        // [f key, k, d, ft, fn] -> the temporary file's bytes.
        public static async Task<IResult> TmpFile(ServerHost pServer, HttpRequest pRequest)
        {
            Session session = pServer.find(pRequest);
            Dictionary<string, string> input = await JsonSerializer.DeserializeAsync<Dictionary<string, string>>(pRequest.Body);
            if (session == null || !session.TmpFiles.TryGetValue(input["f"], out byte[] bytes))
                return Results.Text("No temporary file " + input["f"], statusCode: 404);
            return Results.Bytes(bytes, "application/pdf", input["fn"]);
        }
    }
}
