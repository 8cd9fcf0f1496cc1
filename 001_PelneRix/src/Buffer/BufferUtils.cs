/*
 * Holds the typed field classes that each carry one value inside an RPC buffer record, plus small
 * helper types the buffer uses: a bookmark, field name and extra info descriptors, a
 * case-insensitive name dictionary, a record list exposed through IBufferDataList, and sort
 * comparers. Each field class sets its default field type and value in its constructor. Its
 * fieldType setter only accepts types from its own family. Each comparer holds one fixed key and
 * compares it against the record at a given index through its owner's compareKeys.
 */
using PelneRix.Utils;
using Newtonsoft.Json;
using System;
using System.IO;

namespace PelneRix.Buffer {
  internal class RPCStringField : RPCField {
    public string value { get; set; }

    public RPCStringField(RPCBuffer pBuffer, RPCRecord pRecord) : base(pBuffer, pRecord) {
      _fieldType = RPCFieldType.dtString;
      value = "";
    }

    /// <summary>
    /// The setter accepts only types that pass isStrType. Any other type throws
    /// InvalidOperationException and leaves the current type unchanged, and every field class
    /// follows the same pattern.
    /// </summary>
    public override RPCFieldType fieldType {
      get {
        return _fieldType;
      }
      set {
        if (!value.isStrType()) {
          throw new InvalidOperationException($"Not a valid FieldType.");
        }

        _fieldType = value;
      }
    }
  }

  internal class RPCBlobField : RPCField {
    /// <summary>
    /// The property is get-only, so the stream instance stays the same for the life of the field.
    /// Callers change the content by writing to the stream, not by replacing it.
    /// </summary>
    public MemoryStream value { get; }

    public RPCBlobField(RPCBuffer pBuffer, RPCRecord pRecord) : base(pBuffer, pRecord) {
      _fieldType = RPCFieldType.dtBlob;
      value = new MemoryStream();
    }

    public override RPCFieldType fieldType {
      get {
        return _fieldType;
      }
      set {
        if (!value.isBlobType()) {
          throw new InvalidOperationException($"Not a valid FieldType.");
        }

        _fieldType = value;
      }
    }
  }

  internal class RPCIntegerField : RPCField {
    public int value { get; set; }

    public RPCIntegerField(RPCBuffer pBuffer, RPCRecord pRecord) : base(pBuffer, pRecord) {
      _fieldType = RPCFieldType.dtInteger;
      value = 0;
    }

    public override RPCFieldType fieldType {
      get {
        return _fieldType;
      }
      set {
        if (!value.isIntType()) {
          throw new InvalidOperationException($"Not a valid FieldType.");
        }

        _fieldType = value;
      }
    }
  }

  internal class RPCDateTimeField : RPCField {
    public DateTime value { get; set; }

    /// <summary>
    /// The value is converted through the OLE Automation date, a double that counts days from 30
    /// Dec 1899 with the fraction as the time of day. For example, 1.5 maps to 31 Dec 1899 12:00.
    /// When isNotNull reports false for the value, the getter returns 0 instead of converting.
    /// </summary>
    public double asDelphiDateTime {
      get {
        if (!value.isNotNull()) {
          return 0;
        }

        return this.value.ToOADate();
      }
      set {
        this.value = DateTime.FromOADate(value);
      }
    }

    public RPCDateTimeField(RPCBuffer pBuffer, RPCRecord pRecord) : base(pBuffer, pRecord) {
      _fieldType = RPCFieldType.dtDateTime;
      // Because the constructor sets 0 through this property, value starts at 30 Dec 1899
      // midnight, not at DateTime.MinValue.
      asDelphiDateTime = 0;
    }

    public override RPCFieldType fieldType {
      get {
        return _fieldType;
      }
      set {
        if (!value.isDateType()) {
          throw new InvalidOperationException($"Not a valid FieldType.");
        }

        _fieldType = value;
      }
    }
  }

  internal class RPCBooleanField : RPCField {
    public bool value { get; set; }

    public RPCBooleanField(RPCBuffer pBuffer, RPCRecord pRecord) : base(pBuffer, pRecord) {
      _fieldType = RPCFieldType.dtBoolean;
      value = false;
    }

