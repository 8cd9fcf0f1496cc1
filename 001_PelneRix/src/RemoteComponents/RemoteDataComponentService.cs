/*
 * Defines the shared types for remote data components: parameter comparison operations and
 * origins, record navigation directions, two event delegates, and IRemoteDataComponentService.
 * That interface adds parameter, record and header storage, record navigation, refresh, filtering,
 * parameter setting and blob fetching to the base contract. Every navigation call returns a
 * success flag and message and takes an optional flag that defaults to false.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents
{
    using Buffer;
    using BufferRecord;

    /// <summary>
    /// dacoNone is last, at 14, so this enum's default value 0 is dacoEqual, not dacoNone.
    /// </summary>
    public enum ParamCompareOperation
    {
        dacoEqual,
        dacoNotEqual,
        dacoLessThan,
        dacoLessThanOrEqualTo,
        dacoGreaterThan,
        dacoGreaterThanOrEqualTo,
        dacoLike,
        dacoNotLike,
        dacoBetween,
        dacoNotBetween,
        dacoInList,
        dacoNotInList,
        dacoBlank,
        dacoNotBlank,
        dacoNone
    }

    public enum ParamOrigin
    {
        bpQuery,
        bpReportVariable,
        bpProcess
    }

    /// <summary>
    /// Implicitly 0 to 5, from First through RefreshRecord.
    /// </summary>
    public enum RecordDirection
    {
        First,
        Next,
        Prior,
        Last,
        RefreshAll,
        RefreshRecord
    }

    public delegate void BeforeInitializeDelegate(IRemoteDataComponentService pSender, RPCBuffer pInitBuffer);

    /// <summary>
    /// Each handler must assign pCanContinue before returning. When several handlers are attached,
    /// the caller sees the value from the last one invoked.
    /// </summary>
    public delegate void OnParamsRequestedDelegate(IRemoteDataComponentService pSender, RemoteParamStorage pParams, out bool pCanContinue);

    public interface IRemoteDataComponentService : IRemoteBaseComponentService
    {
        event BeforeInitializeDelegate beforeInitialize;
        event OnParamsRequestedDelegate onParamsRequested;

        RemoteParamStorage paramsData { get; }
        BindableBuffer recordsData { get; }
        RPCBuffer headersData { get; }

        Task<(bool success, string message)> getFirstRecord(bool pContinueOnCapturedContext = false);
        Task<(bool success, string message)> getNextRecord(bool pContinueOnCapturedContext = false);
        Task<(bool success, string message)> getPriorRecord(bool pContinueOnCapturedContext = false);
        Task<(bool success, string message)> getLastRecord(bool pContinueOnCapturedContext = false);
        Task<(bool success, string message)> refresh(bool pContinueOnCapturedContext = false);
        Task<(bool success, string message)> filter(RPCBuffer pFilterInfo, bool pContinueOnCapturedContext = false);
        Task<(bool success, string message)> setParams(RPCBuffer pBuffer);
        /// <summary>
        /// Reports whether the field's blob is already held locally; fetchBlob is the call that
        /// retrieves it.
        /// </summary>
        bool blobIsCached(RPCField pField);
        /// <summary>
        /// The context and callback are both optional and default to null. The callback receives
        /// the field and the fetched value as an object.
        /// </summary>
        void fetchBlob(RPCField pField, SynchronizationContext pContext = null, Action<RPCField, object> pOnBlobFetched = null);
    }
}
