/*
 * Makes an RPC buffer usable for data binding by showing each record as a string-keyed dictionary.
 * BindableBuffer overrides the buffer's factories so that records are BindableRecord instances and
 * the record store is an observable list of DictionaryWrapper objects. Each record builds exactly
 * one wrapper in its constructor, and implicit conversions move between the record and that
 * wrapper. The wrapper resolves keys through fieldIndexByName, reads and writes values through
 * asVariant, and forwards its change events to the record. BufferValueCollection is a read-only
 * view of the same values in fieldNames order.
 */
using System;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;

namespace PelneRix.Buffer
{
  /// <summary>
  /// Its Count comes from the buffer's field names alone, so it can be larger than
  /// DictionaryWrapper.Count when a record has fewer allocated fields.
  /// </summary>
  public class BufferValueCollection : ICollection<object>, IReadOnlyCollection<object>
  {
    private readonly DictionaryWrapper _owner;

    public BufferValueCollection(DictionaryWrapper pOwner)
    {
      _owner = pOwner;
    }

    public int Count
    {
      get { return _owner.bufferOwner.fieldNames.Count; }
    }

    bool ICollection<object>.IsReadOnly
    {
      get { return true; }
    }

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
      // A null item returns false even if a field currently holds null.
      if (pItem == null)
        return false;
      foreach (var loopKeyValue in _owner.bufferOwner.fieldNames) {
        if (pItem.Equals(_owner.recordOwner[loopKeyValue.Key].asVariant))
          return true;
      }
      return false;
    }

    void ICollection<object>.CopyTo(object[] pArray, int pArrayIndex)
    {
      if (pArray == null)
        throw new ArgumentNullException("pArray");
      // An index equal to Length is allowed; the size check below then rejects it unless there are
      // no field names to copy.
      if (pArrayIndex < 0 || pArrayIndex > pArray.Length)
        throw new ArgumentOutOfRangeException("pArrayIndex");
      if (pArray.Length - pArrayIndex < _owner.bufferOwner.fieldNames.Count)
        throw new ArgumentException("Array is too small.", "pArray");
      int loopI = pArrayIndex;
      foreach (var loopKeyValue in _owner.bufferOwner.fieldNames) {
        // Each value is fetched through the record's name indexer, not through the index stored in
        // the fieldNames entry.
        pArray[loopI++] = _owner.recordOwner[loopKeyValue.Key].asVariant;
      }
    }

