/*
 * Builds two lookup tables when the class is first used, mapping each public uint constant of
 * ApplicationRPCMessages and GlobalRPCMessages from its value to its field name. The uint
 * extension methods then name or classify a message id. toRpcMsg checks the global table first, so
 * an id present in both resolves to the global name, and it returns null when neither table has
 * the id.
 */
using System.Collections.Generic;
using System.Reflection;
using static PelneRix.RPCMessages.ApplicationRPCMessages;
using static PelneRix.RPCMessages.GlobalRPCMessages;

namespace PelneRix.RPCMessages
{
    public static class RPCMessagesHelper
    {
        private static readonly Dictionary<uint, string> APP_MSGS = initMessages(typeof(ApplicationRPCMessages));
        private static readonly Dictionary<uint, string> GLOBAL_MSGS = initMessages(typeof(GlobalRPCMessages));

        public static string toRpcMsg(this uint pMsg)
        {
            return GLOBAL_MSGS.TryGetValue(pMsg, out string rpcMsg) ? rpcMsg
                : APP_MSGS.TryGetValue(pMsg, out rpcMsg) ? rpcMsg
                : null;
        }
        public static bool isGlobalRpcMsg(this uint pMsg)
        {
            return GLOBAL_MSGS.ContainsKey(pMsg);
        }
        public static bool isAppRpcMsg(this uint pMsg)
        {
            return APP_MSGS.ContainsKey(pMsg);
        }
        public static bool isValidRpcMsg(this uint pMsg)
        {
            return pMsg.isGlobalRpcMsg() || pMsg.isAppRpcMsg();
        }

        private static Dictionary<uint, string> initMessages(System.Type pType)
        {
            //map ids to name
            var rpcMsgs = new Dictionary<uint, string>();
            //iterate all public const fields
            foreach (FieldInfo fi in pType.GetFields(BindingFlags.Public | BindingFlags.Static))
                if ((fi.IsLiteral && !fi.IsInitOnly) && fi.FieldType == typeof(uint))
                    //add value and name to return map
                    rpcMsgs.Add((uint)fi.GetRawConstantValue(), fi.Name);
            return rpcMsgs;
        }
    }
}
