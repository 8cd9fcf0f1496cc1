/*
 * Talks to the remote TimesheetMobile server class over an RPC client and turns its replies into
 * timesheet models. initialize opens the remote session in one batched transaction (timesheet,
 * event-group labels and, optionally, available months) and stores the returned handle.
 * getAvailableDates, getAppointmentValues, getDayDetails, getCustomEvents and getJustificationId
 * all send on that handle. Labels and available dates are cached on the instance and fetched again
 * only when the labels map is empty or the dates list is null. TimesheetValues parses the monthly
 * and daily values into TimesheetEventValueTuple entries keyed by event group. Day details, custom
 * events and justification data come back as raw buffers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelneRix.Buffer;
using PelneRix.Client;
using PelneRix.Models;

namespace PelneRix.RemoteComponents.Timesheet
{
    public class TimesheetRemote : RemoteBaseComponent, ITimesheetService
    {
        /// <summary>
        /// Message ids sent to the server; each setup method below waits for a reply carrying the
        /// same id that it sends.
        /// </summary>
        private const uint evGetTimesheet = 1879048192u;
        private const uint evAvailableDates = 1896153399u;
        private const uint evGetEventLabels = 1896153400u;
        private const uint evGetTimesheetValues = 1896153401u;
        private const uint evGetPunchValues = 1896083699u;
        private const uint evGetWorkSheetCustomEvents = 1896153577u;

        /// <summary>
        /// Its Id is the first field of the available-dates, appointment-values and custom-events
        /// requests, so it must be set before those requests are built.
        /// </summary>
        public ScopeInfo scope { get; set; }
        /// <summary>
        /// Maps each event group to the two label strings from fields 1 and 2 of the labels reply;
        /// an empty map is what makes getAppointmentValues fetch the labels again.
        /// </summary>
        public Dictionary<EventGroupType, string[]> eventsGroupsLabels { get; private set; } = new Dictionary<EventGroupType, string[]>();

        /// <summary>
        /// Binds to the TimesheetMobile server class under the given context; no server call is
        /// made until initialize.
        /// </summary>
        public TimesheetRemote(IRPCClientService pClient, string pContext, ScopeInfo pScope)
            : base(pClient, "TimesheetMobile", pContext)
        {
            scope = pScope;
        }

        /// <summary>
        /// Null until the first available-dates reply is parsed; getAvailableDates treats null as
        /// not loaded, so once filled the list is not fetched again.
        /// </summary>
        public List<DateTime> availableDates { get; private set; }

        /// <summary>
        /// The request carries only the scope id; the reply ids are returned as an array so
        /// initialize can merge them into its batched response list.
        /// </summary>
        private (RequestPair request, uint[] responses) setupAvailableDatesRequest()
        {
            var pairParam = new RPCBuffer();
            pairParam.writeIntField(true, scope.Id);
            var res = new RequestPair(evAvailableDates, pairParam);
            var responses = new[] { evAvailableDates };

            return (res, responses);
        }

        private void fillAvailableDates(RPCBuffer pBuffer)
        {
            if (availableDates == null)
            {
                availableDates = new List<DateTime>();
            }

            // Each row holds the year in field 0 and the month in field 1, and the day is fixed to
            // 1, so a row (Y, M) becomes day 1 of month M; rows are appended to any existing
            // entries.
            pBuffer.first();
            while (!pBuffer.eof)
            {
                availableDates.Add(new DateTime(pBuffer.fieldAsInt[0], pBuffer.fieldAsInt[1], 01));
                pBuffer.next();
            }
        }

        /// <summary>
        /// Only the first call reaches the server; later calls return the cached list. The initial
        /// year and month are taken from the first entry, in the order the server sent them.
        /// </summary>
        public async Task<(int initYear, int initMonth, List<DateTime> availableDates)> getAvailableDates()
        {
            if (availableDates == null)
            {
                var (pair, responses) = setupAvailableDatesRequest();
                var result = await client.transactionExecute(remoteHandle, pair.message, pair.buffer, responses);
                fillAvailableDates(result.buffer);
            }

            return (availableDates[0].Year, availableDates[0].Month, availableDates);
        }

        /// <summary>
        /// The parameterless override always includes the available dates in the startup batch.
        /// </summary>
        public override Task<(bool, string)> initialize()
        {
            return initialize(true);
        }

        /// <summary>
        /// Returns failure without contacting the server once initialized, so a second call cannot
        /// reopen the session or add the labels again, which the labels map would reject as
        /// duplicate keys.
        /// </summary>
        public async Task<(bool success, string errorMessage)> initialize(bool pGetAvailableDates)
        {
            if (initialized)
            {
                return (false, "Already initialized.");
            }

            //Build requests and responses
            var reqPairArray = new RequestPair[2 + (pGetAvailableDates ? 1 : 0)];
            // Request slots are fixed: 0 is the timesheet, 1 the labels and 2 the available dates
            // when requested; the reply parsing below reads mpRequests by these same indexes.
            reqPairArray[0] = new RequestPair(evGetTimesheet, new RPCBuffer());

            var (reqADLabelsRequest, labelsResponses) = setupGetEventsGroupsLabels();
            reqPairArray[1] = reqADLabelsRequest;

            uint[] responses;
            if (pGetAvailableDates)
            {
                var (reqGetAvalDates, avalDatesResponses) = setupAvailableDatesRequest();

                reqPairArray[2] = reqGetAvalDates;

                // Response ids follow the same order: evGetTimesheet at index 0, then the label
                // ids, then the available-dates ids. With one id each that makes three slots, or
                // two without dates.
                responses = new uint[1 + labelsResponses.Length + avalDatesResponses.Length];
                for (int i = 0; i < avalDatesResponses.Length; i++)
                {
                    responses[i + 1 + labelsResponses.Length] = avalDatesResponses[i];
                }
            }
            else
            {
                responses = new uint[1 + labelsResponses.Length];
            }

            responses[0] = evGetTimesheet;
            for (int i = 0; i < labelsResponses.Length; i++)
            {
                responses[1 + i] = labelsResponses[i];
            }


            try
            {
                // Opens the remote object by server class and context and runs the whole batch in
                // one call, which also yields the handle used by every later transaction.
                var (result, handle, mpRequests, platformSpecificError) = await client.simpleTransactionExecute(
                    serverClass, serverContext, reqPairArray, responses);

                // The handle is stored before the result is checked, so it is kept even when the
                // batch reports an error.
                remoteHandle = handle;

                if (result != ExecutionResult.reOK)
                {
                    // The error text is string field 0 of the first returned reply when any came
                    // back, otherwise the platform-specific message.
                    return (false, mpRequests.Length > 0 ? mpRequests[0].buffer.fieldAsString[0] : platformSpecificError);
                }

                // reqADLabelsRequest requests = 1
                fillEventsGroupsLabels(mpRequests[1].buffer);
                if (pGetAvailableDates)
                {
                    // pGetAvailableDates requests = 2
                    fillAvailableDates(mpRequests[2].buffer);
                }

                // Set only after every reply is parsed; an exception while parsing leaves the
                // instance uninitialized and is returned as its message.
                initialized = true;
                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, ex.Message);
            }
        }

        private (RequestPair request, uint[] responses) setupGetEventsGroupsLabels()
        {
            var pairParam = new RPCBuffer();
            var res = new RequestPair(evGetEventLabels, pairParam);
            var responses = new[] { evGetEventLabels };

            return (res, responses);
        }

        /// <summary>
        /// Each row gives the group type in field 0 and its two labels in fields 1 and 2; the type
        /// is narrowed to a byte before the enum cast. Dictionary.Add throws if a group arrives
        /// twice, including one already in the map.
        /// </summary>
        private void fillEventsGroupsLabels(RPCBuffer pBuffer)
        {
            pBuffer.first();
            while (!pBuffer.eof)
            {
                eventsGroupsLabels.Add((EventGroupType)(byte)pBuffer.fieldAsInt[0],
                    new[] { pBuffer.fieldAsString[1],
                            pBuffer.fieldAsString[2] });
                pBuffer.next();
            }
        }

        /// <summary>
        /// Field layout is scope id, year, month, the same as in setupGetCustomEventsRequest.
        /// </summary>
        private (RequestPair request, uint[] responses) setupGetAppointmentValuesRequest(int pYear, int pMonth)
        {
            var pairParam = new RPCBuffer();
            pairParam.writeIntField(true, scope.Id);
            pairParam.writeIntField(false, pYear);
            pairParam.writeIntField(false, pMonth);
            var res = new RequestPair(evGetTimesheetValues, pairParam);
            var responses = new[] { evGetTimesheetValues };
            return (res, responses);
        }


        /// <summary>
        /// Method to retrieve both monthly and daily values of timesheet events.
        /// </summary>
        /// <param name="pYear">Year to be queried</param>
        /// <param name="pMonth">Month in int (where January is 1 and December is 12)</param>
        /// <returns>Returns a tuple with success -> if the method was able to communicate to the server correctly,
        ///     errorMessage -> the error message, if there was one,
        ///     TimesheetValues -> and a TimesheetValues object with the retrieved summaries.</returns>
        public async Task<(bool success, string errorMessage, TimesheetValues appointmentValues)> getAppointmentValues(int pYear, int pMonth)
        {
            try
            {
                var (requestPair, responses) = setupGetAppointmentValuesRequest(pYear, pMonth);
                // Started without awaiting, so that the labels request, when needed, runs
                // concurrently on the same handle.
                var result = client.transactionExecute(remoteHandle, requestPair.message, requestPair.buffer, responses);
                if (eventsGroupsLabels.Count == 0)
                {
                    //Get client labels for event groups.
                    var (reqADLabelsRequest, labelsResponses) = setupGetEventsGroupsLabels();
                    var labelResult = client.transactionExecute(remoteHandle, reqADLabelsRequest.message, reqADLabelsRequest.buffer, labelsResponses);
                    // Task.WhenAll rethrows a failure from either request, and the catch below
                    // turns it into a failed result with no values.
                    await Task.WhenAll(new Task[] { result, labelResult });
                    fillEventsGroupsLabels(labelResult.Result.buffer);
                }
                else
                {
                    await result;
                }
                // result has completed on both paths by this point, so reading Result does not
                // block.
                return (true, "", new TimesheetValues(pYear, pMonth).loadFromRpcBuffer(result.Result.buffer));
            }
            catch (Exception ex)
            {
                return (false, ex.Message, null);
            }
        }

        /// <summary>
        /// Sends only the punch id under evGetPunchValues; setupJustificationId builds an identical
        /// request.
        /// </summary>
        private (RequestPair request, uint[] responses) setupGetDayDetails(int pPunchId)
        {
            var pairParam = new RPCBuffer();
            pairParam.writeIntField(true, pPunchId);
            var res = new RequestPair(evGetPunchValues, pairParam);
            var responses = new[] { evGetPunchValues };
            return (res, responses);
        }

        /// <summary>
        /// Returns the reply buffer unparsed; any exception becomes (false, message, null).
        /// </summary>
        public async Task<(bool success, string errorMessage, RPCBuffer details)> getDayDetails(int pPunchId)
        {
            try
            {
                var (requestPair, responses) = setupGetDayDetails(pPunchId);
                var result = await client.transactionExecute(remoteHandle, requestPair.message, requestPair.buffer, responses);
                return (true, "", result.buffer);
            }
            catch (Exception ex)
            {
                return (false, ex.Message, null);
            }
        }

        private (RequestPair request, uint[] responses) setupGetCustomEventsRequest(int pYear, int pMonth)
        {
            var pairParam = new RPCBuffer();
            pairParam.writeIntField(true, scope.Id);
            pairParam.writeIntField(false, pYear);
            pairParam.writeIntField(false, pMonth);
            var res = new RequestPair(evGetWorkSheetCustomEvents, pairParam);
            var responses = new[] { evGetWorkSheetCustomEvents };
            return (res, responses);
        }

        /// <summary>
        /// Same pattern as getDayDetails, keyed by scope, year and month instead of a punch id.
        /// </summary>
        public async Task<(bool success, string errorMessage, RPCBuffer customMarklings)> getCustomEvents(int pYear, int pMonth)
        {
            try
            {
                var (requestPair, responses) = setupGetCustomEventsRequest(pYear, pMonth);
                var result = await client.transactionExecute(remoteHandle, requestPair.message, requestPair.buffer, responses);
                return (true, "", result.buffer);
            }
            catch (Exception ex)
            {
                return (false, ex.Message, null);
            }
        }

        private (RequestPair request, uint[] responses) setupJustificationId(int pPunchId)
        {
            var pairParam = new RPCBuffer();
            pairParam.writeIntField(true, pPunchId);
            var res = new RequestPair(evGetPunchValues, pairParam);
            var responses = new[] { evGetPunchValues };
            return (res, responses);
        }

        /// <summary>
        /// Sends the same punch-values request as getDayDetails and returns its raw buffer.
        /// </summary>
        public async Task<(bool success, string errorMessage, RPCBuffer justificationId)> getJustificationId(int pPunchId)
        {
            try
            {
                var (requestPair, responses) = setupJustificationId(pPunchId);
                var result = await client.transactionExecute(remoteHandle, requestPair.message, requestPair.buffer, responses);
                return (true, "", result.buffer);
            }
            catch (Exception ex)
            {
                return (false, ex.Message, null);
            }
        }

    }

    /// <summary>
    /// Total for one event group: totalValue is in hours and may include a fraction, and amount is
    /// the integer from the field that follows it in the reply.
    /// </summary>
    public class TimesheetEventValueTuple
    {
        public EventGroupType type { get; private set; }
        public int amount { get; private set; }
        public double totalValue { get; private set; }

        /// <summary>
        /// Formats hours as HH:mm. For 7.5, the 7 whole hours plus round(0.5*60)=30 give 07:30. For
        /// 2.9999 the minutes round to 60, which is carried over to give 03:00. Zero or negative
        /// totals give 00:00, and totals of 100 hours or more print with more than two hour digits.
        /// </summary>
        public string totalHour
        {
            get
            {
                if (totalValue > 0)
                {
                    var totHour = (int)totalValue;
                    var totMinute = (int)Math.Round((totalValue - totHour) * 60);
                    if (totMinute == 60) { totHour++; totMinute = 0; }
                    return totHour.ToString("00") + ":" + totMinute.ToString("00");
                }
                return "00:00";
            }
        }

        public TimesheetEventValueTuple(EventGroupType pType, double pTotalValue, int pAmount)
        {
            type = pType;
            totalValue = pTotalValue;
            amount = pAmount;
        }
    }

    /// <summary>
    /// One day's row: punch id and date from fields 0 and 1, plus a per-group tuple map that
    /// loadFromRpcBuffer fills.
    /// </summary>
    public class TimesheetEventDailyValue
    {
        public int punchId { get; private set; }
        public DateTime date { get; private set; }
        public Dictionary<EventGroupType, TimesheetEventValueTuple> values { get; private set; }

        public TimesheetEventDailyValue(int pPunchId, DateTime pDate)
        {
            punchId = pPunchId;
            date = pDate;
            values = new Dictionary<EventGroupType, TimesheetEventValueTuple>();
        }
    }

    /// <summary>
    /// One month's parsed data: daily rows in server order and the monthly totals from the row that
    /// ends them.
    /// </summary>
    public class TimesheetValues
    {
        public int year { get; private set; }
        public int month { get; private set; }
        public Dictionary<EventGroupType, TimesheetEventValueTuple> monthlyValues { get; private set; }
        public List<TimesheetEventDailyValue> dailyValues { get; private set; }


        public TimesheetValues(int pYear, int pMonth)
        {
            year = pYear;
            month = pMonth;

            monthlyValues = new Dictionary<EventGroupType, TimesheetEventValueTuple>();
            dailyValues = new List<TimesheetEventDailyValue>();
        }

        /// <summary>
        /// Reads each row whose field 0 is zero or more as a day and stops at the first row with a
        /// negative field 0, which then supplies the monthly totals. A null buffer leaves both
        /// collections empty, and the instance is returned for chaining.
        /// </summary>
        public TimesheetValues loadFromRpcBuffer(RPCBuffer pSource)
        {
            if (pSource != null)
            {
                pSource.first();
                while (!pSource.eof && pSource.fieldAsInt[0] > -1)
                {
                    var dailyObj = new TimesheetEventDailyValue(pSource.fieldAsInt[0], pSource.fieldAsDateTime[1]);
                    // From field 2 on, fields come in pairs: a float total at i and an int count
                    // at i+1, reached by the i++ inside the call. The group is i/2, so fields 2-3
                    // map to group 1 and fields 4-5 to group 2.
                    for (int i = 2; i < pSource.fieldCount; i++)
                    {
                        var eventType = (EventGroupType)(byte)(i / 2);
                        dailyObj.values.Add(eventType, new TimesheetEventValueTuple(eventType, pSource.fieldAsFloat[i++], pSource.fieldAsInt[i]));
                    }
                    dailyValues.Add(dailyObj);
                    pSource.next();
                }

                // The totals row uses the same pairing from field 2 onward; its fields 0 and 1 are
                // not read.
                if (!pSource.eof)
                {
                    for (int i = 2; i < pSource.fieldCount; i++)
                    {
                        var eventType = (EventGroupType)(byte)(i / 2);
                        monthlyValues.Add(eventType, new TimesheetEventValueTuple(eventType, pSource.fieldAsFloat[i++], pSource.fieldAsInt[i]));
                    }
                }
            }

            return this;
        }
    }

}
