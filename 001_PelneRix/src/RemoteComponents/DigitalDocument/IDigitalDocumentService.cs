/*
 * Declares a remote component that gets and saves a digital document and fetches employee
 * information. Each call takes a DigitalDocumentModel and returns a success flag with a message.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents.DigitalDocument
{
    public interface IDigitalDocumentService : IRemoteBaseComponentService
    {
        int employeeId { get; }
        Task<(bool pSuccess, string pMessage)> getDigitalDocument(DigitalDocumentModel pDocumentModel);
        Task<(bool pSuccess, string pMessage)> saveDigitalDocument(DigitalDocumentModel pDocumentModel);
        Task<(bool pSuccess, string pMessage)> getEmployeeInformation(DigitalDocumentModel pDocumentModel);
    }
}
