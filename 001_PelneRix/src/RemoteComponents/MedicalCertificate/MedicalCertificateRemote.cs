/*
 * Manages medical certificate records and their photos through a generic remote data provider,
 * which is created on the first successful initialize. The provider's beforeInitialize event
 * writes the employee id and currentKey into its init buffer, so setCurrentKey must come before
 * initialize to take part. Record operations send the employee id through setParams before acting
 * on the provider. Photo save and load send their own requests on the provider's handle. _provider
 * is null until initialize runs, so every member that uses it needs initialize first.
 * remoteHandle, serverClass and serverContext return fixed values.
 */
using PelneRix.Buffer;
using PelneRix.Client;
using PelneRix.RemoteComponents.ApProvider;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents.MedicalCertificate
{
    public class MedicalCertificateRemote : IMedicalCertificateService
    {
        private IApProviderService _provider;
        private readonly int _employeeId;
        /// <summary>
        /// Read only by provider_beforeInitialize when it fills the provider's init buffer.
        /// </summary>
        public int currentKey;
        public bool initialized;

        /// <summary>
        /// Single photo object reused across calls. getStoredPhoto overwrites its key and stream,
        /// and getMedicalCertificatePhoto returns this same instance.
        /// </summary>
        private MedicalCertificatePhotoModel _medicalCertificatePhoto = new MedicalCertificatePhotoModel();

        public IRPCClientService client { get; private set; }

        /// <summary>
        /// Always zero; the photo requests use the provider's own handle instead.
        /// </summary>
        public uint remoteHandle
        {
            get { return 0; }
        }

        public MedicalCertificateRemote(IRPCClientService pClient)
        {
            client = pClient;
            _employeeId = pClient.employeeId;
        }

        public string serverClass
        {
            get { return ""; }
        }

        /// <summary>
        /// Always empty, and it is also the context initializeInspector gives the provider.
        /// </summary>
        public string serverContext
        {
            get { return ""; }
        }

        public RPCRecord getCurrentRecord()
        {
            return _provider.recordsData.currentRecord;
        }

        /// <summary>
        /// The employee id is sent through setParams before every lookup. The locate runs only if
        /// that succeeds, with the index as the single key value.
        /// </summary>
        public async Task<(bool, string)> locateRecord(int pRecIdx)
        {
            var lKeys = new object[1];
            lKeys[0] = pRecIdx;

            //Envia para o provider o funcionário que está manuseando os registros
            var lBuff = new RPCBuffer();
            lBuff.writeIntField(true, client.employeeId);
            var lOk = await _provider.setParams(lBuff);
            var lResult = lOk.Item1;
            var lMessage = lOk.Item2;

            if (lResult) { (lResult, lMessage) = await _provider.locateRecord(lKeys).ConfigureAwait(true); }
            return (lResult, lMessage);
        }

        public RPCBuffer getHeaderInfo()
        {
            return _provider.headersData;
        }

        public async Task<(bool, string)> initialize()
        {
            var lResult = true;
            var lMessage = "";

            // After a success, repeated calls do nothing. After a failure, the next call builds a
            // new provider and subscribes to it again.
            if (!initialized)
            {
                var lOk = await initializeInspector().ConfigureAwait(true);
                lResult = lOk.Item1;
                lMessage = lOk.Item2;
                if (lResult)
                {
                    initialized = true;
                }
            }

            return (lResult, lMessage);
        }

        private async Task<(bool, string)> initializeInspector()
        {
            // The handler is attached before the provider's initialize is awaited, so it is in
            // place for that call.
            _provider = new ApProviderRemote(client, "AtestadosMobileProvider", serverContext);
            _provider.beforeInitialize += provider_beforeInitialize;

            var lOk = await _provider.initialize().ConfigureAwait(true);
            var lResult = lOk.Item1;
            var lMessage = lOk.Item2;

            return (lResult, lMessage);
        }

        public Task<(bool, string)> sendRequest()
        {
            return _provider.postRecord();
        }

        public async Task<(bool, string)> startInsertState()
        {
            var lBuff = new RPCBuffer();
            lBuff.writeIntField(true, client.employeeId);
            // Two parameters are sent, the employee id and a zero.
            lBuff.writeIntField(false, 0);

            // Any pending edit is cancelled before the parameters change. newRecord runs only if
            // setParams succeeded, and the message returned comes from the last step that ran.
            _provider.cancelEdit();
            var lOk = await _provider.setParams(lBuff);
            var lMessage = lOk.Item2;

            if (lOk.Item1)
            {
                lOk = _provider.newRecord();
                lMessage = lOk.Item2;
            }

            return (lOk.Item1, lMessage);
        }

        public (bool, string) startUpdateState()
        {
            return _provider.updateRecord();
        }

        public async Task<(bool, string)> terminate()
        {
            var lTasks = new List<Task>();

            // Terminates only when the provider holds a valid handle. Either way the method
            // returns success.
            if (_provider.remoteHandle.isValidRemoteHandle())
            {
                lTasks.Add(_provider.terminate());
            }

            if (lTasks.Count > 0) { await Task.WhenAll(lTasks).ConfigureAwait(true); }
            return (true, "");
        }

        private void provider_beforeInitialize(IRemoteDataComponentService pSender, RPCBuffer pInitBuffer)
        {
            // Writes the employee id, then currentKey, as the two init fields.
            pInitBuffer.writeIntField(true, _employeeId);
            pInitBuffer.writeIntField(true, currentKey);
        }

        public async Task<(bool, string)> saveStoredPhoto(MedicalCertificatePhotoModel pPhoto)
        {
            (bool, string) lResult;

            var lBuff = new RPCBuffer();

            lBuff.writeIntField(true, pPhoto.keyMedicalCertificate);
            // The certificate key comes first, then the whole image as Base64 text. ToArray takes
            // every byte whatever the stream's position.
            lBuff.writeStringField(false, Convert.ToBase64String(pPhoto.streamImage.ToArray()));

            var lRequests = new[] { new RequestPair(0x71050182, lBuff) };
            uint[] lTrxInds = { 0x71050182 };

            uint lHandle = uint.MaxValue;
            ExecutionResult lExecRes = ExecutionResult.reInvalidHandle;
            string lExceptMess = string.Empty;

            try
            {
                (lExecRes, _, lExceptMess) = await client.simpleTransactionExecute(_provider.remoteHandle, lRequests, lTrxInds).ConfigureAwait(true);

                if (lExecRes != ExecutionResult.reOK)
                {
                    lResult = (false, lExceptMess);
                }
                else
                {
                    lResult = (true, "");
                }
            }
            finally
            {
                if (lHandle != uint.MaxValue)
                {
                    await client.transactionTerminate(lHandle).ConfigureAwait(true);
                }
            }
            return lResult;
        }

        public async Task<(bool, string)> getStoredPhoto()
        {
            // The key is field 0 of the provider's current record, so a record must already be
            // located, for example through locateRecord.
            var lKeyParams = getCurrentRecord();
            _medicalCertificatePhoto.keyMedicalCertificate = lKeyParams[0].asInteger;
            var lBuff = new RPCBuffer();
            lBuff.writeIntField(true, _medicalCertificatePhoto.keyMedicalCertificate);

            var lRequests = new[] { new RequestPair(0x71050170, lBuff) };
            uint[] lTrxInds = { 0x71050170 };

            uint lHandle = uint.MaxValue;

            try
            {
                (var lExecRes, var lResponses, var lExceptMess) = await client.simpleTransactionExecute(_provider.remoteHandle, lRequests, lTrxInds).ConfigureAwait(true);

                if (lExecRes != ExecutionResult.reOK)
                {
                    return (false, lExceptMess);
                }
                else
                {
                    byte[] lBytesReturnedValue = lResponses[0].buffer.fieldAsByteArray[0];
                    // The stream is replaced even when the reply is empty, which leaves an empty
                    // image.
                    _medicalCertificatePhoto.streamImage = new MemoryStream();
                    if (lBytesReturnedValue.Length != 0)
                    {
                        // The reply starts with a four-byte integer n, read by BitConverter in the
                        // platform's byte order, and the image is what follows n further bytes. A
                        // 30-byte reply with n = 6 gives a 20-byte image copied from offset 10.
                        byte[] lResponseCodeBytes = new byte[4];
                        Array.Copy(lBytesReturnedValue, 0, lResponseCodeBytes, 0, lResponseCodeBytes.Length);
                        int lResponseCode = BitConverter.ToInt32(lResponseCodeBytes, 0);
                        byte[] lImageStream = new byte[lBytesReturnedValue.Length - lResponseCode - 4];
                        Array.Copy(lBytesReturnedValue, lResponseCode + 4, lImageStream, 0, lImageStream.Length);
                        // The stream is left positioned at its end after the write.
                        _medicalCertificatePhoto.streamImage.Write(lImageStream, 0, lImageStream.Length);
                    }
                    return (true, "");
                }
            }
            finally
            {
                if (lHandle != uint.MaxValue)
                {
                    await client.transactionTerminate(lHandle).ConfigureAwait(true);
                }
            }
        }

        public MedicalCertificatePhotoModel getMedicalCertificatePhoto()
        {
            return _medicalCertificatePhoto;
        }

        public async Task<(bool, string)> deleteRecord(int pKey)
        {
            // Locating the record also sends the employee id, and the provider deletes only if
            // that succeeded.
            var lResult = await locateRecord(pKey).ConfigureAwait(true);

            var lres = lResult.Item1;
            var lmes = lResult.Item2;
            if (lres == true)
            {
                (lres, lmes) = await provider.deleteRecord().ConfigureAwait(true);
            }

            return (lres, lmes);
        }

        public IApProviderService provider
        {
            get { return _provider; }
        }

        public void setCurrentKey(int pKey)
        {
            currentKey = pKey;
        }
    }
}
