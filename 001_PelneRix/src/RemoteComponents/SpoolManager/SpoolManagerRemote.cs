/*
 * Drives a server print spool. initialize opens a handle, getReportList loads the files listed for
 * client.userName into reportsAvailable, downloadReport fetches one file and deleteReport removes
 * one. When a file needs conversion, a second server class is asked to convert it and is polled
 * until it finishes; its handle is then passed to the download so the converted output is
 * streamed. Progress for both stages goes to one reporter, tagged with the stage name.
 * PrintFileInfo decodes a list record by field position, and the two extension classes map file
 * and conversion types to content types.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;
using PelneRix;
using PelneRix.Client;
using PelneRix.Buffer;

namespace PelneRix.RemoteComponents.SpoolManager
{
    public class SpoolManagerRemote : RemoteBaseComponent, ISpoolManagerService
    {
        /// <summary>
        /// Exposes the live list behind a read-only type; getReportList empties and refills it.
        /// </summary>
        public IReadOnlyCollection<PrintFileInfo> reportsAvailable => _reportsAvailable;
        private List<PrintFileInfo> _reportsAvailable = new List<PrintFileInfo>();


        public SpoolManagerRemote(IRPCClientService pClient, string pContext) : base(pClient, "PrintManager", pContext)
        {
        }

             

        /// <summary>
        /// Sends the user name and builds one PrintFileInfo per reply record. The list is cleared
        /// only after the call returns, so a failed call leaves the previous list in place.
        /// </summary>
        public async Task<(bool result, string message)> getReportList()
        {
            var buffer = new RPCBuffer();
            buffer.writeStringField(true, client.userName);
            var responses = new uint[] { 1879060481u };
            try
            {
                var requestResult = await client
                    .transactionExecute(remoteHandle, 1879060480u, buffer, 
                    responses, -1)
                    .ConfigureAwait(false);
                _reportsAvailable.Clear();
                foreach (var item in requestResult.buffer)
                {
                    _reportsAvailable.Add(new PrintFileInfo(item));
                }

                return (true, "");
            }
            catch (Exception err)
            {
                return (false, err.Message);
            }
        }


        public override async Task<(bool, string)> initialize()
        {
            if (initialized) return (false, "Already initialized.");
            try
            {
                var requests = new RequestPair[]
                {
                    new RequestPair( 1879060494u, new RPCBuffer())
                };
                var responses = new uint[] { 1879060495u };
                var result = await client.simpleTransactionExecute(serverClass, serverContext, requests, responses);
                var (executionResult, pRef, responsePairs, execError) = result;
                remoteHandle = pRef;
                if (executionResult == ExecutionResult.reOK)
                {
                    initialized = true;
                    return (true, "");
                }
                else
                {
                    // On failure, the error text is read from the first string field of the first
                    // response.
                    return (false, responsePairs[0].buffer.fieldAsString[0]);
                }
            }
            catch (Exception err)
            {
                return (false, err.Message);
            }
        }

        protected override void beforeTerminate()
        {
            // The list is cleared after the base teardown has run.
            base.beforeTerminate();
            _reportsAvailable.Clear();
        }
   


        // • 1879060487 -> :FileName>
        // • 1879060488 -> :Result>    :Exception>    :TotalPages>
        private async Task<(bool result, string message, int totalPages)> openFileOnServer(string pFileName)
        {
            var buffer = new RPCBuffer();
            buffer.writeStringField(true, pFileName);

            var responses = new uint[] { 1879060488u };
            try
            {
                var result = await client.transactionExecute(remoteHandle, 1879060487u, buffer, responses);
                // The page count is read from the first integer field of the reply; on failure it
                // is 0.
                return (true, "", result.buffer.fieldAsInt[0]);
            }
            catch (Exception err)
            {
                return (false, err.Message, 0);
            }
        }

        //• 1879060489 -> 
        //• 1879060490 -> :Result>    :Exception>    :TotalPages>
        private async Task<(bool result, string message)> closeFileOnServer()
        {
            var responses = new uint[] { 1879060490u };
            try
            {
                // The reply is awaited only to confirm success; its fields are not read.
                await client.transactionExecute(remoteHandle, 1879060489u, new RPCBuffer(), responses);
                return (true, "");
            }
            catch (Exception err)
            {
                return (false, err.Message);
            }
        }

        // • 1879113733 -> pRequest(1879113733):FileName>     :TipoSaida(1-->Asynchronous)
        // • 1879113733 -> pResponse(1879113733):Reposta> :CodigoStatus> :LinhaAtual> :LinhaTotal> :Exception>
        private async Task<(bool result, string message, uint downloaderHandle)> convertReport(RPCBuffer pBuffer, IProgress<(string, double)> pProgress)
        {
            // The same message number is used for the request and for the awaited reply, and the
            // request is resent unchanged on every poll.
            var request = new RequestPair[] { new RequestPair(1879113733u, pBuffer) };
            var responses = new uint[] { 1879113733u };

            

            // Runs on a separate server class. The handle it returns identifies the conversion, is
            // used for polling, and is handed back to the caller for the download.
            var (exec, downloaderHandle, response, error) = await client.simpleTransactionExecute("MobileReportDownloader", serverContext, request, responses);
            // A call that succeeds but returns handle 0 is treated as a failure and yields the
            // call's error text.
            if (exec == ExecutionResult.reOK && downloaderHandle > 0)
            {
                if (response[0].message != responses[0])
                    return (false, "Invalid message.", 0);
                // Byte field 0 holds the status; an error or stopped status ends the loop with a
                // failure, and the error text is taken from string field 3.
                ConversionStatus status = (ConversionStatus)response[0].buffer.fieldAsByte[0];
                while (true)
                {
                    if (status == ConversionStatus.mrdcsError)
                        return (false, response[0].buffer.fieldAsString[3], 0);
                    if (status == ConversionStatus.mrdcsStopped)
                        return (false, "Conversion Stopped", 0);
                    // Integer fields 1 and 2 give position and end, and progress is their ratio,
                    // so 250 of 1000 reports 0.25. With an end of 0, the double division yields
                    // NaN or infinity instead of throwing.
                    var position = response[0].buffer.fieldAsInt[1];
                    var end = response[0].buffer.fieldAsInt[2];
                    pProgress?.Report(("ReportConverting", (double)position / (double)end));
                    // The finished status still reports its progress before the loop exits.
                    if (status == ConversionStatus.mrdcsFinished)
                        break;
                    // Polls every 1200 milliseconds, replacing the stored response each round.
                    await Task.Delay(1200);
                    response[0] = await client.transactionExecute(downloaderHandle, request[0].message, request[0].buffer, responses);
                    status = (ConversionStatus)response[0].buffer.fieldAsByte[0];
                }
                return (true, "", downloaderHandle);
            }
            return (false, error, 0);
        }


        /// <summary>
        /// Picks the conversion first: a tfRAF file asked for no conversion or for tcRAF is
        /// converted to tcPDF, and any other file type is downloaded as is. For example, a tfTXT
        /// file requested as tcPDF ends with tcNone and downloaderHandle 0.
        /// </summary>
        public async Task<(bool result, string message)> downloadReport(PrintFileInfo pReport, TargetConversion pTargetConversion, Stream pOutput, IProgress<(string, double)> pProgress)
        {
            try
            {
                using (var buffer = new RPCBuffer())
                {
                    uint downloaderHandle = 0;
                    if (pReport.type == FileType.tfRAF)
                    {
                        if (pTargetConversion == TargetConversion.tcNone || pTargetConversion == TargetConversion.tcRAF)
                            pTargetConversion = TargetConversion.tcPDF;
                    }
                    else
                    {
                        pTargetConversion = TargetConversion.tcNone;
                    }
                    if (pTargetConversion != TargetConversion.tcNone)
                    {
                        buffer.writeStringField(true, pReport.fileName);
                        buffer.writeByteField(false, (byte)pTargetConversion);
                        // The file name and target byte form the conversion request; a failed
                        // conversion returns its message without downloading.
                        var (convResult, convMessage, handle) = await convertReport(buffer, pProgress);
                        if (!convResult) return (false, convMessage);
                        downloaderHandle = handle;
                    }

                    // Progress<double> posts each value through the context captured here, tagged
                    // with the download stage name.
                    Progress<double> downloadProgress = new Progress<double>((p) =>
                    {
                         pProgress?.Report(("ReportDownloading", p));
                    });

                    // Receives the downloader handle, or 0 when there is no conversion; the
                    // returned file name becomes the message of a successful result.
                    string filename = await client.reportDownload(downloaderHandle, pReport.fileName, (byte)pTargetConversion, (byte)pReport.type, pOutput, downloadProgress);

                    return (true, filename);
                }
            }
            catch (Exception err)
            {
                return (false, err.Message);
            }
        }

        public async Task<(bool result, string message)> deleteReport(string pReportId)
        {
            try
            {
                using (var buffer = new RPCBuffer())
                {
                    buffer.writeStringField(true, pReportId);
                    // Request and reply share one message number; the reply content is not read.
                    var responses = new uint[] { 1879060486u };
                    await client.transactionExecute(remoteHandle, 1879060486u, buffer, responses);
                    return (true, "");
                }
            }
            catch (Exception err)
            {
                return (false, err.Message);
            }
        }



    }

    public class PrintFileInfo
    {
        public string fileName { get; private set; }
        public string fullFileName { get; private set; }
        public DateTime generationStartTime { get; private set; }
        public DateTime generationEndTime { get; private set; }
        public DateTime printStartTime { get; private set; }
        public DateTime printFinishTime { get; private set; }
        public int pageCount { get; private set; }
        public byte printNumber { get; private set; }
        public FileType type { get; private set; } 
        public string errorMessage { get; private set; }
        public string status { get; private set; } = "";
        public bool hideSpace { get; private set; }
        public bool downloadAllowed { get; private set; }
        

        public PrintFileInfo()
        {

        }

        public PrintFileInfo(RPCRecord pRec)
        {
            loadFromRpcRecord(pRec);
        }

        private void loadFromRpcRecord(RPCRecord pRec)
        {
            // Fields are read by fixed position, 0 to 12, so the server's record order must match
            // these indexes.
            fileName = pRec[0].asString;
            fullFileName = pRec[1].asString;
            status = pRec[2].asString;
            generationStartTime = pRec[3].asDateTime;
            generationEndTime = pRec[4].asDateTime;
            printStartTime = pRec[5].asDateTime;
            printFinishTime = pRec[6].asDateTime;
            pageCount = pRec[7].asInteger;
            printNumber = pRec[8].asByte;
            // The integer is cut to a byte before the enum cast, so in the default unchecked
            // context only its low 8 bits count; 258 becomes 2.
            type = (FileType)(byte)pRec[9].asInteger;
            errorMessage = pRec[10].asString;
            hideSpace = pRec[11].asBoolean;
            downloadAllowed = pRec[12].asBoolean;
        }
    }


    public static class FileTypeExtension
    {
        /// <summary>
        /// Unlisted file types fall back to application/octet-stream.
        /// </summary>
        public static string getContentType(this FileType pFileType)
        {
            switch (pFileType)
            {
                case FileType.tfTXT:
                    return "text/plain";
                case FileType.tfPDF:
                    return "application/pdf";
                case FileType.tfXLS:
                    return "application/vnd.ms-excel";
                case FileType.tfXLSX:
                    return "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                case FileType.tfCSV:
                    return "text/csv";
                case FileType.tfZIP:
                    return "application/zip";
                default:
                    return "application/octet-stream";
            }
        }
    }

    public static class TargetConversionExtension
    {
        /// <summary>
        /// tcNone, tcRAF and any other unlisted target fall back to application/octet-stream.
        /// </summary>
        public static string getContentType(this TargetConversion pTargetConversion)
        {
            switch (pTargetConversion)
            {
                case TargetConversion.tcXLS:
                    return "application/vnd.ms-excel";
                case TargetConversion.tcPDF:
                    return "application/pdf";
                case TargetConversion.tcRTF:
                    return "application/rtf";
                case TargetConversion.tcHTML:
                    return "text/html";
                case TargetConversion.tcDOC:
                    return "application/msword";
                case TargetConversion.tcXLSX:
                    return "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                default:
                    return "application/octet-stream";
            }
        }
    }

}
