/*
 * Declares the contract for a vacation request service, along with the enum of period statuses it
 * works with. The service exposes an RPC client, an ApProvider, period counters and limits, and
 * lists of status periods and balance details. Its async operations, from initialize and
 * setRestPeriod through balance and period queries to terminate and sendRequest, each return a
 * success flag with an error message.
 */
using PelneRix.Buffer;
using PelneRix.Client;
using PelneRix.RemoteComponents.ApProvider;
using PelneRix.Utils;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents.VacationRequest
{
  /// <summary>
  /// Period states numbered from zero in declaration order, so vpsUnknown is 0 and vpsScheduledAuto
  /// is 5.
  /// </summary>
  public enum VacationPeriodStatus
  { 
    vpsUnknown 
    ,vpsPendingSchedule // Pre-agendado
    ,vpsScheduled // Agendado
    ,vpsTaken // Gozado
    ,vpsWaitingApproval // Aguardando aprovação
    ,vpsScheduledAuto // Agendado Automaticamentes
  }
  //___________________________________________________________________________________
  public interface IVacationRequestService
  {
    IRPCClientService client { get; }
    IApProviderService provider { get; }
    int periodRest { get; set; }
    int qtyPeriodsAdded { get; set; }
    string statusPeriodsToSend { get; set; }
    string removedPksToSend { get; set; }
    int qtyMaxPeriods { get; }
    int qtyPeriodsInUse { get; }
    string periodReferenceDesc { get; }
    bool useCentralWaitingForApproval { get; }
    string pendingScheduleStatusDss { get; }
    List<StatusPeriod> statusPeriods { get; }
    List<BalanceItemDetail> balanceDaysInfo { get; }
    int workflowFormId { get; set; }
    Task<(bool success, string errorMessage)> initialize();
    Task<(bool success, string errorMessage)> setRestPeriod(int pRestPeriodId);
    /// <summary>
    /// Besides the flag and message, returns the day balance as a double named dias, for the given
    /// count of added periods.
    /// </summary>
    Task<(bool success, string errorMessage, double dias)> getBalance(int pPeriodsAdded);
    Task<(bool success, string errorMessage)> loadBalanceDetailsList();
    Task<(bool success, string errorMessage)> getCurrentPeriodInfo();
    double getInitialBalance();
    string getInitialRestPeriod();
    void startInsertState();
    RPCBuffer getHeaderInfo();
    RPCRecord getCurrentRecord();
    Task<(bool success, string errorMessage)> terminate();
    Task<(bool success, string errorMessage)> sendRequest();
  }
}
