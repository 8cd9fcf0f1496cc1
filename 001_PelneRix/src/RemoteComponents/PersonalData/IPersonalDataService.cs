/*
 * Declares a personal data request component that, like the medical certificate one, does not
 * extend the base contract. It holds an RPC client and a provider, a balance-detail list and a
 * settable workflow form id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents.PersonalData
{
    using Buffer;
    using Client;
    using ApProvider;

    public interface IPersonalDataService
    {
        IRPCClientService client { get; }
        IApProviderService provider { get; }
        bool useCentralWaitingForApproval { get;  }
        List<BalanceItemDetail> balanceDaysInfo { get; }
        int workflowFormId { get; set; }


        Task<(bool result, string message)> initialize();
        /// <summary>
        /// Here startInsertState is synchronous and returns nothing.
        /// </summary>
        void startInsertState();
        RPCBuffer getHeaderInfo();
        RPCRecord getCurrentRecord();
        Task<(bool result, string message)> terminate();
        Task<(bool result, string message)> sendRequest();
    }
}
