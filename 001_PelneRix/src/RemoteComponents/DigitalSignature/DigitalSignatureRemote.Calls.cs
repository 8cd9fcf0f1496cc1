/*
 * Sends stored-signature requests for one employee to the server class
 * "DocumentosDigitalizadosContratadoService". initialize opens a session and keeps remoteHandle,
 * which deleteStoredSignature, getStoredSignature and saveStoredSignature all reuse, so it must
 * succeed before any of them. Each call writes positional fields into an RPCBuffer and awaits
 * simpleTransactionExecute. When the transport reports success, it reads the first reply buffer,
 * where a code of 1 at field 0 means success and field 1 carries the server's message. Only
 * getStoredSignature changes the model, through setSignatureImage and storageDate.
 */
using System;
using PelneRix.Client;
using System.Threading.Tasks;
using PelneRix.Utils;
using PelneRix.Buffer;
using System.IO;

namespace PelneRix.RemoteComponents.DigitalSignature
{

    public class DigitalSignatureRemote:RemoteBaseComponent, IDigitalSignatureService
    {
        /// <summary>
        /// Same number as DigitalDocumentRemote's employee request, and the reply is read with the
        /// same field positions, image at 3 and storage date at 6.
        /// </summary>
        private const uint MESSAGETYPE_GETSIGNATURE = 1896051789;
        /// <summary>
        /// Message type for saving a signature, used in place of a MessageType value.
        /// </summary>
        private const uint MESSAGETYPE_SAVESIGNATURE = 1896153474;

        public int employeeId { get; private set; }

        //--------------------------------------------------------
        public DigitalSignatureRemote(IRPCClientService pClient, int pEmployeeId, string pServerContext=""):
            base(pClient,"DocumentosDigitalizadosContratadoService",pServerContext)
        {
            employeeId = pEmployeeId;
        }
        //--------------------------------------------------------
     
