/*
 * Declares a paged query component on top of the data-component contract, adding a query id, page
 * and record counters, an eof flag and display settings, plus a delegate that receives the init
 * buffer.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents.DalriNex
{
    public delegate void OnInitBufferBeforeParams(PelneRix.Buffer.RPCBuffer pInitBuffer);

    public interface IDalriNexService : IRemoteDataComponentService
    {
        int queryId { get; set; }
        int maxPage { get; set; }
        bool eof { get; }
        int gridRecordCount { get; }
        bool useShortCaption { get; set; }
        int thumbnailSize { get; set; }

        /// <summary>
        /// This overload takes a first-page flag and sits beside the parameterless initialize from
        /// the base contract.
        /// </summary>
        Task<(bool success, string message)> initialize(bool pGetFirstPage);

    }
}
