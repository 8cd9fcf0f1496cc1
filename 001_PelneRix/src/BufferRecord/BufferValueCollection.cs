/*
 * Read-only view of one record's field values, in the order of the buffer's fieldNames, returned
 * by DictionaryWrapper.Values. Every read goes back through the owner's recordOwner by field name
 * and asVariant, so each enumeration reflects the record's current values. Members that would
 * change the collection throw NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PelneRix.BufferRecord
{
    public class BufferValueCollection : ICollection<object>, IReadOnlyCollection<object>
    {
        private readonly DictionaryWrapper _owner;

        public BufferValueCollection(DictionaryWrapper pOwner)
        {
            _owner = pOwner;
        }

        /// <summary>
        /// Count follows the buffer's field names, not the record's fieldCount.
        /// DictionaryWrapper.Count instead takes the smaller of the two.
        /// </summary>
        public int Count => _owner.bufferOwner.fieldNames.Count;

        bool ICollection<object>.IsReadOnly => true;

        void ICollection<object>.Add(object pItem)
        {
            throw new NotSupportedException();
        }

        void ICollection<object>.Clear()
        {
            throw new NotSupportedException();
        }

        bool ICollection<object>.Remove(object pItem)
        {
            throw new NotSupportedException();
        }

        bool ICollection<object>.Contains(object pItem)
        {
            // A null item is reported absent even when a field holds null. Any other item is found
            // by a linear scan that calls Equals against each field value.
            if (pItem == null)
                return false;

            foreach (var itemInfo in _owner.bufferOwner.fieldNames)
            {
                if (pItem.Equals(_owner.recordOwner[itemInfo.Key].asVariant))
                    return true;
            }
            return false;
        }

        void ICollection<object>.CopyTo(object[] pArray, int pArrayIndex)
        {
            if (pArray == null)
                throw new ArgumentNullException(nameof(pArray));
            if (pArrayIndex < 0 || pArrayIndex > pArray.Length)
                throw new ArgumentOutOfRangeException(nameof(pArrayIndex));
            // There must be one slot per field name from the start index on, so copying 3 fields
            // at index 2 needs an array of at least 5.
            if ((pArray.Length - pArrayIndex) < _owner.bufferOwner.fieldNames.Count)
                throw new ArgumentException("Array is too small.", nameof(pArray));

            int lIndex = pArrayIndex;
            foreach (var kvp in _owner.bufferOwner.fieldNames)
            {
                pArray[lIndex++] = _owner.recordOwner[kvp.Key].asVariant;
            }
        }

        IEnumerator<object> IEnumerable<object>.GetEnumerator()
        {
            foreach (var kvp in _owner.bufferOwner.fieldNames)
            {
                yield return _owner.recordOwner[kvp.Key].asVariant;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<object>)this).GetEnumerator();
        }
    }
}
