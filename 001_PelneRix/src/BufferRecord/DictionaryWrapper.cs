/*
 * Exposes one BindableRecord as an IDictionary<string, object> keyed by the buffer's field names,
 * so binding code can read and write fields by name. Names are resolved to indexes through
 * bufferOwner.fieldIndexByName, and values pass through the record's asVariant. Property change
 * events are forwarded to the record. The lookup members count a name as present only when its
 * index falls inside the record's fieldCount, while Keys, enumeration and CopyTo walk every buffer
 * field name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using PelneRix.Buffer;

namespace PelneRix.BufferRecord
{
    #pragma warning disable CA2227

    public class DictionaryWrapper : IDictionary<string, object>, INotifyPropertyChanged, INotifyPropertyChanging
    {
        /// <summary>
        /// Created on the first read of Values and reused afterwards.
        /// </summary>
        private BufferValueCollection _values;

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Subscriptions attach to the owning record's own event, so notifications are raised
            // by the record rather than by this wrapper.
            add
            {
                ((INotifyPropertyChanged)recordOwner).PropertyChanged += value;
            }
            remove
            {
                ((INotifyPropertyChanged)recordOwner).PropertyChanged -= value;
            }
        }

        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                ((INotifyPropertyChanging)recordOwner).PropertyChanging += value;
            }
            remove
            {
                ((INotifyPropertyChanging)recordOwner).PropertyChanging -= value;
            }
        }

        public BindableRecord recordOwner { get; }
        public RPCBuffer bufferOwner { get; }

        public DictionaryWrapper(BindableRecord pOwner)
        {
            this.recordOwner = pOwner;
            this.bufferOwner = pOwner.buffer;
        }

        public object this[string pKey]
        {
            // An unknown name or an index past the record's fields returns null, so a missing
            // field reads the same as a null value.
            get {
                int index = bufferOwner.fieldIndexByName(pKey);
                if (index < 0 || index >= recordOwner.fieldCount)
                    return null;

                return recordOwner[index].asVariant;
            }
            set {
                int index = bufferOwner.fieldIndexByName(pKey);
                // When the name maps past the record's current fields, appendMissingFields is
                // called before the value is assigned.
                if (index >= recordOwner.fieldCount)
                    recordOwner.appendMissingFields();
                recordOwner[index].asVariant = value;
            }
        }

        public ICollection<string> Keys
        {
            // This is the buffer's full name set, so Keys can list more entries than Count when
            // the record holds fewer fields than the buffer defines.
            get { return bufferOwner.fieldNames.Keys; }
        }

        public ICollection<object> Values
        {
            get {
                if (_values == null)
                    _values = new BufferValueCollection(this);
                return _values;
            }
        }

        /// <summary>
        /// This is the smaller of the buffer's name count (0 when fieldNames is null) and the
        /// record's fieldCount, so 5 names over a 3-field record give 3.
        /// </summary>
        public int Count => Math.Min(bufferOwner.fieldNames?.Count ?? 0, recordOwner.fieldCount);

        public bool IsReadOnly => false;

        public void Add(string pKey, object pValue)
        {
            // There is no duplicate check here; an existing key is written through the record's
            // name indexer like any other.
            recordOwner[pKey].asVariant = pValue;
        }

        public void Add(KeyValuePair<string, object> pItem)
        {
            Add(pItem.Key, pItem.Value);
        }
        
        public void Clear()
        {
            // Delegates to the record's clear.
            recordOwner.clear();
        }

        public bool ContainsKey(string pKey)
        {
            var lIndex = bufferOwner.fieldIndexByName(pKey);
            return lIndex >= 0 && lIndex < recordOwner.fieldCount;
        }

        /// <summary>
        /// Only the key is checked; the pair's value is ignored.
        /// </summary>
        public bool Contains(KeyValuePair<string, object> pItem)
        {
            return ContainsKey(pItem.Key);
        }

        public bool Remove(string pKey)
        {
            var lIndex = bufferOwner.fieldIndexByName(pKey);

            // A field cannot be deleted, so its value is set to null and true is returned. Keys
            // and Count stay the same.
            if (lIndex >= 0 && lIndex < recordOwner.fieldCount)
            {
                recordOwner[lIndex].asVariant = null;
                return true;
            }
            return false;
        }

        public bool Remove(KeyValuePair<string, object> pItem)
        {
            return Remove(pItem.Key);
        }

        public bool TryGetValue(string pKey, out object pValue)
        {
            int lIndex = bufferOwner.fieldIndexByName(pKey);
            if (lIndex >= 0 && lIndex < recordOwner.fieldCount)
            {
                pValue = recordOwner[lIndex].asVariant;
                return true;
            }
            pValue = null;
            return false;
        }

        /// <summary>
        /// The room check uses the buffer's name count, matching the one pair written per field
        /// name below.
        /// </summary>
        public void CopyTo(KeyValuePair<string, object>[] pArray, int pArrayIndex)
        {
            if (pArray == null)
                throw new ArgumentNullException(nameof(pArray));
            if (pArrayIndex < 0 || pArrayIndex > pArray.Length)
                throw new ArgumentOutOfRangeException(nameof(pArrayIndex));
            if ((pArray.Length - pArrayIndex) < bufferOwner.fieldNames.Count)
                throw new ArgumentException("Array is too small.", nameof(pArray));

            int lIndex = pArrayIndex;
            foreach (var kvp in bufferOwner.fieldNames)
            {
                pArray[lIndex++] = new KeyValuePair<string, object>(kvp.Key, this.recordOwner[kvp.Key].asVariant);
            }
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            // Each value is read through the record's name indexer for every buffer field name,
            // with no fieldCount bound as TryGetValue has.
            foreach (var kvp in bufferOwner.fieldNames)
            {
                yield return new KeyValuePair<string, object>(kvp.Key, recordOwner[kvp.Key].asVariant);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public static implicit operator RPCRecord(DictionaryWrapper pValue) => pValue.recordOwner;
        /// <summary>
        /// Returns null for any record that is not a BindableRecord.
        /// </summary>
        public static implicit operator DictionaryWrapper(RPCRecord pValue) => (pValue as BindableRecord)?._dictionaryWrapper;
    }
}
