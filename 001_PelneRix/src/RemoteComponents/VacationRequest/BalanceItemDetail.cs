/*
 * Holds one labelled numeric entry of a vacation balance breakdown, built either from a label and
 * value directly or from an RPC record whose field 0 is the label and field 1 the value.
 */
using PelneRix.Buffer;

namespace PelneRix.RemoteComponents.VacationRequest
{
    public class BalanceItemDetail
    {
        public BalanceItemDetail(string pLabel, double pValue)
        {
            label = pLabel;
            value = pValue;
        }

        public BalanceItemDetail(RPCRecord pRec)
        {
            loadFromRPCRecord(pRec);
        }

        public BalanceItemDetail loadFromRPCRecord(RPCRecord pRec)
        {
            label = pRec[0].asString;
            value = pRec[1].asFloat;
            return this;
        }

        public double value { get; private set; }
        public string label { get; private set; }

    }
}