    public override RPCFieldType fieldType {
      get {
        return _fieldType;
      }
      set {
        // Unlike the other field families, which are checked by helper methods, boolean fields
        // accept exactly one type.
        if (value != RPCFieldType.dtBoolean) {
          throw new InvalidOperationException($"Not a valid FieldType.");
        }

        _fieldType = value;
      }
    }
  }

  internal class RPCFloatField : RPCField {
    public double value { get; set; }

    /// <summary>
    /// The value is exposed as a currency long scaled by 10000. For example, 12.34 reads as 123400,
    /// and writing 123400 sets value back to 12.34. Convert.ToDecimal throws OverflowException for
    /// NaN, infinity or magnitudes decimal can't hold, and ToOACurrency also throws when the result
    /// exceeds the long range.
    /// </summary>
    public long asDelphiCurrency {
      get {
        return decimal.ToOACurrency(Convert.ToDecimal(this.value));
      }
      set {
        this.value = Convert.ToDouble(decimal.FromOACurrency(value));
      }
    }

    public RPCFloatField(RPCBuffer pBuffer, RPCRecord pRecord) : base(pBuffer, pRecord) {
      // The field starts as dtExtended, but the setter accepts any type that passes isFloatType.
      _fieldType = RPCFieldType.dtExtended;
      value = 0;
    }

    public override RPCFieldType fieldType {
      get {
        return _fieldType;
      }
      set {
        if (!value.isFloatType()) {
          throw new InvalidOperationException($"Not a valid FieldType.");
        }

        _fieldType = value;
      }
    }
  }

  internal class RPCVariantField : RPCField {
    /// <summary>
    /// The value starts as null and can hold any object, including a boxed value type.
    /// </summary>
    public object value { get; set; }

    public RPCVariantField(RPCBuffer pBuffer, RPCRecord pRecord) : base(pBuffer, pRecord) {
      _fieldType = RPCFieldType.dtVariant;
      value = null;
    }

    public override RPCFieldType fieldType {
      get {
        return _fieldType;
      }
      set {
        if (value != RPCFieldType.dtVariant) {
          throw new InvalidOperationException($"Not a valid FieldType.");
        }

        _fieldType = value;
      }
    }
  }

  internal class RPCLargeIntField : RPCField {
    public long value { get; set; }

    public RPCLargeIntField(RPCBuffer pBuffer, RPCRecord pRecord) : base(pBuffer, pRecord) {
      _fieldType = RPCFieldType.dtLargeint;
      value = 0;
    }

    public override RPCFieldType fieldType {
      get {
        return _fieldType;
      }
      set {
        if (value != RPCFieldType.dtLargeint) {
          throw new InvalidOperationException($"Not a valid FieldType.");
        }

        _fieldType = value;
      }
    }
  }

  /// <summary>
  /// An immutable pair of positions that are captured together. As a readonly struct, copies handed
  /// out can't be altered afterward.
  /// </summary>
  public readonly struct RPCBufferBookMark {
    public int recordPointer { get; }
    public int currentIndex { get; }

    public RPCBufferBookMark(int pRecordPointer, int pCurrentIndex) {
      recordPointer = pRecordPointer;
      currentIndex = pCurrentIndex;
    }
  }

  public class EBufferError : Exception {
    public RPCBuffer bufferInstance { get; } = default;

    public EBufferError(string pMsg, RPCBuffer pBuffer) : base(pMsg) {
      bufferInstance = pBuffer;
    }

    /// <summary>
    /// The message is run through string.Format, so literal braces in pMsg must be doubled. A
    /// placeholder without a matching argument throws FormatException before the exception is
    /// created.
    /// </summary>
    public EBufferError(string pMsg, RPCBuffer pBuffer, params object[] pArgs) : base(string.Format(pMsg, pArgs)) {
      bufferInstance = pBuffer;
    }
  }

  public readonly struct RPCFieldExtraInfo {
    public object defaultValue { get; }
    public string fieldDescription { get; }
    public string fieldMask { get; }
    public bool isRequired { get; }
    public bool isReadOnly { get; }
    public int fieldId { get; }
    public int decimalSize { get; }
    public int tallarioType { get; }
    public byte languageId { get; }

    public RPCFieldExtraInfo(object pDefaultValue, string pDescription, string pMask, bool pRequired, bool pReadOnly,
    int pFieldId, int pDecimalSize, int pTallarioType, byte pLanguageId) {
      defaultValue = pDefaultValue;
      fieldDescription = pDescription;
      fieldMask = pMask;
      isRequired = pRequired;
      isReadOnly = pReadOnly;
      fieldId = pFieldId;
      decimalSize = pDecimalSize;
      tallarioType = pTallarioType;
      languageId = pLanguageId;
    }
  }

