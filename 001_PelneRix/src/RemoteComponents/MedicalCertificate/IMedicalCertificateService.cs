/*
 * Declares a medical certificate component that does not extend the base component contract.
 * Instead it exposes its own RPC client and an IApProviderService provider. Its calls enter insert
 * or update state, read the header info and current record, send, locate and delete records, and
 * store or fetch a photo.
 */
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents.MedicalCertificate
{
    using Buffer;

    public interface IMedicalCertificateService
    {
        Client.IRPCClientService client { get; }
        ApProvider.IApProviderService provider { get; }

        Task<(bool success, string message)> initialize();
        Task<(bool success, string message)> startInsertState();
        (bool success, string message) startUpdateState();
        RPCBuffer getHeaderInfo();
        RPCRecord getCurrentRecord();
        MedicalCertificatePhotoModel getMedicalCertificatePhoto();
        Task<(bool success, string message)> sendRequest();
        Task<(bool success, string message)> locateRecord(int pRecIdx);
        Task<(bool success, string message)> saveStoredPhoto(MedicalCertificatePhotoModel pPhoto);
        Task<(bool success, string message)> getStoredPhoto();
        Task<(bool success, string message)> deleteRecord(int pKey);
        /// <summary>
        /// Sets the key synchronously and returns nothing, unlike deleteRecord, which takes a key
        /// and returns a task.
        /// </summary>
        void setCurrentKey(int pKey);
    }
}
