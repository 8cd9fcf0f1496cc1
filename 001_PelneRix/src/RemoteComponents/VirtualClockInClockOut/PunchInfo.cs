/*
 * Holds one punch from the server's history: an id plus separate date and time values, filled
 * directly or from an RPC record.
 */
using PelneRix.Buffer;
using System;

namespace PelneRix.RemoteComponents.VirtualClockInClockOut
{
    public class PunchInfo
    {
        public int id
        {
            get;
            private set;
        }
        public DateTime date
        {
            get;
            private set;
        }
        public DateTime time
        {
            get;
            private set;
        }

        public PunchInfo(int pId, DateTime pDate, DateTime pTime)
        {
            id = pId;
            date = pDate;
            time = pTime;
        }
        public PunchInfo() { }

        /// <summary>
        /// Field 0 is the id, field 1 is read as a date and field 2 as a time.
        /// </summary>
        public PunchInfo(RPCRecord pRecord)
        {
            id = pRecord[0].asInteger;
            date = pRecord[1].asDate;
            time = pRecord[2].asTime;
        }
    }
}
