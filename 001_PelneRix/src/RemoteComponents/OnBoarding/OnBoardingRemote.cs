/*
 * Reads and updates a newly admitted employee's onboarding content over one server session.
 * initialize opens the session in a single batched transaction that also fetches the information
 * groups, and it stores the returned handle. Every later RPC method sends that handle, so
 * initialize must succeed first. Fetched rows are exposed through list properties that the
 * matching calls refill. Every public method reports failure as a tuple carrying the exception or
 * server message instead of throwing.
 */
using PelneRix.Buffer;
using PelneRix.Client;
using Microsoft.CSharp;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents.OnBoarding
{
    /// <summary>
    /// Representa as informações relacionadas a empregados recém-admitidos em todo processo de admissão,
    /// treinamento até chegada no local onde irá trabalhar.
    /// </summary>
    public class OnBoardingRemote : RemoteBaseComponent, IOnBoardingService
    {
        private const uint METHOD_INITIALIZE = 1879048192u;
        private const uint METHOD_GET_INFORMATION_GROUP_LIST = 1896153478u;
        private const uint METHOD_GET_INFORMATION_LIST = 1896153479u;
        private const uint METHOD_GET_DETAILS_LIST = 1896153482u;
        private const uint METHOD_GET_INFORMATION_TEAM_MEMBERS_LIST = 1896153483u;
        private const uint METHOD_GET_FILE_STREAM_POSITION = 1896153484u;
        private const uint METHOD_SET_EMPLOYEE_INFORMATION_STATUS = 1896153486u;

        /// <summary>
        /// Taken from the client when the object is constructed. It is read only by initialize, as
        /// the sole input of the group-list request.
        /// </summary>
        public int employeeId { get; set; }

        public List<InformationGroup> informationGroupsList { get; private set; } = new List<InformationGroup>();
        public List<InformationDetail> informationDetailsList { get; private set; } = new List<InformationDetail>();
        public List<InformationTeamMember> informationTeamMembersList { get; private set; } = new List<InformationTeamMember>();

        public OnBoardingRemote(IRPCClientService pClient, string pContext) : base(pClient, "OnboardingServerClass", pContext)
        {
            this.employeeId = pClient.employeeId;
        }

        public override async Task<(bool, string)> initialize()
        {
            // A second call neither reopens the session nor refetches the groups. It reports
            // failure with this fixed text.
            if (initialized)
                return (false, "Already initialized.");

            RPCBuffer buf = new RPCBuffer();
            buf.writeIntField(true, employeeId);
            // Both requests travel in one transaction. The code reads responses[1] as the
            // group-list reply, which relies on the responses matching this order. The initialize
            // request takes an empty buffer.
            RequestPair[] requests = new RequestPair[]{
                new RequestPair(METHOD_INITIALIZE, new RPCBuffer()),
                new RequestPair(METHOD_GET_INFORMATION_GROUP_LIST, buf)
            };

            uint[] methods = { METHOD_INITIALIZE, METHOD_GET_INFORMATION_GROUP_LIST };

            try
            {
                // Returns the execution result, the session handle, the per-request responses and
                // a server message. The handle is stored before the result is checked.
                var result = await client.simpleTransactionExecute(serverClass, serverContext, requests, methods);
                ExecutionResult execResult = result.Item1;
                this.remoteHandle = result.Item2;
                RequestPair[] responses = result.Item3;
                string message = result.Item4;

                // Only reOK fills the groups and sets initialized. Any other result returns the
                // server's message and leaves initialized false, so initialize can be called
                // again.
                if (execResult == ExecutionResult.reOK)
                {
                    RPCBuffer buffer = responses[1].buffer;
                    buffer.first();

                    // Each record is one group: the id is in field 0, the name in 1 and the icon
                    // in 2. Groups are appended, and the list is never cleared here.
                    foreach (RPCRecord record in buffer)
                    {
                        informationGroupsList.Add(new InformationGroup()
                        {
                            idInformationGroup = record[0].asInteger,
                            name = record[1].asString,
                            icon = record[2].asString
                        });
                    }

                    this.initialized = true;
                    return (true, "");
                } else
                    return (false, message);
            }
            catch (Exception e)
            {
                return (false, e.Message);
            }
        }

        /// <summary>
        /// Null until the first successful getInformationsList. Each success replaces the whole
        /// list.
        /// </summary>
        public List<Information> informationList { get; private set; }

        /// <summary>
        /// Rows are gathered in a local list and published only after the cursor reaches the end,
        /// so a failure midway keeps the previous list. The group id is not in the reply; it is
        /// copied from the argument into each item. On success the message is null, not empty.
        /// </summary>
        public async Task<(bool, string)> getInformationsList(int pIdInformationGroup)
        {
            string message = null;
            bool ok = false;
            try
            {
                RPCBuffer inBuffer = new RPCBuffer();
                inBuffer.writeIntField(true, pIdInformationGroup);
                RequestPair response = await client.transactionExecute(this.remoteHandle, METHOD_GET_INFORMATION_LIST, inBuffer, new uint[] { METHOD_GET_INFORMATION_LIST });
                response.buffer.first();
                List<Information> auxlist = new List<Information>();

                // Walks the reply with the buffer's cursor. Fields 0 to 3 hold the id, name, type
                // code and status code, and the codes are cast straight to the enums.
                while (!response.buffer.eof)
                {
                    auxlist.Add(new Information()
                    {
                        idInformation = response.buffer.fieldAsInt[0],
                        idInformationGroup = pIdInformationGroup,
                        name = response.buffer.fieldAsString[1],
                        idInformationType = (OnBoardingInfoType)response.buffer.fieldAsInt[2],
                        onBoardingStatus = (OnBoardingStatusType)response.buffer.fieldAsInt[3]
                    });

                    response.buffer.next();
                }
                this.informationList = auxlist;
                ok = true;
            }
            catch (Exception e)
            {
                message = e.Message;
            }
            return (ok, message);

        }

        /// <summary>
        /// The list is cleared only after the transaction returns, so a failed call keeps the old
        /// details. An error while reading records, however, leaves the list partly refilled. Field
        /// 0 is the detail type, 1 the text and 2 the id.
        /// </summary>
        public async Task<(bool, string)> getInformationDetailsList(int pIdInformation)
        {
            string message = null;
            bool ok = false;

            try
            {
                RPCBuffer buf = new RPCBuffer();

                buf.writeIntField(true, pIdInformation);

                var pair = await client.transactionExecute(this.remoteHandle, METHOD_GET_DETAILS_LIST, buf, new uint[] { METHOD_GET_DETAILS_LIST });

                RPCBuffer buffer = pair.buffer;

                informationDetailsList.Clear();
                foreach (RPCRecord record in buffer)
                {
                    informationDetailsList.Add(new InformationDetail()
                    {
                        infoDetailsType = (OnBoardingInfoDetailsType)record[0].asInteger,
                        text = record[1].asString,
                        idInformationDetail = record[2].asInteger,
                        // A video detail's text is the video's HTML, which its web view shows.
                        webViewSource = new Xamarin.Forms.HtmlWebViewSource() { Html = record[1].asString }
                    });
                }

                ok = true;
            }
            catch (Exception e)
            {
                message = e.Message;
            }

            return (ok, message);
        }

        /// <summary>
        /// Sends an empty buffer, so the session handle is the request's only context. Fields 0 to
        /// 4 hold the record type, name, position, employee id and a Base64 photo string. Clearing
        /// follows the same timing as the details list.
        /// </summary>
        public async Task<(bool, string)> getInformationTeamMembersList()
        {
            string message = null;
            bool ok = false;

            try
            {
                RPCBuffer buf = new RPCBuffer();

                var pair = await client.transactionExecute(this.remoteHandle, METHOD_GET_INFORMATION_TEAM_MEMBERS_LIST, buf, new uint[] { METHOD_GET_INFORMATION_TEAM_MEMBERS_LIST });

                RPCBuffer buffer = pair.buffer;

                informationTeamMembersList.Clear();
                foreach (RPCRecord record in buffer)
                {
                    informationTeamMembersList.Add(new InformationTeamMember()
                    {
                        teamRecordType = (OnboardingTeamRecordType)record[0].asInteger,
                        name = record[1].asString,
                        position = record[2].asString,
                        employeeId = record[3].asInteger,
                        photoBase64 = record[4].asString
                    });
                }

                ok = true;
            }
            catch (Exception e)
            {
                message = e.Message;
            }

            return (ok, message);
        }

        /// <summary>
        /// Writes the information id and the status as the enum's integer value. The reply is not
        /// read: any completed transaction counts as success, and only an exception yields false.
        /// </summary>
        public async Task<(bool, string)> setEmployeeInformationStatus(int pIdInformation, OnBoardingStatusType pCdiStatus)
        {
            try
            {
                RPCBuffer buf = new RPCBuffer();

                buf.writeIntField(true, pIdInformation);
                buf.writeIntField(false, (int)pCdiStatus);

                await client.transactionExecute(this.remoteHandle, METHOD_SET_EMPLOYEE_INFORMATION_STATUS, buf, new uint[] { METHOD_SET_EMPLOYEE_INFORMATION_STATUS });

                return (true, "");
            }
            catch (Exception e)
            {
                return (false, e.Message);
            }
        }

        /// <summary>
        /// Realiza o download do arquivo e retorna seu conteúdo, nome e tipo.
        /// </summary>
        /// <param name="pIdInformationFile"></param>
        /// <returns>(ok, message, fileContent, fileName, fileType)</returns>
        public async Task<(bool, string, byte[], string, string)> getFileStream(int pIdInformationFile)
        {
            // Field 0 holds the bytes and field 1 the name. The type is read from field 3 only
            // when the reply has at least four fields, otherwise it is empty, and field 2 is not
            // read. On failure the tuple carries an empty array and empty strings rather than
            // nulls.
            try
            {
                RPCBuffer buffer = new RPCBuffer();
                buffer.writeIntField(true, pIdInformationFile);

                var response = await client.transactionExecute(this.remoteHandle, METHOD_GET_FILE_STREAM_POSITION, buffer, new uint[] { METHOD_GET_FILE_STREAM_POSITION });

                var fileContent = response.buffer.fieldAsByteArray[0];
                var fileName = response.buffer.fieldAsString[1];
                var fileType = (response.buffer.fieldCount >= 4) ? response.buffer.fieldAsString[3] : "";
                return (true, "", fileContent, fileName, fileType);
            }
            catch (Exception e)
            {
                return (false, e.Message, new byte[0], "", "");
            }
        }

        /// <returns>ok, message, videoUrl</returns>
        public async Task<(bool, string, string)> getVideoLink(string pFileName)
        {
            // Goes through a named web action instead of the session handle. A null result and any
            // exception, including a missing key in the dynamic result, both give (false, "", ""),
            // so the caller receives no error text. A result whose success is false returns its
            // errorDetail as the message.
            try
            {
                var data = new Dictionary<string, string>();

                data.Add("FileName", pFileName);

                dynamic videoLinkResult = await client.transactionExecuteWebAction("GetVideoLink", data, 10);
                if (videoLinkResult != null)
                {
                    bool success = videoLinkResult["success"];
                    return success ? (success, "", (string)videoLinkResult["fileUrl"]) : (success, (string)videoLinkResult["errorDetail"], "");
                }
                return (false, "", "");
            }
            catch
            {
                return (false, "", "");
            }
        }
    }
}
