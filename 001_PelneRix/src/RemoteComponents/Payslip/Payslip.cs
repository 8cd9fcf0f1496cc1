/*
 * Fetches one employee's payslip data from the remote "MobilePayslip" server component through the
 * RPC client, and turns the returned records into plain model objects. initialize must succeed
 * first: it obtains the remote handle that every later query passes, and it keeps the buffer of
 * processes returned by the second initial request. Each query writes the employee id first and
 * then its own parameters, runs one operation, and reads the reply records by field position. The
 * "Special" types repeat the regular layouts for a separate detail operation. Most methods catch
 * exceptions and report them in a (success, message, data) tuple; getAvailableDates and
 * getYearInterval let them propagate.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelneRix.Buffer;
using RpcRecord = PelneRix.Buffer.RPCRecord;
using PelneRix.Client;
using RpcField = PelneRix.Buffer.RPCField;
using PelneRix.RemoteComponents;

namespace PelneRix.RemoteComponents.Payslip
{
  /// <summary>
  /// One payslip line built from a six-field record (id, description, quantity, value, discount
  /// flag, type) or from explicit values.
  /// </summary>
  public class PayslipItemValue
  {
    public int id { get; set; }
    public string description { get; set; }
    public double qty { get; set; }
    public double value { get; set; }
    public ValueType type { get; set; }
    public bool discount { get; set; }
    public PayslipItemValue(int pId, string pDescription, double pQty, double pValue, ValueType pType, bool pDiscount)
    {
      id = pId;
      description = pDescription;
      qty = pQty;
      value = pValue;
      discount = pDiscount;
      type = pType;
    }

    public PayslipItemValue(RpcRecord pRec)
    {
      loadFromRPCRecord(pRec);
    }
    /// <summary>
    /// Accepts a record with at least six fields of the types int, string, extended, extended,
    /// boolean and int, in that order; fields after the sixth are ignored. getPayslipValues uses
    /// this test to tell item records apart from other records in the same reply.
    /// </summary>
    public static bool isValidRpcRecordFormat(RpcRecord pRec)
    {
      return pRec.fieldCount >= 6
      && pRec[0].fieldType == RPCFieldType.dtInteger
      && pRec[1].fieldType == RPCFieldType.dtString
      && pRec[2].fieldType == RPCFieldType.dtExtended
      && pRec[3].fieldType == RPCFieldType.dtExtended
      && pRec[4].fieldType == RPCFieldType.dtBoolean
      && pRec[5].fieldType == RPCFieldType.dtInteger;
    }
    /// <summary>
    /// Reads fields by position after checking the layout. A mismatched record throws
    /// ArgumentException instead of being partly loaded. Returning this lets a caller reload an
    /// existing instance in one expression.
    /// </summary>
    public PayslipItemValue loadFromRPCRecord(RpcRecord pRec)
    {
      if (!isValidRpcRecordFormat(pRec))
        throw new ArgumentException("The RPCRecord has invalid format");
      id = pRec[0].asInteger;
      description = pRec[1].asString;
      qty = pRec[2].asFloat;
      value = pRec[3].asFloat;
      discount = pRec[4].asBoolean;
      type = (ValueType)pRec[5].asInteger;

      return this;
    }

  }

  /// <summary>
  /// A labelled amount read from the first two fields of a record.
  /// </summary>
  public class PayslipBasis
  {
    public string description { get; private set; }
    public double value { get; private set; }

    public PayslipBasis(string pDescription, double pValue)
    {
      description = pDescription;
      value = pValue;
    }

    public PayslipBasis(RpcRecord pRec)
    {
      loadFromRPCRecord(pRec);
    }

    /// <summary>
    /// Checks only that there are at least two fields, not their types. Field 0 is read as the
    /// description and field 1 as a float value.
    /// </summary>
    public PayslipBasis loadFromRPCRecord(RpcRecord pRec)
    {
      if (pRec.fieldCount < 2)
        throw new ArgumentException("The RPCRecord has invalid format");
      description = pRec[0].asString;
      value = pRec[1].asFloat;

      return this;
    }

  }

  /// <summary>
  /// Classe de persistência que representa os dados da folha de pagamento de acordo com pagamento e período.
  /// </summary>
  public class PayslipInfo
  {
    public List<PayslipItemValue> values { get; private set; }
    public List<PayslipBasis> basis { get; private set; }

    /// <summary>
    /// The lists are kept by reference, so items the caller adds after construction are visible
    /// through this object. getPayslipValues relies on this by filling the lists after building the
    /// result.
    /// </summary>
    public PayslipInfo(List<PayslipItemValue> pValues, List<PayslipBasis> pBasis)
    {
      values = pValues;
      basis = pBasis;
    }

  }

  /// <summary>
  /// One payment available for the employee, with its date and summary totals.
  /// </summary>
  public class PayslipAvailableDate
  {
    public int paymentId { get; private set; }
    public DateTime date { get; private set; }
    public double netAmount { get; private set; }
    public double totalEarnings { get; private set; }
    public double totalDiscounts { get; private set; }

    public PayslipAvailableDate(int pPaymentId, DateTime pDate, double pNetAmount, double pTotalEarnings, double pTotalDiscounts)
    {
      paymentId = pPaymentId;
      date = pDate;
      netAmount = pNetAmount;
      totalEarnings = pTotalEarnings;
      totalDiscounts = pTotalDiscounts;
    }
  }

  /// <summary>
  /// Same layout and loading rules as PayslipItemValue, used for the special detail reply.
  /// </summary>
  public class PayslipItemValueSpecial
  {

    public int id { get; set; }
    public string description { get; set; }
    public double qty { get; set; }
    public double value { get; set; }
    public ValueType type { get; set; }
    public bool discount { get; set; }
    public PayslipItemValueSpecial(int pId, string pDescription, double pQty, double pValue, ValueType pType, bool pDiscount)
    {
      id = pId;
      description = pDescription;
      qty = pQty;
      value = pValue;
      discount = pDiscount;
      type = pType;
    }

    public PayslipItemValueSpecial(RpcRecord pRec)
    {
      loadFromRPCRecord(pRec);
    }
    /// <summary>
    /// Same six-field type check as PayslipItemValue.isValidRpcRecordFormat.
    /// </summary>
    public static bool isValidRpcRecordFormat(RpcRecord pRec)
    {
      return pRec.fieldCount >= 6
      && pRec[0].fieldType == RPCFieldType.dtInteger
      && pRec[1].fieldType == RPCFieldType.dtString
      && pRec[2].fieldType == RPCFieldType.dtExtended
      && pRec[3].fieldType == RPCFieldType.dtExtended
      && pRec[4].fieldType == RPCFieldType.dtBoolean
      && pRec[5].fieldType == RPCFieldType.dtInteger;
    }
    public PayslipItemValueSpecial loadFromRPCRecord(RpcRecord pRec)
    {
      if (!isValidRpcRecordFormat(pRec))
        throw new ArgumentException("The RPCRecord has invalid format");
      id = pRec[0].asInteger;
      description = pRec[1].asString;
      qty = pRec[2].asFloat;
      value = pRec[3].asFloat;
      discount = pRec[4].asBoolean;
      type = (ValueType)pRec[5].asInteger;

      return this;
    }

  }

  public class PayslipBasisSpecial
  {
    public string description { get; private set; }
    public double value { get; private set; }

    public PayslipBasisSpecial(string pDescription, double pValue)
    {
      description = pDescription;
      value = pValue;
    }

    public PayslipBasisSpecial(RpcRecord pRec)
    {
      loadFromRPCRecord(pRec);
    }

    /// <summary>
    /// Like PayslipBasis, this checks only the field count of at least two.
    /// </summary>
    public PayslipBasisSpecial loadFromRPCRecord(RpcRecord pRec)
    {
      if (pRec.fieldCount < 2)
        throw new ArgumentException("The RPCRecord has invalid format");
      description = pRec[0].asString;
      value = pRec[1].asFloat;

      return this;
    }

  }

  public class PayslipInfoSpecial
  {
    public List<PayslipItemValueSpecial> values { get; private set; }
    public List<PayslipBasisSpecial> basis { get; private set; }

    public PayslipInfoSpecial(List<PayslipItemValueSpecial> pValues, List<PayslipBasisSpecial> pBasis)
    {
      values = pValues;
      basis = pBasis;
    }

  }

  /// <summary>
  /// An available payment as in PayslipAvailableDate, plus a competence date.
  /// </summary>
  public class PayslipAvailableDateSpecial
  {
    public PayslipAvailableDateSpecial(int pPaymentId, DateTime pDate, double pNetAmount, double pTotalEarnings, double pTotalDiscounts, DateTime pCompetence)
    {
      paymentId = pPaymentId;
      date = pDate;
      netAmount = pNetAmount;
      totalEarnings = pTotalEarnings;
      totalDiscounts = pTotalDiscounts;
      competence = pCompetence;
    }
    public int paymentId { get; private set; }
    public DateTime date { get; private set; }
    public double netAmount { get; private set; }
    public double totalEarnings { get; private set; }
    public double totalDiscounts { get; private set; }
    public DateTime competence { get; private set; }
  }


  /// <summary>
  /// Holds per-employee state shared across calls: the remote handle from the base component, the
  /// process buffer from initialize, and lists that queries clear or fill.
  /// </summary>
  public class PayslipRemote : RemoteBaseComponent, IPayslipService
  {
    /// <summary>
    /// Operation codes used directly instead of ValidOperation members: one for the process list
    /// requested at initialize, one for the special detail query.
    /// </summary>
    private const uint opQueryLpcProcess = 1896153179u;
    private const uint opQuerySpecialDetail = 1896153695u;

    /// <summary>
    /// Set only when initialize succeeds; it holds the raw reply buffer of the second initial
    /// request.
    /// </summary>
    public RPCBuffer availableLpcProcess { get; private set; }

    /// <summary>
    /// getAvailableDates clears and refills this list and returns the same instance. A caller
    /// holding the returned list therefore sees its contents replaced on the next call.
    /// </summary>
    public List<PayslipAvailableDate> availableDates { get; private set; } = new List<PayslipAvailableDate>();
    public List<PayslipAvailableDateSpecial> availableDatesSpecial { get; private set; } = new List<PayslipAvailableDateSpecial>();
    /// <summary>
    /// getCompanyInfo appends to this list on every call without clearing it.
    /// </summary>
    public List<string> companyInfo { get; private set; } = new List<string>();

    /// <summary>
    /// Cleared at the start of getPayslipValues, then filled with every field of each events record
    /// that fails the item layout check.
    /// </summary>
    public List<double> salaryCompositionInfo { get; private set; } = new List<double>();
    public int employeeId { get; set; }

    /// <summary>
    /// The server class name is fixed and only the context varies. employeeId is written first in
    /// every query.
    /// </summary>
    public PayslipRemote(IRPCClientService pClient, string pContext, int pEmployeeId)
      : base(pClient, "MobilePayslip", pContext)
    {
      employeeId = pEmployeeId;
    }

    /// <summary>
    /// Runs two operations in sequence on the same handle: events, which become items and salary
    /// composition numbers, then detail, which becomes basis entries. The returned info object is
    /// built up front, so after a failure it still holds whatever was parsed before the exception,
    /// with ok false and the exception message.
    /// </summary>
    public async Task<(bool result, string message, PayslipInfo payslipInfo)> getPayslipValues(int pPaymentId)
    {
      bool ok = false;
      string message = "";
      List<PayslipItemValue> payslipItems = new List<PayslipItemValue>();
      List<PayslipBasis> payslipBasis = new List<PayslipBasis>();
      PayslipInfo payslipInfo = new PayslipInfo(payslipItems, payslipBasis);

      // Cleared before the try so that a failed call does not leave numbers from an earlier
      // payslip.
      salaryCompositionInfo.Clear();

      try
      {
        RPCBuffer buffer = new RPCBuffer();
        buffer.writeIntField(true, employeeId);
        buffer.writeIntField(false, pPaymentId);
        RequestPair result = await client.transactionExecute(remoteHandle, (uint)ValidOperation.opQueryEvents, buffer, new uint[] { (uint)ValidOperation.opQueryEvents });

        // Records matching the six-field layout become items. Any other record adds all of its
        // fields, read as floats and in order, to salaryCompositionInfo. For example, a record of
        // three extended fields adds three numbers.
        foreach (var rec in result.buffer)
        {
          if (PayslipItemValue.isValidRpcRecordFormat(rec))
            payslipItems.Add(new PayslipItemValue(rec));
          else
            foreach (RpcField r in rec)
              salaryCompositionInfo.Add(r.asFloat);
        }

        // The same buffer object is reused for the detail request, which takes the same employee
        // and payment parameters.
        buffer.rewrite(true);
        buffer.writeIntField(true, employeeId);
        buffer.writeIntField(false, pPaymentId);
        result = await client.transactionExecute(remoteHandle, (uint)ValidOperation.opQueryDetail, buffer, new uint[] { (uint)ValidOperation.opQueryDetail });

        foreach (var rec in result.buffer)
        {
          // PayslipBasis throws on a record with fewer than two fields. That ends the loop, and
          // the call reports failure even though the items are already filled.
          payslipBasis.Add(new PayslipBasis(rec));
        }

        ok = true;
      }
      catch (Exception ex)
      {
        message = ex.Message;
      }

      return (ok, message, payslipInfo);
    }

    /// <summary>
    /// Runs one operation and fills only the item list. The basis list is returned as it was
    /// created.
    /// </summary>
    public async Task<(bool result, string message, PayslipInfoSpecial payslipInfo)> getPayslipSpecialValues(int pPaymentId)
    {
      bool ok = false;
      string message = "";
      List<PayslipItemValueSpecial> payslipItems = new List<PayslipItemValueSpecial>();
      List<PayslipBasisSpecial> payslipBasis = new List<PayslipBasisSpecial>();
      PayslipInfoSpecial payslipInfo = new PayslipInfoSpecial(payslipItems, payslipBasis);

      try
      {
        RPCBuffer buffer = new RPCBuffer();
        buffer.writeIntField(true, employeeId);
        buffer.writeIntField(false, pPaymentId);
        RequestPair result = await client.transactionExecute(remoteHandle, opQuerySpecialDetail, buffer, new uint[] { opQuerySpecialDetail });

        foreach (var rec in result.buffer)
        {
          // Every record must pass the six-field check, otherwise the constructor throws and the
          // call returns ok false with the items read so far.
          payslipItems.Add(new PayslipItemValueSpecial(rec));
        }

        ok = true;
      }
      catch (Exception ex)
      {
        message = ex.Message;
      }

      return (ok, message, payslipInfo);
    }
    /// <summary>
    /// No try/catch here, so transport or field errors reach the caller. Each record is read as
    /// field 0 payment id, 1 date, 2 total earnings, 3 total discounts and 4 net amount. The net
    /// amount at index 4 is passed before the totals because of the constructor's parameter order.
    /// </summary>
    public async Task<(int firstDateId, List<PayslipAvailableDate> availableDates)> getAvailableDates(int pLpcProcess, int pYear)
    {
      RPCBuffer lBuffer = new RPCBuffer();
      lBuffer.writeIntField(true, employeeId);
      lBuffer.writeIntField(false, pLpcProcess);
      lBuffer.writeIntField(false, pYear);
      RequestPair lResult = await client.transactionExecute(remoteHandle, (uint)ValidOperation.opQueryBlankFields, lBuffer, new uint[] { (uint)ValidOperation.opQueryBlankFields });
      availableDates.Clear();
      foreach (var rec in lResult.buffer)
        availableDates.Add(new PayslipAvailableDate(rec[0].asInteger, rec[1].asDate, rec[4].asFloat, rec[2].asFloat, rec[3].asFloat));

      // Returns the first record's payment id as the default selection, or 0 when there are none.
      // For example, records with ids 57 and 58 give (57, list), and no records give (0, empty
      // list).
      return availableDates.Count > 0 ? (availableDates[0].paymentId, availableDates) : (0, availableDates);
    }

    /// <summary>
    /// Both requests share one empty buffer instance. Their order matters because initialize reads
    /// the second reply as the process list.
    /// </summary>
    private RequestPair[] getInitializeRequestPairs()
    {
      RPCBuffer lBuffer = new RPCBuffer();
      return new[]
      {
        new RequestPair((uint)ValidOperation.opInsert, lBuffer),
        new RequestPair(opQueryLpcProcess, lBuffer)
      };
    }

    /// <summary>
    /// Returns false without contacting the server if already initialized. The handle is stored
    /// even when the result is not reOK, but initialized becomes true only on reOK.
    /// </summary>
    public async override Task<(bool, string)> initialize()
    {
      if (initialized)
        return (false, "Already initialized.");

      RequestPair[] lRequest = getInitializeRequestPairs();

      uint[] lValidOp = { (uint)ValidOperation.opInsert, opQueryLpcProcess };
      try
      {
        (ExecutionResult executionResult, uint remoteHandle, RequestPair[] requests, string errorMessage)
          = await client.simpleTransactionExecute(serverClass, serverContext, lRequest, lValidOp);

        this.remoteHandle = remoteHandle;
        if (executionResult == ExecutionResult.reOK)
        {
          availableLpcProcess = requests[1].buffer;
          initialized = true;
          return (true, "");
        }
        return (false, errorMessage);
      }
      catch (Exception ex)
      {
        return (false, ex.Message);
      }
    }

    /// <summary>
    /// Reads field 0 of each record as a string. On success the message is null rather than empty.
    /// </summary>
    public async Task<(bool result, string message, List<string> companyInfo)> getCompanyInfo()
    {
      string message = null;
      bool ok = false;
      try
      {
        RPCBuffer buffer = new RPCBuffer();
        buffer.writeIntField(true, employeeId);
        RequestPair response = await client.transactionExecute(remoteHandle, (uint)ValidOperation.opQueryImportant, buffer, new[] { (uint)ValidOperation.opQueryImportant });

        foreach (RpcRecord lRec in response.buffer)
        {
          companyInfo.Add(lRec[0].asString);
        }
        ok = true;
      }
      catch (Exception ex)
      {
        message = ex.Message;
      }
      return (ok, message, companyInfo);
    }

    /// <summary>
    /// Reads the first two integer fields of the reply as the first and last year. Exceptions are
    /// not caught here.
    /// </summary>
    public async Task<(int first, int last)> getYearInterval(int pLpcProcess)
    {
      RPCBuffer buffer = new RPCBuffer();
      buffer.writeIntField(true, employeeId);
      buffer.writeIntField(false, pLpcProcess);
      RequestPair response = await client.transactionExecute(remoteHandle, (uint)ValidOperation.opQueryFiscalValue, buffer, new[] { (uint)ValidOperation.opQueryFiscalValue });
      return (response.buffer.fieldAsInt[0], response.buffer.fieldAsInt[1]);
    }

    /// <summary>
    /// Returns the first byte-array field of the reply. On failure it returns an empty array, not
    /// null, together with the exception message.
    /// </summary>
    public async Task<(bool result, string message, byte[] Value)> getPdfStream(int pLpcProcess, int pPaymentId)
    {
      try
      {
        RPCBuffer buffer = new RPCBuffer();
        buffer.writeIntField(true, employeeId);
        buffer.writeIntField(false, pLpcProcess);
        buffer.writeIntField(false, pPaymentId);
        RequestPair response =
          await client.transactionExecute(remoteHandle, (uint)ValidOperation.opQueryExport, buffer, new[] { (uint)ValidOperation.opQueryExport });
        return (true, "", response.buffer.fieldAsByteArray[0]);
      }
      catch (Exception ex)
      {
        return (false, ex.Message, new byte[0]);
      }
    }

  }
}
