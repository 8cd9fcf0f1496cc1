/*
 * Describes one object that a work area permits: an id, a name, parameters, a report flag and a
 * form workflow transaction id, built directly or from a server record.
 */
using PelneRix.Buffer;
using System;

namespace PelneRix.RemoteComponents.WorkArea
{
    public class ObjectAllowed
    {
        public int id
        {
            get;
            private set;
        }

        public string name
        {
            get;
            private set;
        }

        public string parameter
        {
            get;
            private set;
        }

        public string additionalParameters
        {
            get;
            private set;
        }

        public bool isReport
        {
            get;
            private set;
        }

        public int formWfTransactionId 
        { 
            get; 
            private set; 
        }

        public ObjectAllowed(int pId, string pName, string pParameter, string pAdditionalParameters, bool pIsReport, int pFormWfTransactionId)
        {
            id = pId;
            name = pName;
            parameter = pParameter;
            additionalParameters = pAdditionalParameters;
            isReport = pIsReport;
            formWfTransactionId = pFormWfTransactionId;
        }

        /// <summary>
        /// The record is read at scattered positions: id from field 1, parameter from 2, name from
        /// 6, additional parameters from 8, report flag from 13 and transaction id from 17. A
        /// record with fewer than 18 fields is rejected with ArgumentException before anything is
        /// read.
        /// </summary>
        public ObjectAllowed(RPCRecord pRec)
        {
            if (pRec.fieldCount < 18)
                throw new ArgumentException("Invalid format for record");

            id = pRec[1].asInteger;
            name = pRec[6].asString;
            parameter = pRec[2].asString;
            additionalParameters = pRec[8].asString;
            isReport = pRec[13].asBoolean;
            formWfTransactionId = pRec[17].asInteger;
        }

        /// <summary>
        /// Shows only id and name, for example "id: 7 - Name: Sales".
        /// </summary>
        public override string ToString()
        {
            return $"id: {id} - Name: {name}";
        }
    }
}
