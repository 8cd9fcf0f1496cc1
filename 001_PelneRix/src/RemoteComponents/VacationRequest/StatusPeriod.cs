/*
 * Holds one vacation period's state, built from explicit values or from a three-field RPC record;
 * both paths turn the numeric status into a VacationPeriodStatus and upper-case the status text.
 */
using PelneRix.Buffer;

namespace PelneRix.RemoteComponents.VacationRequest
{
    public class StatusPeriod
    {
        public StatusPeriod(int pNroStatus, string pDssStatus, string pDssPeriod)
        {
            this.status = this.getVacationPeriodStatus(pNroStatus);
            this.dssStatus = pDssStatus.ToUpper();
            this.dssPeriod = pDssPeriod;
        }

        public StatusPeriod(RPCRecord pRec)
        {
            loadFromRPCRecord(pRec);
        }

        /// <summary>
        /// Reads field 0 as the status number, field 1 as the status text and field 2 as the period
        /// text. It returns the same instance, so a caller can reload and use it in one expression.
        /// </summary>
        public StatusPeriod loadFromRPCRecord(RPCRecord pRec)
        {
            this.status = this.getVacationPeriodStatus(pRec[0].asInteger);
            this.dssStatus = pRec[1].asString.ToUpper();
            this.dssPeriod = pRec[2].asString;

            return this;
        }

        public string dssStatus { get; set; }
        public VacationPeriodStatus status { get; set; }
        public string dssPeriod { get; set; }

        private VacationPeriodStatus getVacationPeriodStatus(int pNroStatus)
        {
            // Codes 1 to 5 map to fixed statuses. Any other value, including 0 or a negative,
            // yields vpsUnknown instead of failing.
            switch (pNroStatus)
            {
                case 1:
                    return VacationPeriodStatus.vpsPendingSchedule;
                case 2:
                    return VacationPeriodStatus.vpsScheduled;
                case 3:
                    return VacationPeriodStatus.vpsTaken;
                case 4:
                    return VacationPeriodStatus.vpsWaitingApproval;
                case 5:
                    return VacationPeriodStatus.vpsScheduledAuto;
                default:
                    return VacationPeriodStatus.vpsUnknown;
            }
        }
    }
}