    IEnumerator<object> IEnumerable<object>.GetEnumerator()
    {
      foreach (var loopKeyValue in _owner.bufferOwner.fieldNames) {
        yield return _owner.recordOwner[loopKeyValue.Key].asVariant;
      }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return ((IEnumerable<object>)this).GetEnumerator();
    }
  }

  public class DictionaryWrapper : IDictionary<string, object>, INotifyPropertyChanged, INotifyPropertyChanging
  {
    private BufferValueCollection _values;

    public BindableRecord recordOwner { get; }
    public RPCBuffer bufferOwner { get; }

    public DictionaryWrapper(BindableRecord pOwner)
    {
      recordOwner = pOwner;
      bufferOwner = pOwner.buffer;
    }

    /// <summary>
    /// Handlers are attached to the record itself, so they fire whenever the record raises a
    /// change, such as in refreshBindings.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged
    {
      add { ((INotifyPropertyChanged)recordOwner).PropertyChanged += value; }
      remove { ((INotifyPropertyChanged)recordOwner).PropertyChanged -= value; }
    }

    public event PropertyChangingEventHandler PropertyChanging
    {
      add { ((INotifyPropertyChanging)recordOwner).PropertyChanging += value; }
      remove { ((INotifyPropertyChanging)recordOwner).PropertyChanging -= value; }
    }

    public object this[string pKey]
    {
      get {
        int loopIndex = bufferOwner.fieldIndexByName(pKey);
        // A name the buffer does not know (negative index) or a field this record has not
        // allocated yet reads as null instead of throwing.
        if (loopIndex < 0 || loopIndex >= recordOwner.fieldCount)
          return null;
        return recordOwner[loopIndex].asVariant;
      }
      set {
        int loopIndex = bufferOwner.fieldIndexByName(pKey);
        // A field defined on the buffer after this record was created has an index at or past
        // fieldCount, so the record is extended before the write.
        if (loopIndex >= recordOwner.fieldCount)
          recordOwner.appendMissingFields();
        recordOwner[loopIndex].asVariant = value;
      }
    }

    public ICollection<string> Keys
    {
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

    public int Count
    {
      // Worked case: 5 field names and 3 allocated fields give 3; null fieldNames gives 0.
      get { return Math.Min(bufferOwner.fieldNames?.Count ?? 0, recordOwner.fieldCount); }
    }

    public bool IsReadOnly
    {
      get { return false; }
    }

    public void Add(string pKey, object pValue)
    {
      // An existing key is not rejected; the value is assigned through the record's name indexer,
      // so a second Add replaces the first value.
      recordOwner[pKey].asVariant = pValue;
    }

    public void Add(KeyValuePair<string, object> pItem)
    {
      Add(pItem.Key, pItem.Value);
    }

    public void Clear()
    {
      recordOwner.clear();
    }

    public bool ContainsKey(string pKey)
    {
      int loopIndex = bufferOwner.fieldIndexByName(pKey);
      return (loopIndex >= 0 && loopIndex < recordOwner.fieldCount);
    }

    public bool Contains(KeyValuePair<string, object> pItem)
    {
      // Only the key is checked; the pair's value is ignored.
      return ContainsKey(pItem.Key);
    }

    public bool Remove(string pKey)
    {
      // Removing sets the value to null and keeps the field, so Keys and Count do not change.
      int loopIndex = bufferOwner.fieldIndexByName(pKey);
      if (loopIndex >= 0 && loopIndex < recordOwner.fieldCount) {
        recordOwner[loopIndex].asVariant = null;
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
      int loopIndex = bufferOwner.fieldIndexByName(pKey);
      if (loopIndex >= 0 && loopIndex < recordOwner.fieldCount) {
        pValue = recordOwner[loopIndex].asVariant;
        return true;
      }
      else {
        pValue = null;
        return false;
      }
    }

    public void CopyTo(KeyValuePair<string, object>[] pArray, int pArrayIndex)
    {
      if (pArray == null)
        throw new ArgumentNullException("pArray");
      if (pArrayIndex < 0 || pArrayIndex > pArray.Length)
        throw new ArgumentOutOfRangeException("pArrayIndex");
      if (pArray.Length - pArrayIndex < bufferOwner.fieldNames.Count)
        throw new ArgumentException("Array is too small.", "pArray");
      int loopI = pArrayIndex;
      foreach (var loopKeyValue in bufferOwner.fieldNames) {
        pArray[loopI++] = new KeyValuePair<string, object>(loopKeyValue.Key, recordOwner[loopKeyValue.Key].asVariant);
      }
    }

    public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
    {
      foreach (var loopKeyValue in bufferOwner.fieldNames) {
        yield return new KeyValuePair<string, object>(loopKeyValue.Key, recordOwner[loopKeyValue.Key].asVariant);
      }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    /// <summary>
    /// Converting a wrapper back to a record returns the record it was built for.
    /// </summary>
    public static implicit operator RPCRecord(DictionaryWrapper pValue)
    {
      return pValue.recordOwner;
    }

    public static implicit operator DictionaryWrapper(RPCRecord pValue)
    {
      // A record that is not a BindableRecord, or a null record, converts to null.
      return (pValue as BindableRecord)?._dictionaryWrapper;
    }
  }

  /// <summary>
  /// Because the wrapper is created once in the constructor, every conversion of the same record
  /// returns the same wrapper instance, which keeps list entries and bindings consistent.
  /// </summary>
  public class BindableRecord : RPCRecord
  {
    internal readonly DictionaryWrapper _dictionaryWrapper;

    public BindableRecord(RPCBuffer pOwner)
      : base(pOwner)
    {
      _dictionaryWrapper = new DictionaryWrapper(this);
    }

    public static implicit operator BindableRecord(DictionaryWrapper pValue)
    {
      return pValue.recordOwner;
    }

    public static implicit operator DictionaryWrapper(BindableRecord pValue)
    {
      return pValue._dictionaryWrapper;
    }

    /// <summary>
    /// Raises a notification for each allocated field index so bound views reread every value.
    /// </summary>
    public void refreshBindings()
    {
      for (int loopI = 0; loopI < fieldCount; ++loopI) {
        notifyChanged(loopI);
      }
    }
  }

  /// <summary>
  /// The base buffer stores and reads records through IBufferDataList, while binding clients see
  /// wrappers; the getter converts back with the wrapper-to-record operator.
  /// </summary>
  public class BindableBufferDataList : ObservableCollection<DictionaryWrapper>, IBufferDataList
  {
    RPCRecord IBufferDataList.this[int pIndex] {
      get { return this[pIndex]; }
      // A record that is not a BindableRecord casts to null and is stored as a null entry.
      set { this[pIndex] = (DictionaryWrapper)value; }
    }

    int IBufferDataList.count {
      get { return Count; }
    }

    void IBufferDataList.add(RPCRecord pRec)
    {
      Add((DictionaryWrapper)pRec);
    }

    void IBufferDataList.removeAt(int pIndex)
    {
      RemoveAt(pIndex);
    }

    IEnumerator<RPCRecord> IEnumerable<RPCRecord>.GetEnumerator()
    {
      foreach (var loopRec in this) {
        yield return loopRec;
      }
    }

    public void refreshBindings()
    {
      // A Reset tells listeners to reread the whole list, covering changes that were not raised
      // item by item.
      OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }
  }

  public class BindableBuffer : RPCBuffer
  {
    private BindableBufferDataList _bindingRecords;

    protected override RPCRecord newRecordInstance()
    {
      return new BindableRecord(this);
    }

    /// <summary>
    /// The reference is kept so that bindingSource returns the same list the base buffer fills.
    /// </summary>
    protected override IBufferDataList newRecordCollection()
    {
      _bindingRecords = new BindableBufferDataList();
      return _bindingRecords;
    }

    public BindableBufferDataList bindingSource {
      get {
        // raiseError is reached when no field names are set up.
        if (fieldNames == null || fieldNames.Count == 0) 
          raiseError("Cannot access binding list before setting up field names and types.");
        return _bindingRecords;
      }
    }

    public BindableRecord getBindableRecord(int pIndex)
    {
      // The explicit cast fails if getRecord returns a record of another type.
      return (BindableRecord)getRecord(pIndex);
    }
  }
}
