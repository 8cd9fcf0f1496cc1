/*
 * Grid remote that writes its own leading fields into the init buffer; both constructors leave
 * paging control off.
 */
using PelneRix.Client;
using PelneRix.Buffer;

namespace PelneRix.RemoteComponents.DalriNex
{
    public class DalriNexRemote : ApBaseGridRemote
    {
        public DalriNexRemote(IRPCClientService pClient, string pClassname, string pContext) : base(pClient, pClassname, pContext)
        {
        }

        public DalriNexRemote(IRPCClientService pClient, uint pRemoteHandle, string pContext) : base(pClient, pRemoteHandle, pContext)
        {
        }

        /// <summary>
        /// Fields are written in this order: maxPage, an empty string, queryId only when positive,
        /// then whatever onInitBufferBeforeParams handlers append.
        /// </summary>
        protected override void initBufferBeforeParams(RPCBuffer pInitBuffer)
        {
            pInitBuffer.writeIntField(true, maxPage);
            pInitBuffer.writeStringField(false, "");

            if (queryId > 0)
                pInitBuffer.writeIntField(true, queryId);

            onInitBufferBeforeParams?.Invoke(pInitBuffer);
        }

        public event OnInitBufferBeforeParams onInitBufferBeforeParams;
    }
}