        //--------------------------------------------------------
        public async override Task<(bool, string)> initialize()
        {
            // Reports failure instead of reopening when the instance is already initialized.
            if (initialized)
                return (false, "Already initialized.");

            try
            {
                RPCBuffer lBufInitialize = new RPCBuffer();

                uint[] lMessageTipes = { (uint)MessageType.initialize };
                RequestPair[] lRequests = new RequestPair[1]{
                    new RequestPair(lMessageTipes[0], lBufInitialize)};
                //RPC Connection
                var (lResult, lHandle, lResponses, lErrorMessage) = await client.simpleTransactionExecute(serverClass, serverContext, lRequests, lMessageTipes).ConfigureAwait(true);
                // Kept before the result check, so even a failed open replaces remoteHandle.
                remoteHandle = lHandle;
                if (lResult != ExecutionResult.reOK)
                {
                    // Prefers the first string field of the first reply as the error text, and
                    // falls back to the transport message when the reply array is empty.
                    return (false, (lResponses.Length > 0 ? lResponses[0].buffer.fieldAsString[0]: lErrorMessage));
                }

                initialized = true;
                return (true, "");
            } catch (Exception lException)
            {
                return (false, lException.Message);
            }
        }
        //--------------------------------------------------------
        public async Task<(bool pSuccess, string pMessage)> deleteStoredSignature(DigitalSignatureModel pSignatureModel)
        {
            uint lHandle = UInt32.MaxValue;
            ExecutionResult lTransactionResult = ExecutionResult.reInvalidHandle;
            RequestPair[] lResponses = null;
            string lError = String.Empty;
            RPCBuffer lRequestBuffer = new RPCBuffer();
            // Only the employee id is sent, under MessageType.remove.
            lRequestBuffer.writeIntField(true,pSignatureModel.employeeId);

            uint[] lMessageTipes = { (uint)MessageType.remove};
            RequestPair[] lRequests = new RequestPair[1]{
                new RequestPair(lMessageTipes[0], lRequestBuffer)};
            try
            {
                (lTransactionResult, lResponses, lError) = await client.simpleTransactionExecute(remoteHandle, lRequests, lMessageTipes);
                if (lTransactionResult != ExecutionResult.reOK)
                {
                    return (false, lError);
                }
                else
                {
                    // The reply is read without a record or field count check: success means field
                    // 0 equals 1, and field 1 is returned as the message either way.
                    return ( lResponses[0].buffer.fieldAsInt[0] == 1 ,lResponses[0].buffer.fieldAsString[1]);
                }
            }
            finally
            {
                if (lHandle != UInt32.MaxValue)
                    await client.transactionTerminate(lHandle);
            }
        }
        //--------------------------------------------------------
        public async Task<(bool pSuccess, string pMessage)> getStoredSignature(DigitalSignatureModel pSignatureModel)
        {
            uint lHandle = UInt32.MaxValue;
            ExecutionResult lTransactionResult = ExecutionResult.reInvalidHandle;
            RequestPair[] lResponses = null;
            string lError = String.Empty;
            RPCBuffer lRequestBuffer = new RPCBuffer();
            lRequestBuffer.writeIntField(true,pSignatureModel.employeeId);
            // Request layout is the employee id, then a fixed 1.
            lRequestBuffer.writeIntField(false,1);

            uint[] lMessageTipes = { MESSAGETYPE_GETSIGNATURE };
            RequestPair[] lRequests = new RequestPair[1]{
                new RequestPair(lMessageTipes[0], lRequestBuffer)};
            try
            {
                (lTransactionResult, lResponses, lError) = await client.simpleTransactionExecute(remoteHandle, lRequests, lMessageTipes);
                if (lTransactionResult != ExecutionResult.reOK)
                {
                    return (false, lError);
                }
                else
                {
                    // Transport success still leaves the result to the parser's own code check.
                    return getSignatureInformationFromBuffer(lResponses[0].buffer, pSignatureModel);
                }
            }
            finally
            {
                if (lHandle != UInt32.MaxValue)
                    await client.transactionTerminate(lHandle);
            }
        }
        //--------------------------------------------------------
        public async Task<(bool pSuccess, string pMessage)> saveStoredSignature(DigitalSignatureModel pSignatureModel)
        {
            uint lHandle = UInt32.MaxValue;
            ExecutionResult lTransactionResult = ExecutionResult.reInvalidHandle;
            RequestPair[] lResponses = null;
            string lError = String.Empty;
            RPCBuffer lRequestBuffer = new RPCBuffer();

            String lTextSignature = "";
            MemoryStream lStreamImageSignature = null;
            // contentType decides which value is taken, and any other type throws before the
            // request is built.
            if(pSignatureModel.contentType == SignatureContentType.sctText)
            {
                lTextSignature = pSignatureModel.textSignature;
            }
            else if( pSignatureModel.contentType == SignatureContentType.sctImage)
            {
                lStreamImageSignature = pSignatureModel.streamImageSignature;
            }
            else
            {
                throw new Exception(Translation.getValueFromResource("InvalidSignatureContentType"));
            }
            // Fields in order: a fixed 2, employee id, the image stream and an empty string.
            lRequestBuffer.writeIntField(true,2);
            lRequestBuffer.writeIntField(false,pSignatureModel.employeeId);
            lRequestBuffer.writeStreamField(false,lStreamImageSignature);
            lRequestBuffer.writeStringField(false,"");

            uint[] lMessageTipes = { MESSAGETYPE_SAVESIGNATURE };
            RequestPair[] lRequests = new RequestPair[1]{
                new RequestPair(lMessageTipes[0], lRequestBuffer)};
            try
            {
                (lTransactionResult, lResponses, lError) = await client.simpleTransactionExecute(remoteHandle, lRequests, lMessageTipes);
                if (lTransactionResult != ExecutionResult.reOK)
                {
                    return (false, lError);
                }
                else
                {
                    // The model is not changed here; only the reply's code and message decide the
                    // result.
                    return getResultFromSave(lResponses[0].buffer, pSignatureModel);
                }
            }
            finally
            {
                if (lHandle != UInt32.MaxValue)
                    await client.transactionTerminate(lHandle);
            }
        }
        //--------------------------------------------------------
        private (bool pSuccess, string pMessage) getResultFromSave(RPCBuffer pBuffer,DigitalSignatureModel pSignatureModel)
        {
            (bool lSuccess, string lStr) lReturn;

            // Rewinds so the reads below use the first record.
            pBuffer.first();
            // Requires at least one record with two fields, code then message, the same layout as
            // RespBuffSaveDoc.
            if (pBuffer.recordCount < 1 || pBuffer.fieldCount < 2)
            {
                lReturn =  (false,"Invalid response message");
            
            }
            else if (pBuffer.fieldAsInt[0] != 1) // Codigo de resultado da busca inválido
            {
                lReturn = (false, pBuffer.fieldAsString[1]);
            }
            else
            {
                // The success text comes from the translation resources.
                lReturn = (true, Translation.getValueFromResource("Ok"));
            }
            return lReturn;
        }
        //--------------------------------------------------------
        private (bool pSuccess, string pMessage) getSignatureInformationFromBuffer(RPCBuffer pBuffer,DigitalSignatureModel pSignatureModel)
        {
            pBuffer.first();
            // Seven fields are required although only fields 0, 1, 3 and 6 are read; for example,
            // a six-field reply fails here.
            if (pBuffer.recordCount < 1 || pBuffer.fieldCount < 7) // Formato inválido de resposta
            {
                return (false,"Invalid response message");
            } else 
            if (pBuffer.fieldAsInt[0] != 1) // Codigo de resultado da busca inválido
            {
                return (false,pBuffer.fieldAsString[1]);
            } else
            {
                // The reply's byte array is wrapped in a new MemoryStream and handed to the
                // model's setSignatureImage.
                pSignatureModel.setSignatureImage(new MemoryStream(pBuffer.fieldAsByteArray[3]));
                // The storage date is taken from field 6 of the same record.
                pSignatureModel.storageDate = pBuffer.fieldAsDateTime[6];
                return (true, Translation.getValueFromResource("Ok"));
            }
            
        }
        //--------------------------------------------------------
    }
}
