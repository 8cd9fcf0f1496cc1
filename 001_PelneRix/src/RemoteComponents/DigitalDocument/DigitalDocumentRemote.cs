/*
 * Sends digital-document requests for one employee to the server class
 * "DocumentosDigitalizadosAssinarContratado". initialize opens a session and stores remoteHandle.
 * getDigitalDocument, getEmployeeInformation and saveDigitalDocument each send one request on that
 * handle, so initialize must succeed first. Each call builds an RPCBuffer of positional fields,
 * awaits simpleTransactionExecute and, on transport success, hands the first reply buffer to a
 * private parser. The parsers rewind the buffer, check record and field counts, and treat a code
 * of 1 as success; on success they copy fields into the given DigitalDocumentModel, using the
 * index constants of RespBuffGetDoc and RespBuffGetEmployee.
 */
using System;
using PelneRix.Client;
using System.Threading.Tasks;
using PelneRix.Utils;
using PelneRix.Buffer;
using PelneRix.RemoteComponents.DigitalSignature;
using System.IO;

namespace PelneRix.RemoteComponents.DigitalDocument
{

    public class DigitalDocumentRemote:RemoteBaseComponent, IDigitalDocumentService
    {
        /// <summary>
        /// Message type sent by getEmployeeInformation in place of a MessageType value;
        /// DigitalSignatureRemote uses the same number for its get-signature request.
        /// </summary>
        private const uint MESSAGETYPE_GETEMPLOYEE = 1896051789;

        public int employeeId { get; private set; }
        
