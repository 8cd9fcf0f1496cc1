/*
 * Constants shared by the RPC client: the handle value treated as invalid, a connection-lost
 * marker, the accepted transport protocol revision range, two RPC status codes, and the server
 * classes used, each with a version range.
 */
using System.Collections.Generic;

namespace PelneRix.Client
{
    /// <summary>
    /// Constantes relacionadas ao cliente RPC.
    /// </summary>
    public static class RPCClientConsts
    {
        /// <summary>
        /// isValidRemoteHandle rejects both this value and 0, so valid handles run from 1 to
        /// uint.MaxValue - 1.
        /// </summary>
        public const uint INVALID_HANDLE = uint.MaxValue;
        public const string CONNECTION_LOST_ERROR_STR = "<connectionLost>";
        /// <summary>
        /// Minimum and maximum are both 1, so the range admits a single revision.
        /// </summary>
        public const int MINIMUM_TRANSPORT_PROTOCOL_REVISION = 1;
        public const int MAXIMUM_TRANSPORT_PROTOCOL_REVISION = 1;

        public const uint RPC_EXECUTE_COMPLETE = 25; // "EXECUTE COMPLETE."
        public const uint RPC_RPC_SKT_PROC_NOT_FOUND = 101; // "SERVER CLASS NAME NOT FOUND"

        /// <summary>
        /// Lista de todas as classes para trabalhar em modo offline e suas respectivas versões.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, (int minimum, int maximum)> SERVER_CLASSES_USED = new Dictionary<string, (int minimum, int maximum)>
        {
            { "QueryDashboardProvider", (1, 1) },
            { "TimesheetMobile", (1, 1) },
            { "MobilePayslip", (1, 1) },
            { "TallarioMobileSessionObject", (1, 1) },
            { "WorkAreaHierarquiaProvider", (1, 1) },
            { "VirtualClockInClockOutMobile", (1, 1) },
            { "PendenciasWFGrid", (1, 1) },
            { "WorkFlowInspectorWithoutCheckAccessProvider", (1, 1) },
            { "ConRCConsultaMobileGrid", (1, 1) },
            { "SolicitacaoFeriasProvider", (1, 1) },
            { "PrintManager", (1, 1) },
            { "RunningObjects", (1, 1) },
            { "MobileReportDownloader", (1, 1) },
            { "ExecuteSingleReportsMobile", (1, 1) },
            { "DocumentosDigitalizadosContratadoGrid", (-1, 1) },
            { "DocumentosDigitalizadosAssinarContratado", (-1, 1) }
        };
    }
}
