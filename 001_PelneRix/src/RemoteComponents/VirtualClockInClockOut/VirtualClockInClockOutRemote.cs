/*
 * Implements the clock-in service against the server, using RemoteBaseComponent's client, handle
 * and initialized state. initialize opens a transaction that asks for three things at once. It
 * keeps the returned handle, clock time, device id and face-recognition flag, then saves the user
 * configuration to SQLite so the offline implementation can load it later. doPunch,
 * getPunchHistory and getClockTime reuse that handle, so initialize must succeed first. The public
 * calls wrap the server exchange in a try block and return exceptions as a false result carrying
 * the message.
 */
using PelneRix.Client;
using System;
using System.Threading.Tasks;
using PelneRix.Buffer;
using System.Collections.Generic;
using PelneRix.Database.SqLite;
using PelneRix.Database.Models;

namespace PelneRix.RemoteComponents.VirtualClockInClockOut
{
    public class VirtualClockInClockOutRemote : RemoteBaseComponent, IVirtualClockInClockOutService
    {
        public int employeeId { get; private set; }
        public DateTime lastClockTime { get; private set; } = new DateTime(0);
        public List<PunchInfo> punchHistory { get; private set; }
        public bool getFace { get; private set; }
        public bool offline { get { return false; } }
        public int deviceId { get; private set; }
        public SqLiteDatabase database { get; private set;  }

        /// <summary>
        /// Passed as the expected-message list both when opening the transaction and in
        /// getClockTime.
        /// </summary>
        private static readonly uint[] DEFAULT_EXPECTED_MSG = new uint[] { 1896153118u,
                                                                          1895936001u,
                                                                          1896153430u };
        private System.Collections.Generic.IDictionary<string, object> _Prop;
        public VirtualClockInClockOutRemote(IRPCClientService pClient, string pContext, SqLiteDatabase pDatabase, System.Collections.Generic.IDictionary<string, object> pProp) : base(pClient, "VirtualClockInClockOutMobile", pContext)
        {
            employeeId = pClient.employeeId;
            database = pDatabase;
            _Prop = pProp;
        }

        /// <summary>
        /// Reads the TemPerimetroConfigurado property. The stored value must be a boxed bool,
        /// because any other type makes the cast throw; a missing key means false.
        /// </summary>
        private Boolean UsePerimeter()
        {
            object resut;
            if (_Prop.TryGetValue("TemPerimetroConfigurado", out resut))
                return (bool)resut;
            else
                return false;
        }

        /// <summary>
        /// Writes badge, latitude, longitude, perimeter flag and face image in that order, then
        /// adds the punch time only when one is given, so the request has five or six fields.
        /// </summary>
        private void setupBufferDoPunchRequest(double pLat, double pLon, byte[] pFaceImage, RPCBuffer pBuffer, DateTime? pPunchDateTime = null)
        {
            pBuffer.writeStringField(true, ""); // Badge
            pBuffer.writeFloatField(false, pLat);
            pBuffer.writeFloatField(false, pLon);
            pBuffer.writeBoolField(false, UsePerimeter());//USAR PERIMETRO?
            pBuffer.writeByteArrayField(false, pFaceImage);

            if (pPunchDateTime != null)
                pBuffer.writeDateTimeField(false, pPunchDateTime.Value);
        }

        public async Task<(bool, string)> doPunch(DateTime? pPunchDateTime = null, bool pUseSSO = false)
        {
            return await doPunch(0, 0, null, pPunchDateTime, pUseSSO);
        }

        public async Task<(bool, string)> doPunch(double pLat, double pLon, byte[] pFaceImage, DateTime? pPunchDateTime = null, bool pUseSSO = false)
        {
            var expectedMessages = new uint[] { 1895936003u };

            var buffer = new RPCBuffer();
            var valido = true;
            setupBufferDoPunchRequest(pLat, pLon, pFaceImage, buffer, pPunchDateTime);

            try
            {
                var rcvResult = await client.transactionExecute(
                                                                remoteHandle,
                                                                1895936002u,
                                                                buffer,
                                                                expectedMessages);
                rcvResult.buffer.first();

                // Field 0 of the reply is the returned message, and field 1, when present, says
                // whether the punch was accepted. A reply with a single field is treated as
                // accepted.
                if (rcvResult.buffer.fieldCount >= 2)
                    valido = rcvResult.buffer.fieldAsBool[1];

                return (valido, rcvResult.buffer.fieldAsString[0]);
            }
            catch (Exception exc)
            {
                return (false, exc.Message);
            }
        }

