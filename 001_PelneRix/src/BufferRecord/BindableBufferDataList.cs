/*
 * Observable collection of DictionaryWrapper items that also serves as a buffer's IBufferDataList,
 * so one list backs both UI binding and RPCRecord access. The explicit interface members forward
 * to the collection and convert items through the implicit operators between DictionaryWrapper and
 * the record types.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using PelneRix.Buffer;

namespace PelneRix.BufferRecord
{
    public class BindableBufferDataList : ObservableCollection<DictionaryWrapper>, IBufferDataList
    {
        #region IList implementation

        RPCRecord IBufferDataList.this[int pIndex] {
            get {
                // The stored wrapper converts to RPCRecord through DictionaryWrapper's operator,
                // which returns its recordOwner.
                return this[pIndex];
            }
            set {
                // RPCRecord converts through DictionaryWrapper's operator, which yields null for a
                // record that is not a BindableRecord.
                this[pIndex] = (DictionaryWrapper)value;
            }
        }

        int IBufferDataList.count {
            get {
                return this.Count;
            }
        }

        void IBufferDataList.add(RPCRecord pRec)
        {
            this.Add((DictionaryWrapper)pRec);
        }

        void IBufferDataList.removeAt(int pIndex)
        {
            this.RemoveAt(pIndex);
        }

        IEnumerator<RPCRecord> IEnumerable<RPCRecord>.GetEnumerator()
        {
            foreach (DictionaryWrapper lRecord in this)
            {
                yield return lRecord;
            }
        }

        #endregion

        public void refreshBindings()
        {
            // Raises a Reset CollectionChanged event so listeners re-read the whole list.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
