/*
 * Holds one child work area and its allowed objects. It reads the same record layout WorkArea uses
 * for its own row: hierarchy in field 0, name in field 1 and id in field 2.
 */
using PelneRix.Buffer;
using System.Collections.Generic;

namespace PelneRix.RemoteComponents.WorkArea
{
    public class WorkAreaChildren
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

        public string hierarchy
        {
            get;
            private set;
        }

        public List<ObjectAllowed> objects
        {
            get;
            private set;
        }

        public WorkAreaChildren(int pId, string pName, string pHierarchy)
        {
            id = pId;
            name = pName;
            hierarchy = pHierarchy;
            objects = new List<ObjectAllowed>();
        }

        public WorkAreaChildren(RPCRecord pRec)
        {
            id = pRec[2].asInteger;
            name = pRec[1].asString;
            hierarchy = pRec[0].asString;
            objects = new List<ObjectAllowed>();
        }

        /// <summary>
        /// Appends by default, so calling it twice without pResetList duplicates objects. Records
        /// with two or fewer fields, or with field 15 true, are skipped.
        /// </summary>
        public void addObjectsFromBuffer(RPCBuffer pBuffer, bool pResetList = false)
        {
            if (pResetList)
                objects.Clear();

            foreach (RPCRecord record in pBuffer)
            {
                if (record.fieldCount > 2 && !record[15].asBoolean)
                     objects.Add(new ObjectAllowed(record));
            }
        }

        /// <summary>
        /// Returns the first object with the given id, or null.
        /// </summary>
        public ObjectAllowed locateObject(int pObjectId)
        {
            return objects.Find(obj => obj.id == pObjectId);
        }

    }
}
