// Stand-in for what the HR server gives at login (not to be had): the work areas, the menu tree a user
// may open, as WorkAreaRemote loads it (class WorkAreaHierarquiaProvider, the employee context "" and
// the manager context), kept in data.json under "workAreas"; and the company's branding that
// CustomizationService asks for (getCustomerConfigurations), under "customization".
using System.Collections.Generic;
using System.Text.Json;
using Microsoft.AspNetCore.Http;
using PelneRix.Buffer;
using PelneRix.RPCMessages;

namespace BeldaLor.Server
{
    public class ServerWorkArea
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<ServerWorkAreaChild> Children { get; set; } = new List<ServerWorkAreaChild>();
    }

    public class ServerWorkAreaChild
    {
        public int Id { get; set; }
        public string Name { get; set; }
        // Digits only: the client tells a child from the root by field 0 read as a number (≠0).
        public string Hierarchy { get; set; }
        public List<ServerAllowedObject> Objects { get; set; } = new List<ServerAllowedObject>();
    }

    // An object the work area allows (ObjectAllowed): a menu entry, a report, a workflow form.
    public class ServerAllowedObject
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Parameter { get; set; } = "";
        public string ExtraParams { get; set; } = "";
        public bool IsReport { get; set; }
        public bool Hidden { get; set; }
        public int FormWfTransactionId { get; set; }
    }

    public class WorkAreaProvider : ServerClass
    {
        private ServerWorkArea _workArea;

        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            switch (pMsg)
            {
                case ApplicationRPCMessages.AM_INITIALIZE_WORKAREA:
                    return (pMsg, new RPCBuffer());
                case ApplicationRPCMessages.AM_HST_MOUNTBUFFER: // [i -1, i 0, i interfaceWebId]
                    return (ApplicationRPCMessages.AM_HST_BUFFER_ARRIVING, tree(pIn.fieldAsInt[2]));
                case ApplicationRPCMessages.AM_LOAD_WORK_AREA: // [i childId, b reports, b backOffice]
                    return (pMsg, objects(pIn.fieldAsInt[0]));
            }
            return Unknown(pMsg);
        }

        // The root [i 0, s name, i id], then one record per child [s hierarchy, s name, i id].
        private RPCBuffer tree(int pId)
        {
            ServerUser user = Session.User;
            if (pId != user.WebWorkareaId && !(user.IsManager && pId == user.ManagerWorkareaId))
                throw new ServerError("Work area " + pId + " is not granted to " + user.User);
            _workArea = Data.WorkAreas.Find(w => w.Id == pId) ?? throw new ServerError("Unknown work area " + pId);
            RPCBuffer buffer = new RPCBuffer();
            buffer.writeIntField(true, 0);
            buffer.writeStringField(false, _workArea.Name);
            buffer.writeIntField(false, _workArea.Id);
            foreach (ServerWorkAreaChild child in _workArea.Children)
            {
                buffer.writeStringField(true, child.Hierarchy);
                buffer.writeStringField(false, child.Name);
                buffer.writeIntField(false, child.Id);
            }
            return buffer;
        }

        // One record of 18 fields per object; the client reads 1, 2, 6, 8, 13, 15 and 17. The
        // fields it does not read are sent empty.
        private RPCBuffer objects(int pChildId)
        {
            ServerWorkAreaChild child = _workArea?.Children.Find(c => c.Id == pChildId) ?? throw new ServerError("Unknown work area child " + pChildId);
            RPCBuffer buffer = new RPCBuffer();
            foreach (ServerAllowedObject obj in child.Objects)
            {
                buffer.writeIntField(true, child.Id);
                buffer.writeIntField(false, obj.Id);
                buffer.writeStringField(false, obj.Parameter);
                for (int i = 3; i < 6; i++)
                    buffer.writeStringField(false, "");
                buffer.writeStringField(false, obj.Name);
                buffer.writeStringField(false, "");
                buffer.writeStringField(false, obj.ExtraParams);
                for (int i = 9; i < 13; i++)
                    buffer.writeStringField(false, "");
                buffer.writeBoolField(false, obj.IsReport);
                buffer.writeStringField(false, "");
                buffer.writeBoolField(false, obj.Hidden);
                buffer.writeStringField(false, "");
                buffer.writeIntField(false, obj.FormWfTransactionId);
            }
            return buffer;
        }
    }

    // The branding: { fileHash, config: { colors, logos, images, chatbot_config } }.
    public class ServerCustomization
    {
        public string FileHash { get; set; }
        public JsonElement Config { get; set; }

        // GET getCustomerConfigurations?fileHash=: the config when the app's copy is another, nothing
        // when it is this one, fileNotFound when the company has none.
        public static IResult answer(ServerData pData, string fileHash)
        {
            ServerCustomization custom = pData.Customization;
            if (custom == null)
                return Results.Json(new { fileNotFound = true });
            if (custom.FileHash == fileHash)
                return Results.Json(new { });
            return Results.Json(new { fileHash = custom.FileHash, config = custom.Config });
        }
    }
}
