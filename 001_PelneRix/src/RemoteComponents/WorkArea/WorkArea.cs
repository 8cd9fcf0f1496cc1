/*
 * Represents a work area and its child areas, each child holding the objects allowed in it, built
 * from server data. loadFromRpcBuffer splits a buffer into the area's own row and its child rows.
 * locateObject and locateWorkflowObject then search the children's object lists in order.
 */
using PelneRix.Buffer;
using PelneRix.Utils;
using System;
using System.Collections.Generic;

namespace PelneRix.RemoteComponents.WorkArea
{
    public class WorkArea
    {
        public int id
        {
            get;
            private set;
        }

        public uint remoteHandle
        {
            get;
            set;
        }

        public string serverContext { get; set; } = "";

        public string name
        {
            get;
            private set;
        }

        public List<WorkAreaChildren> children
        {
            get;
            private set;
        }

        public WorkArea(int pId, string pName)
        {
            id = pId;
            name = pName;
            children = new List<WorkAreaChildren>();
        }

        public WorkArea(RPCRecord pRec)
        {
            if (pRec.fieldCount < 3 || pRec[0].asInteger == 0)
                throw new ArgumentException("Invalid format for record");

            id = pRec[2].asInteger;
            name = pRec[1].asString;
            children = new List<WorkAreaChildren>();
        }

        public WorkArea(RPCBuffer pBuffer)
        {
            children = new List<WorkAreaChildren>();
            loadFromRpcBuffer(pBuffer);
        }

        public WorkArea loadFromRpcBuffer(RPCBuffer pBuffer)
        {
            // Only a buffer of exactly one record is rejected. An empty buffer leaves id at 0 and
            // name unset.
            if (pBuffer.recordCount == 1)
                throw new ArgumentException("Invalid format for buffer");

            pBuffer.first();
            while(!pBuffer.eof)
            {
                // Rows with one field or none are skipped. A row whose first field is 0 supplies
                // this area's id (field 2) and name (field 1), and every other row becomes a
                // child; if several rows have a 0 first field, the last one wins.
                if (pBuffer.fieldCount > 1)
                {
                    if (pBuffer.fieldAsInt[0] == 0)
                    {
                        id = pBuffer.fieldAsInt[2];
                        name = pBuffer.fieldAsString[1];
                    }
                    else
                        children.Add(new WorkAreaChildren(pBuffer.currentRecord));
                }
                pBuffer.next();
            }

            return this;
        }

        public ObjectAllowed locateObject(int pObjectId)
        {
            ObjectAllowed objRet = null;
            // Children and their lists are searched in order, and the first match is returned, or
            // null if none matches.
            foreach (var child in children)
            {
                objRet = child.objects.Find(obj => obj.id == pObjectId);
                if (objRet != null)
                    break;
            }

            return objRet;
        }

        public ObjectAllowed locateWorkflowObject(int pFormWfTransactionId)
        {
            ObjectAllowed objRet = null;
            foreach (var child in children)
            {
                // Matches objects with id 633 whose formWfTransactionId equals the argument or
                // 33747. The first qualifying object in list order wins, even when an exact match
                // appears later.
                objRet = child.objects.Find(obj => obj.id == 633 && (obj.formWfTransactionId == pFormWfTransactionId || obj.formWfTransactionId == 33747));
                if (objRet != null)
                    break;
            }

            return objRet;
        }
    }
}
