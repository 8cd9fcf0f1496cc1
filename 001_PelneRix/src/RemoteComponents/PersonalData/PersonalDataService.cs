/*
 * Drives a request to change an employee's personal data through an ApProviderRemote bound to the
 * "AlteraDadosMobile" server class. initialize creates the provider and hooks its beforeInitialize
 * event so the workflow form id and employee id go into the init buffer. It then sends parameters
 * and loads the first record, stopping at the first step that fails and returning that step's
 * message. The other methods delegate to the provider, so they need initialize to have run first,
 * because _provider is only assigned there.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelneRix.Buffer;
using PelneRix.Client;
using RpcRecord = PelneRix.Buffer.RPCRecord;
using PelneRix.RemoteComponents;
using PelneRix.RemoteComponents.ApProvider;

namespace PelneRix.RemoteComponents.PersonalData
{
  public class PersonalDataService : IPersonalDataService
  {
    private IApProviderService _provider;
    /// <summary>
    /// Written into the provider's init buffer. The later parameter buffer uses client.employeeId
    /// instead.
    /// </summary>
    private readonly int _employeeId;
    public PelneRix.Client.IRPCClientService client { get; private set; }
    public IApProviderService provider
    {
      get { return _provider; }
    }
    /// <summary>
    /// Must be set before initialize, because the beforeInitialize handler reads it while the
    /// provider initializes.
    /// </summary>
    public int workflowFormId { get; set; }
    public bool useCentralWaitingForApproval { get; private set; } = true;

   public List<BalanceItemDetail> balanceDaysInfo { get; private set; } = new List<BalanceItemDetail>();

    public PersonalDataService(PelneRix.Client.IRPCClientService pClient, int pEmployeeId)
    {
      client = pClient;
      _employeeId = pEmployeeId;
    }

    public async Task<(bool result, string message)> initialize()
    {
      var t = await initializeInspector().ConfigureAwait(true);
      return (t.result, t.message);
    }

    /// <summary>
    /// Terminates the provider only when its remote handle is valid, and always reports success.
    /// </summary>
    public async Task<(bool result, string message)> terminate()
    {
      List<Task> terminateTasks = new List<Task>();
      if (_provider.remoteHandle.isValidRemoteHandle())
        terminateTasks.Add(_provider.terminate());


      if (terminateTasks.Count > 0)
        await Task.WhenAll(terminateTasks);

      return (true, "");
    }

    public void startInsertState()
    {
      _provider.updateRecord();
    }

    public RPCBuffer getHeaderInfo()
    {
      return _provider.headersData;
    }

    public RpcRecord getCurrentRecord()
    {
      return _provider.recordsData.currentRecord;
    }

    public Task<(bool result, string message)> sendRequest()
    {
      return _provider.postRecord();
    }

    private async Task<(bool result, string message)> initializeInspector()
    {
      _provider = new ApProviderRemote(client, "AlteraDadosMobile", "");
      // Attached before calling initialize so the handler runs during it and can add its fields to
      // the init buffer.
      _provider.beforeInitialize += provider_beforeInitialize;
      (bool loadResult, string loadMessage) = await _provider.initialize();
      if (!loadResult)
        return (loadResult, loadMessage);

      RPCBuffer lParamsBufferAfter = new RPCBuffer();

      // Parameters are the client's employee id followed by a zero.
      lParamsBufferAfter.writeIntField(true, client.employeeId);
      lParamsBufferAfter.writeIntField(false, 0);

      (bool setParamsResult, string setParamsMessage) = await _provider.setParams(lParamsBufferAfter);
      if (!setParamsResult)
        return (setParamsResult, setParamsMessage);

      var result = await _provider.getFirstRecord();
      loadResult = result.success;
      loadMessage = result.message;
      return (loadResult, loadMessage);

    }

    private void provider_beforeInitialize(IRemoteDataComponentService pSender, RPCBuffer pInitBuffer)
    {
      // Writes the form id and then the employee id, both with the flag true.
      pInitBuffer.writeIntField(true, workflowFormId);
      pInitBuffer.writeIntField(true, _employeeId);
    }


  }
}
