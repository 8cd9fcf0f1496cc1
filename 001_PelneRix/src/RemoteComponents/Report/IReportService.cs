/*
 * Declares a report component with an id, parameter storage and an execute task that yields no
 * result.
 */
using System.Threading.Tasks;
using PelneRix.Buffer;

namespace PelneRix.RemoteComponents.Report
{
    public interface IReportService : IRemoteBaseComponentService
    {
        int reportId { get; }
        RemoteParamStorage paramsData { get; }

        Task execute();
    }
}