        /// <summary>
        /// Creates the list on first use and otherwise appends, clearing it first only when pClear
        /// is set. Each record of the buffer becomes one PunchInfo.
        /// </summary>
        private void fillPunchHistory(RPCBuffer pBuffer, bool pClear)
        {
            if(punchHistory == null)
                punchHistory = new List<PunchInfo>();
            else if(pClear)
                punchHistory.Clear();

            foreach (var rec in pBuffer)
                punchHistory.Add(new PunchInfo(rec));
        }

        public async Task<(bool, string)> getPunchHistory()
        {
            var expectedMessages = new uint[] { 1896153210u };

            try
            {
                var rcvResult = await client.transactionExecute(
                                                                remoteHandle,
                                                                1896153210u,
                                                                new RPCBuffer(),
                                                                expectedMessages);

                // The list is cleared whenever it already has items, so each successful call
                // replaces the history instead of appending to it.
                fillPunchHistory(rcvResult.buffer, punchHistory?.Count > 0);
                return (true, "");
            }
            catch (Exception exc)
            {
                return (false, exc.Message);
            }
        }

        public override Task<(bool, string)> initialize()
           => initialize(true);

        public async Task<(bool, string)> initialize(bool pGetClockTime)
        {
            try
            {
                var requests = new RequestPair[]
                {
                    getHasLocationRequest(),
                    getClockTimeRequest(),
                    getDeviceInfoRequest()
                };

                // Three requests go out in one call, and the reply array is read by position.
                // Index 1 holds the clock time and index 2 the device info only while the request
                // order above is kept.
                var (result, receivedRemote, receivedRequests, message) = await client.simpleTransactionExecute(serverClass, serverContext, requests, DEFAULT_EXPECTED_MSG);
                // A zero handle counts as failure even when the result is reOK.
                if (result == ExecutionResult.reOK && receivedRemote > 0)
                {
                    remoteHandle = receivedRemote;

                    receivedRequests[1].buffer.first();
                    lastClockTime = receivedRequests[1].buffer.fieldAsDateTime[0];

                    deviceId = receivedRequests[2].buffer.fieldAsInt[0];
                    // The face flag is optional; a device-info reply with one field leaves it
                    // false.
                    getFace = (receivedRequests[2].buffer.fieldCount > 1) ? receivedRequests[2].buffer.fieldAsBool[1] : false;
                    // The configuration is saved before initialized is set. A database failure is
                    // therefore caught below, and the component stays uninitialized.
                    await saveUserConfigurationInDatabase();
                    initialized = true;

                    return (true, "");
                }
                else
                {
                    return (false, message);
                }
            }
            catch (Exception exc)
            {
                return (false, exc.Message);
            }
        }

        private RequestPair getClockTimeRequest()
            => new RequestPair(1895936000u, new RPCBuffer());

        private RequestPair getHasLocationRequest()
            => new RequestPair(1896153118u, new RPCBuffer());

        private RequestPair getDeviceInfoRequest()
             => new RequestPair(1896153430u, new RPCBuffer());

        public async Task<(bool, DateTime, string)> getClockTime()
        {
            try
            {
                // Reuses the open handle instead of opening a new transaction. On failure,
                // lastClockTime keeps its previous value and DateTime(0) is returned.
                var (result, receivedRequests, message) = await client.simpleTransactionExecute(remoteHandle,
                                                                                             new RequestPair[] { getClockTimeRequest() },
                                                                                             DEFAULT_EXPECTED_MSG);
                if (result == ExecutionResult.reOK)
                {
                    receivedRequests[0].buffer.first();
                    lastClockTime = receivedRequests[0].buffer.fieldAsDateTime[0];

                    return (true, lastClockTime, "");
                }
                else
                {
                    return (false, new DateTime(0), message);
                }
            }
            catch (Exception exc)
            {
                return (false, new DateTime(0), exc.Message);
            }
        }

        private async Task saveUserConfigurationInDatabase()
        {
            // This local variable shadows the database property, which is why the property is read
            // through this.
            var database = new VirtualClockInOutUserConfigSqLite(this.database);
            // User id, user name and full name come from the client; device id and face flag come
            // from initialize's reply.
            var userConfig = new VirtualClockInOutUserConfigModel()
            {
                userId = client.idUser,
                employeeId = this.employeeId,
                employeeName = client.userFullName,
                userName = client.userName,
                deviceId = deviceId,
                useFaceRecognition = getFace
            };

            await database.set(userConfig);
        }

    }
}