  public readonly struct RPCFieldNameInfo {
    public string fieldName { get; }
    public int index { get; }

    public RPCFieldType fieldType { get; }

    /// <summary>
    /// The extra info is nullable, so a field descriptor can exist with no description, mask or
    /// default value.
    /// </summary>
    public RPCFieldExtraInfo? extraInfo { get; }

    /// <summary>
    /// The in modifier passes the nullable struct by read-only reference, which avoids copying it
    /// at the call.
    /// </summary>
    public RPCFieldNameInfo(string pName, int pIndex, RPCFieldType pType, in RPCFieldExtraInfo? pExtraInfo) {
      fieldName = pName;
      index = pIndex;
      fieldType = pType;
      extraInfo = pExtraInfo;
    }
  }

  internal class RPCFieldNames : System.Collections.Generic.Dictionary<string, RPCFieldNameInfo> {
    /// <summary>
    /// Keys are compared with the invariant culture, ignoring case, so "Name" and "NAME" are the
    /// same key. Adding both throws ArgumentException.
    /// </summary>
    public RPCFieldNames() : base(System.StringComparer.Create(System.Globalization.CultureInfo.InvariantCulture, true)) {
    }
  }

  /// <summary>
  /// The interface's lowercase members are implemented explicitly and forward to the List members.
  /// They are reachable only through an IBufferDataList reference.
  /// </summary>
  internal class BufferDataList : System.Collections.Generic.List<RPCRecord>, IBufferDataList {
    RPCRecord IBufferDataList.this[int pIndex] {
      get {
        return this[pIndex];
      }
      set {
        this[pIndex] = value;
      }
    }

    int IBufferDataList.count => Count;

    void IBufferDataList.add(RPCRecord pRec) => Add(pRec);

    void IBufferDataList.removeAt(int pIndex) => RemoveAt(pIndex);
  }

  /// <summary>
  /// Every subclass passes the record at pIndex as the first argument to compareKeys and its stored
  /// key as the second. This keeps the sign of the result consistent across all key kinds.
  /// </summary>
  internal abstract class RPCBufferSortComparer {
    protected RPCBufferSort _owner = default;
    public abstract int compare(int pIndex);
  }

  internal class RPCBufferSortCompRecord : RPCBufferSortComparer {
    private readonly RPCRecord _record = default;

    public RPCBufferSortCompRecord(RPCBufferSort pOwner, RPCRecord pRecord) {
      this._owner = pOwner;
      this._record = pRecord;
    }

    public override int compare(int pIndex) {
      // The key here is a whole record, so it is compared record against record.
      return _owner.compareKeys(_owner.getRecord(pIndex), _record);
    }
  }

  internal class RPCBufferSortCompVariant : RPCBufferSortComparer {
    private readonly object[] _data = default;

    public RPCBufferSortCompVariant(RPCBufferSort pOwner, object[] pData) {
      _owner = pOwner;
      _data = pData;
    }

    public override int compare(int pIndex) {
      // Each array entry is one key value, matched against the record's key fields by the object[]
      // overload of compareKeys.
      return _owner.compareKeys(_owner.getRecord(pIndex), _data);
    }
  }

  internal class RPCBufferSortCompStr : RPCBufferSortComparer {
    private readonly string[] _data = default;

    public RPCBufferSortCompStr(RPCBufferSort pOwner, string[] pData) {
      _owner = pOwner;
      _data = pData;
    }

    public override int compare(int pIndex) {
      // The overload of compareKeys is chosen at compile time by the string[] key type.
      return _owner.compareKeys(_owner.getRecord(pIndex), _data);
    }
  }

  internal class RPCBufferSortCompInt : RPCBufferSortComparer {
    private readonly int[] _data = default;

    public RPCBufferSortCompInt(RPCBufferSort pOwner, int[] pData) {
      _owner = pOwner;
      _data = pData;
    }

    public override int compare(int pIndex) {
      // The int[] key selects its own compareKeys overload, so the subclasses differ only in the
      // type of key they hold.
      return _owner.compareKeys(_owner.getRecord(pIndex), _data);
    }
  }
}
