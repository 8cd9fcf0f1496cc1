/*
 * Dashboard entry with an id and a name, filled from an RPC record by position: field 0 is read as
 * the integer id and field 1 as the string name.
 */
using PelneRix.Buffer;

namespace PelneRix.Models
{
    public class Dashboard
    {
        public int id { get; set; }
        public string name { get; set; }

        public Dashboard()
        {

        }

        public Dashboard(RPCRecord pRec)
        {
            loadFromRPCRecord(pRec);
        }

        public Dashboard(RPCBuffer pBuffer)
        {
            loadFromRPCBuffer(pBuffer);
        }

        public void loadFromRPCRecord(RPCRecord pRec)
        {
            id = pRec[0].asInteger;
            name = pRec[1].asString;
        }

        /// <summary>
        /// Reads whichever record the buffer is positioned on, so callers move the buffer to the
        /// wanted record first.
        /// </summary>
        public void loadFromRPCBuffer(RPCBuffer pBuffer)
        {
            loadFromRPCRecord(pBuffer.currentRecord);
        }

    }
}