        //--------------------------------------------------------
        public DigitalDocumentRemote(IRPCClientService pClient, int pEmployeeId, string pServerContext=""):
            base(pClient,"DocumentosDigitalizadosAssinarContratado",pServerContext)
        {
            employeeId = pEmployeeId;
        }
        //--------------------------------------------------------------
        private void onBeforeInitialize(IRemoteDataComponentService pSender, RPCBuffer pInitBuffer)
        {
            // Writes employeeId as an int field into the given initialize buffer, with the flag
            // true that the request builders below use on their first field.
            pInitBuffer.writeIntField(true,employeeId);
        }
        //--------------------------------------------------------
        public async override Task<(bool, string)> initialize()
        {
            // A second call on an initialized instance reports failure instead of reopening the
            // session.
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
                // Stored before the result check, so a failed open still leaves the returned
                // handle in remoteHandle.
                remoteHandle = lHandle;
                if (lResult != ExecutionResult.reOK)
                {
                    // On failure, the first string field of the first reply is preferred as the
                    // message; the transport error is used only when no reply came back.
                    return (false, (lResponses != null && lResponses.Length > 0 ? lResponses[0].buffer.fieldAsString[0] : lErrorMessage));
                }

                initialized = true;
                return (true, "");
            } catch (Exception lException)
            {
                return (false, lException.Message);
            }
        }
        //--------------------------------------------------------
        public async Task<(bool pSuccess, string pMessage)> getDigitalDocument(DigitalDocumentModel pDocumentModel)
        {
            uint lHandle = UInt32.MaxValue;
            ExecutionResult lTransactionResult = ExecutionResult.reInvalidHandle;
            RequestPair[] lResponses = null;
            string lError = String.Empty;
            RPCBuffer lRequestBuffer = new RPCBuffer();
            // Request layout is the document id, then a fixed 2; the id comes from the model, so
            // documentId must be set before calling.
            lRequestBuffer.writeIntField(true,pDocumentModel.documentId);
            lRequestBuffer.writeIntField(false,2);

            uint[] lMessageTipes = { (uint)MessageType.get};
            RequestPair[] lRequests = new RequestPair[1]{
                new RequestPair(lMessageTipes[0], lRequestBuffer)};
            // Uses the session handle from initialize, and unlike initialize this method does not
            // catch exceptions, so they reach the caller.
            try
            {
                (lTransactionResult, lResponses, lError) = await client.simpleTransactionExecute(remoteHandle, lRequests, lMessageTipes);
                if (lTransactionResult != ExecutionResult.reOK)
                {
                    return (false, lError);
                }
                else
                {
                    // Transport success alone is not enough, because the parser still checks the
                    // reply's own result code.
                    return getDigitalDocumentFromBuffer(lResponses[0].buffer, pDocumentModel);
                }
            }
            finally
            {
                if (lHandle != UInt32.MaxValue)
                    await client.transactionTerminate(lHandle);
            }
        }
        //--------------------------------------------------------
        private (bool pSuccess, string pMessage) getResultFromSave(RPCBuffer pBuffer,DigitalDocumentModel pDocumentModel)
        {
            (bool lSuccess, string lStr) lReturn;

            // Rewinds to the first record so the field reads below see it.
            pBuffer.first();
            // Matches RespBuffSaveDoc: at least one record, with the code at field 0 and the
            // message at field 1.
            if (pBuffer.recordCount < 1 || pBuffer.fieldCount < 2)
            {
                lReturn =  (false,"Invalid response message");
            
            }
            else if (pBuffer.fieldAsInt[0] != 1) // Codigo de resultado da busca inválido
            {
                // A code other than 1 returns the server's message as the failure text.
                lReturn = (false, pBuffer.fieldAsString[1]);
            }
            else
            {
                // The success text comes from the translation resources, not from the reply.
                lReturn = (true, Translation.getValueFromResource("Ok"));
            }
            return lReturn;
        }
        //--------------------------------------------------------
        private (bool pSuccess, string pMessage) getDigitalDocumentFromBuffer(RPCBuffer pBuffer,DigitalDocumentModel pDocumentModel)
        {
            (bool lSuccess, string lStr) lReturn;

            pBuffer.first();
            // Accepts a record with exactly MIN_FIELDCOUNT (3) fields or with FIELDCOUNT (10) or
            // more; for example, 3 or 12 fields pass this check, while 5 fields are rejected as
            // invalid.
            if (pBuffer.recordCount < 1 
                || ( pBuffer.fieldCount != RespBuffGetDoc.Rec00.MIN_FIELDCOUNT 
                    && pBuffer.fieldCount < RespBuffGetDoc.Rec00.FIELDCOUNT )   ) // Formato inválido de resposta
            {
                lReturn =  (false,"Invalid response message");
            
            }
            else if (pBuffer.fieldAsInt[1] != 1) // Codigo de resultado da busca inválido
            {
                // In this reply the code sits at field 1 and the message at field 2, after the
                // document id at field 0.
                lReturn = (false, pBuffer.fieldAsString[2]);
            }
            else
            {
                lReturn = (true, Translation.getValueFromResource("Ok"));
                // Only the id, description and file content are copied, and the new MemoryStream
                // wraps the reply's byte array.
                pDocumentModel.documentId = pBuffer.fieldAsInt[RespBuffGetDoc.Rec00.FIELD_DOCUMENTID];
                pDocumentModel.description = pBuffer.fieldAsString[RespBuffGetDoc.Rec00.FIELD_DOCUMENTDESCRIPTION];
                pDocumentModel.content = new MemoryStream(pBuffer.fieldAsByteArray[RespBuffGetDoc.Rec00.FIELD_FILECONTENT]);
            }
            return lReturn;
        }
        //--------------------------------------------------------
        private (bool pSuccess, string pMessage) getEmployeeInformationFromBuffer(RPCBuffer pBuffer,DigitalDocumentModel pDocumentModel)
        {
            (bool lSuccess, string lStr) lReturn;

            pBuffer.first();
            // Needs all seven fields listed in RespBuffGetEmployee.
            if (pBuffer.recordCount < 1 || pBuffer.fieldCount < RespBuffGetEmployee.FIELDCOUNT ) // Formato inválido de resposta
            {
                lReturn =  (false,"Invalid response message");
            
            }
            else if (pBuffer.fieldAsInt[0] != 1) // Codigo de resultado da busca inválido
            {
                lReturn = (false, pBuffer.fieldAsString[1]);
            }
            else 
            {
                lReturn = (true, Translation.getValueFromResource("Ok"));
                // Fills the employee's pending count and the first signature model's stored image,
                // storage date and image flag.
                pDocumentModel.employeeInformation.pendingDocuments = pBuffer.fieldAsInt[RespBuffGetEmployee.FIELD_PENDINGDOCUMENTS];

                pDocumentModel.signature.streamImageSignature = new MemoryStream();
                // Write leaves the stream's Position at the end of the copied bytes, which is why
                // saveDigitalDocument rewinds it before sending.
                pDocumentModel.signature.streamImageSignature.Write(
                    pBuffer.fieldAsByteArray[RespBuffGetEmployee.FIELD_IMAGE_STREAM], 
                    0, 
                    pBuffer.fieldAsByteArray[RespBuffGetEmployee.FIELD_IMAGE_STREAM].Length);
                pDocumentModel.signature.storageDate = pBuffer.fieldAsDateTime[RespBuffGetEmployee.FIELD_SIGNATURESTORAGEDATE];
                pDocumentModel.signature.hasStoredImage = pBuffer.fieldAsBool[RespBuffGetEmployee.FIELD_HASIMAGE];
            }
            return lReturn;
        }
        //--------------------------------------------------------
        public async Task<(bool pSuccess, string pMessage)> saveDigitalDocument(DigitalDocumentModel pDocumentModel)
        {
            uint lHandle = UInt32.MaxValue;
            ExecutionResult lTransactionResult = ExecutionResult.reInvalidHandle;
            RequestPair[] lResponses = null;
            string lError = String.Empty;
            RPCBuffer lRequestBuffer = new RPCBuffer();

            String lTextSignature ="";
            MemoryStream lStreamImageSignature = null;
            // Exactly one of the text and the stream is filled from the signature; the other keeps
            // its default, "" or null.
            if(pDocumentModel.signature.contentType == SignatureContentType.sctText)
            {
                lTextSignature = pDocumentModel.signature.textSignature;
            }
            else if( pDocumentModel.signature.contentType == SignatureContentType.sctImage)
            {
                lStreamImageSignature = pDocumentModel.signature.streamImageSignature;
                // Rewinds so the stream is sent from its start, since earlier writes such as the
                // one in getEmployeeInformationFromBuffer leave Position at the end.
                lStreamImageSignature.Position = 0;
            }
            else
            {
                // Thrown before any request is built or sent, and not caught in this method.
                throw new Exception(Translation.getValueFromResource("InvalidSignatureContentType"));
            }
            // Fields in order: document id, a fixed 2, employee id, content type as a byte, text
            // signature, image stream, an empty string, longitude, latitude and a closing empty
            // string.
            lRequestBuffer.writeIntField(true,pDocumentModel.documentId);
            lRequestBuffer.writeIntField(false,2);
            lRequestBuffer.writeIntField(false,pDocumentModel.employeeId);
            lRequestBuffer.writeIntField(false,(Byte)(pDocumentModel.signature.contentType));
            lRequestBuffer.writeStringField(false,lTextSignature);
            lRequestBuffer.writeStreamField(false,lStreamImageSignature);
            lRequestBuffer.writeStringField(false,"");
            lRequestBuffer.writeFloatField(false,pDocumentModel.userLocation.longitude);
            lRequestBuffer.writeFloatField(false,pDocumentModel.userLocation.latitude);
            lRequestBuffer.writeStringField(false,"");

            uint[] lMessageTipes = { (uint)MessageType.save};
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
                    // The reply is judged by getResultFromSave without changing the model;
                    // DigitalDocumentModel.save then sets signed from this result.
                    return getResultFromSave(lResponses[0].buffer, pDocumentModel);
                }
            }
            finally
            {
                if (lHandle != UInt32.MaxValue)
                    await client.transactionTerminate(lHandle);
            }
        }
        //--------------------------------------------------------
        public async Task<(bool pSuccess, string pMessage)> getEmployeeInformation(DigitalDocumentModel pDocumentModel)
        {
            uint lHandle = UInt32.MaxValue;
            ExecutionResult lTransactionResult = ExecutionResult.reInvalidHandle;
            RequestPair[] lResponses = null;
            string lError = String.Empty;
            RPCBuffer lRequestBuffer = new RPCBuffer();
            // Request layout is the employee id, then a fixed 1, sent with
            // MESSAGETYPE_GETEMPLOYEE.
            lRequestBuffer.writeIntField(true,pDocumentModel.employeeId);
            lRequestBuffer.writeIntField(false,1);

            uint[] lMessageTipes = { MESSAGETYPE_GETEMPLOYEE };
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
                    // On success the parser writes into pDocumentModel.employeeInformation and
                    // pDocumentModel.signature.
                    return getEmployeeInformationFromBuffer(lResponses[0].buffer, pDocumentModel);
                }
            }
            finally
            {
                if (lHandle != UInt32.MaxValue)
                    await client.transactionTerminate(lHandle);
            }
        }
    }
}
