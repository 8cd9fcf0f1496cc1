/*
 * Holds one record of a buffer as an ordered list of typed fields, where a field's list position
 * is its field index. addField picks the field class from the type code, and deleteField disposes
 * and removes a field; both raise property-changing and property-changed notifications built from
 * the owning buffer's field names and macro map. saveToStream and loadFromStream write and read a
 * binary layout of an Int32 field count followed, for each field, by a type byte and a
 * type-specific payload. The owning buffer is shared state: it supplies names, macros and error
 * reporting, so Dispose clears the fields before it drops that reference.
 */
using System;
using Xamarin.Forms;

namespace PelneRix.Buffer
{   
    public class RPCRecord : System.Collections.Generic.IEnumerable<RPCField>, System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.INotifyPropertyChanging, IDisposable
    {

        /// <summary>
        /// Ordered field storage; a field's position here is the index used by the indexers, the
        /// notifications and the stream layout.
        /// </summary>
        private System.Collections.Generic.List<RPCField> _fields;
        public int recordIndex { get; internal set; }
        /// <summary>
        /// Owning buffer, used for field names, the macro map, name lookup and raiseError; it stays
        /// set until Dispose nulls it.
        /// </summary>
        public RPCBuffer buffer { get; private set; }


        /// <summary>
        /// Creates an empty RPCBuffer Record
        /// </summary>
        /// <param name="pOwner">The RPCBuffer that owns this record instance.</param>
        public RPCRecord(RPCBuffer pOwner)
        {
            // A record cannot work without its buffer, because notifications, name lookup and
            // error reporting all go through it.
            if (pOwner == null) throw new ArgumentNullException("Invalid buffer reference.");

            this.buffer = pOwner;

            _fields = new System.Collections.Generic.List<RPCField>();
        }


        public int fieldCount
        {
            get { return _fields.Count; }
        }

        System.Collections.Generic.IEnumerator<RPCField> System.Collections.Generic.IEnumerable<RPCField>.GetEnumerator()
        {
            // Enumerates in field-index order; because this is the List enumerator, adding or
            // deleting fields during a foreach throws InvalidOperationException.
            return _fields.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _fields.GetEnumerator();
        }

        #region NotifyPropertyChanged
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Occurs when a property value is changing.
        /// </summary>
        public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// Raises PropertyChanged under up to three names for one field: its buffer name if not
        /// blank, its index as text, and its macro wrapped in percent signs. For example, field 2
        /// named "Total" with macro "TOT" raises Total, 2 and %TOT%, and each of these also as
        /// Item[...]. The range check against fieldCount uses the current field count.
        /// </summary>
        internal void notifyChanged(int pFieldIndex)
        {
            // Returns early when nobody is subscribed, so no names are looked up in the buffer.
            if (PropertyChanged == null) return;
            if (pFieldIndex < 0 || pFieldIndex >= fieldCount) return;

            var name = buffer.fieldName[pFieldIndex];

            if (!String.IsNullOrWhiteSpace(name))
                this.notifyChanged(name);

            this.notifyChanged(pFieldIndex.ToString());

            string macro;
            if (buffer._fieldIndexMacro.TryGetValue(pFieldIndex, out macro))
                this.notifyChanged("%" + macro + "%");
        }

        /// <summary>
        /// Any exception from a handler is swallowed; if the first invoke throws, the Item[...]
        /// form for that name is not raised.
        /// </summary>
        private void notifyChanged(string pPropName)
        {
            try 
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(pPropName));
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Item[" + pPropName + "]"));
            } catch { }
        }

        /// <summary>
        /// Mirrors notifyChanged for PropertyChanging, using the same name, index and %macro% set,
        /// each also raised as Item[...].
        /// </summary>
        internal void notifyChanging(int pFieldIndex)
        {
            if (this.PropertyChanging == null) return;
            if (pFieldIndex < 0 || pFieldIndex >= fieldCount) return;

            var name = buffer.fieldName[pFieldIndex];

            if (!String.IsNullOrWhiteSpace(name))
                this.notifyChanging(name);

            this.notifyChanging(pFieldIndex.ToString());

            string macro;
            if (buffer._fieldIndexMacro.TryGetValue(pFieldIndex, out macro))
                this.notifyChanging("%" + macro + "%");

        }

        private void notifyChanging(string pPropName)
        {
            try
            {
                PropertyChanging?.Invoke(this, new System.ComponentModel.PropertyChangingEventArgs(pPropName));
                PropertyChanging?.Invoke(this, new System.ComponentModel.PropertyChangingEventArgs("Item[" + pPropName + "]"));
            } catch { }
        }

        /// <summary>
        /// Unsubscribes every handler on both events, so a disposed record keeps no references to
        /// its listeners.
        /// </summary>
        void clearNotifyEvents()
        {
            if (this.PropertyChanged != null)
                foreach (Delegate @delegate in this.PropertyChanged.GetInvocationList())
                    this.PropertyChanged -= (System.ComponentModel.PropertyChangedEventHandler)@delegate;

            if (this.PropertyChanging != null)
                foreach (Delegate @delegate in this.PropertyChanging.GetInvocationList())
                    this.PropertyChanging -= (System.ComponentModel.PropertyChangingEventHandler)@delegate;
        }

        #endregion

        #region Record Complete Manipulation

        /// <summary>
        /// Adds a new field to the record and updates the control for updated buffer size
        /// </summary>
        /// <param name="pFieldType">The Delphi type of the field</param>
        /// <param name="pFieldIndex">The Buffer index for the field. If we are not using a buffer pass -1 to append the field at the end</param>
        /// <returns>The newly created filed</returns>
        public RPCField addField(RPCFieldType pFieldType, int pFieldIndex = -1)
        {
            // Announces the index the new field will occupy: the current count when appending,
            // otherwise the requested insert position.
            notifyChanging(pFieldIndex < 0 ? _fields.Count : pFieldIndex);

            RPCField Result = null;
            // Several type codes share one field class; for example, dtInteger, dtWord and dtByte
            // all become RPCIntegerField.
            switch (pFieldType)
            {
                case RPCFieldType.dtNotTyped:
                case RPCFieldType.dtString:
                    Result = new RPCStringField(buffer, this);
                    break;
                case RPCFieldType.dtInteger:
                case RPCFieldType.dtWord:
                case RPCFieldType.dtByte:
                    Result = new RPCIntegerField(buffer, this);
                    break;
                case RPCFieldType.dtLargeint:
                    Result = new RPCLargeIntField(buffer, this);
                    break;
                case RPCFieldType.dtDateTime:
                case RPCFieldType.dtTime:
                case RPCFieldType.dtDate:
                    Result = new RPCDateTimeField(buffer, this);
                    break;
                case RPCFieldType.dtBoolean:
                    Result = new RPCBooleanField(buffer, this);
                    break;
                case RPCFieldType.dtExtended:
                case RPCFieldType.dtCurrency:
                    Result = new RPCFloatField(buffer, this);
                    break;
                case RPCFieldType.dtBlob:
                case RPCFieldType.dtByteArray:
                case RPCFieldType.dtObject:
                    Result = new RPCBlobField(buffer, this);
                    break;
                case RPCFieldType.dtVariant:
                    Result = new RPCVariantField(buffer, this);
                    break;
                default:
                    buffer.raiseError("Unknown type {0}.", pFieldType);
                    break;
            }

            // Stores the exact type code on the shared class, so saveFieldToStream and ToString
            // can still tell, for example, a dtWord from a dtInteger.
            Result.fieldType = pFieldType;

            // Inserting shifts the existing fields at and after pFieldIndex up by one; a negative
            // index appends.
            if (pFieldIndex >= 0)
                _fields.Insert(pFieldIndex, Result);
            else
                _fields.Add(Result);

            // Reports the index where the field landed; after an append this is Count-1.
            notifyChanged(pFieldIndex < 0 ? _fields.Count - 1 : pFieldIndex);

            return Result;
        }

        /// <summary>
        /// Runs in this order: changing notification, field Dispose, list removal, then changed
        /// notification. The indexer validates pIndex through raiseError before anything is
        /// removed.
        /// </summary>
        public void deleteField(int pIndex)
        {
            notifyChanging(pIndex);
            this[pIndex].Dispose();
            _fields.RemoveAt(pIndex);
            notifyChanged(pIndex);
        }

        public void clear()
        {
            // Always deletes index 0 until none remain, so every field is disposed and notified in
            // turn.
            while (this.fieldCount > 0)
                this.deleteField(0);
        }

        /// <summary>
        /// Matches by reference identity, not by value, and returns -1 when the field is not in
        /// this record.
        /// </summary>
        internal int indexOfField(RPCField pField)
        {
            for (int Idx = 0; Idx < this._fields.Count; Idx++) if (object.ReferenceEquals(pField, this._fields[Idx])) return Idx;
            return -1;
        }

        /// <summary>
        /// Helper to set proper field types and sizes.
        /// </summary>
        /// <param name="pField">returns a valid RPCField with the proper type and size.</param>
        public void adjustFieldSizeAndType(ref RPCField pField, RPCFieldType pFieldType, int pFieldIndex, long pFieldSize = 0)
        {
            // A type mismatch replaces the field at the same index with a fresh one of the
            // requested type, and the ref parameter hands the caller the new instance.
            if (pField.fieldType != pFieldType)
            {
                this.deleteField(pFieldIndex);
                pField = this.addField(pFieldType, pFieldIndex);
            }

            // Blob-like fields are built by addField as RPCBlobField, so the cast holds. Their
            // stream is resized to pFieldSize, with negative sizes clamped to 0, and rewound to
            // position 0.
            if (pField.fieldType.isBlobType())
            {
                var _s = (((RPCBlobField)pField).value);
				_s.SetLength(Math.Max(0, pFieldSize));
				_s.Seek(0, System.IO.SeekOrigin.Begin);
            }
        }

        /// <summary>
        /// Pads the record up to the highest field index known to the buffer's fieldNames. Each
        /// missing position gets the registered type and default value when a name sits at that
        /// index, or dtNotTyped otherwise. Example: names at indexes 0, 2 and 3 with one existing
        /// field add dtNotTyped at 1, then the typed fields at 2 and 3. A record already longer
        /// than the highest index is left unchanged.
        /// </summary>
        public void appendMissingFields()
        {
            if (this.buffer.fieldNames != null && this.buffer.fieldNames.Count > 0)
            {
                var allFields = new System.Collections.Generic.List<RPCFieldNameInfo>(this.buffer.fieldNames.Values);
                // Sorting by index lets the scan below advance a single cursor forward instead of
                // searching every time.
                allFields.Sort((left, right) => { return left.index.CompareTo(right.index); });
                var maxIndex = allFields[allFields.Count - 1].index;

                // Idx is a cursor into the sorted names and MaxKnownIdx is the next position to
                // fill; fields are appended, so MaxKnownIdx always equals fieldCount at each step.
                for (int Idx = 0, MaxKnownIdx = this.fieldCount; MaxKnownIdx <= maxIndex; MaxKnownIdx++)
                {
                    // Moves the cursor to the first name whose index is at or beyond the position
                    // being filled. The last name has index maxIndex, which is at least
                    // MaxKnownIdx, so the cursor never runs past the list.
                    for (; Idx < allFields.Count; Idx++)
                    {
                        var nameInfo = allFields[Idx];
                        if (nameInfo.index >= MaxKnownIdx) break;
                    }

                    var info = allFields[Idx];

                    if (info.index == MaxKnownIdx)
                    {
                        var newField = this.addField(info.fieldType);
                        // The default is assigned through asVariant, so it is converted by the
                        // field class that matches the registered type.
                        if (info.extraInfo != null && info.extraInfo.Value.defaultValue != null)
                            newField.asVariant = info.extraInfo.Value.defaultValue;
                    }
                    else
                        this.addField(RPCFieldType.dtNotTyped);
                }
            }
        }
        #endregion

        #region Fields access
        public RPCField this[int pIndex]
        {
            get
            {
                // An out-of-range index is reported through the buffer's raiseError with the
                // requested index and the current count.
                if (pIndex < 0 || pIndex >= _fields.Count) buffer.raiseError("Buffer error: Field index {0} not found (Field count: {1}).", pIndex, _fields.Count);
                return _fields[pIndex];
            }
        }

        public RPCField this[string pName]
        {
            get
            {
                // Resolves the name to an index through the buffer, then goes through the int
                // indexer, so the same range check applies.
                int _idx = buffer.internalGetFieldIndexByName(pName, true);
                return this[_idx];
            }
        }
        #endregion Fields

        #region Stream interface

        /// <summary>
        /// Record layout: Int32 field count, then each field in index order.
        /// </summary>
        public void saveToStream(System.IO.BinaryWriter pWriter)
        {
            pWriter.Write(_fields.Count);
            foreach (RPCField currField in _fields)
                saveFieldToStream(pWriter, currField);
        }

        private void saveFieldToStream(System.IO.BinaryWriter pWriter, RPCField pField)
        {
            // Each field starts with its type code as a single byte, which loadFromStream casts
            // back to RPCFieldType.
            byte _temp = (byte)pField.fieldType;
            pWriter.Write(_temp);

            switch (pField.fieldType)
            {
                case RPCFieldType.dtNotTyped:
                case RPCFieldType.dtString:
                    // Writes an Int32 count of UTF-16 code units, then the text as UTF-16
                    // little-endian bytes. For example, "ab" writes 2 followed by 4 bytes, and an
                    // empty string writes only the 0.
                    string v = pField.asString;
                    pWriter.Write(v.Length);
                    if (v.Length > 0)
                        pWriter.Write(System.Text.Encoding.Unicode.GetBytes(v));
                    break;
                case RPCFieldType.dtInteger:
                    pWriter.Write(pField.asInteger);
                    break;
                // Currency goes through asLong as an 8-byte integer, the same as dtLargeint, and
                // loadFromStream reads it back with readInt64.
                case RPCFieldType.dtCurrency:
                case RPCFieldType.dtLargeint:
                    pWriter.Write(pField.asLong);
                    break;
                case RPCFieldType.dtWord:
                    pWriter.Write(pField.asWord);
                    break;
                case RPCFieldType.dtByte:
                    pWriter.Write(pField.asByte);
                    break;
                // Date, time and extended values are all written through asFloat, and
                // loadFromStream reads them back with readDouble.
                case RPCFieldType.dtDateTime:
                case RPCFieldType.dtExtended:
                case RPCFieldType.dtTime:
                case RPCFieldType.dtDate:
                    pWriter.Write(pField.asFloat);
                    break;
                case RPCFieldType.dtBoolean:
                    // Booleans take exactly one byte: 1 for true, 0 for false.
                    if (pField.asBoolean)
                        pWriter.Write((byte)1);
                    else
                        pWriter.Write((byte)0);
                    break;
                case RPCFieldType.dtBlob:
                case RPCFieldType.dtByteArray:
                case RPCFieldType.dtObject:
                    // Writes an Int64 length, then the raw bytes; a zero-length blob writes only
                    // the length.
                    byte[] v2 = pField.asByteArray;
                    pWriter.Write(v2.LongLength);
                    if (v2.Length > 0)
                        pWriter.Write(v2);
                    break;
                case RPCFieldType.dtVariant:
                    buffer.raiseError("Variant not supported yet.");
                    break;
                default:
                    buffer.raiseError("Unknown type {0}", pField.fieldType);
                    break;
            }
        }

        /// <summary>
        /// Loads the contents of the record from the stream.
        /// </summary>
        public void loadFromStream(PelneRix.Utils.BufferedBinaryReader pReader)
        {
            // Fields are appended with addField as they are read, so loading into a record that
            // already has fields adds to them rather than replacing them.
            int _fieldCount = 0;
            try
            {
                _fieldCount = pReader.readInt32();
            }
            catch (Exception E)
            {
                // Every read failure goes through raiseLoadError, which reports the section, field
                // position and type code.
                raiseLoadError("FieldCount", -1, RPCFieldType.dtNotTyped, E.Message);
            }
            
            for (int Pos = 0; Pos < _fieldCount; Pos++)
            {
                RPCFieldType _fieldType = RPCFieldType.dtNotTyped;
                try
                {
                    _fieldType = (RPCFieldType)pReader.readByte();
                }
                catch (Exception E)
                {
                    raiseLoadError("DataType", Pos, _fieldType, E.Message);
                }

                RPCField _field = this.addField(_fieldType);

                switch (_fieldType)
                {
                    case RPCFieldType.dtNotTyped:
                    case RPCFieldType.dtString:
                        int v = 0;
                        try
                        {
                            v = pReader.readInt32();
                        }
                        catch (Exception E)
                        {
                            raiseLoadError("String", Pos, _fieldType, E.Message);
                        }
                        // The upper bound keeps v*2 within int range. For example, v = 1073741823
                        // gives a byte size of 2147483646, while any larger v would overflow. A
                        // length of 0 leaves the new field untouched.
                        if (v < 0 || v > int.MaxValue / 2)
                        {
                            raiseLoadError("String", Pos, _fieldType, "Invalid String size.");
                        }
                        else if (v > 0)
                        {
                            int size = v * 2;
                            using (var s = new System.IO.MemoryStream())
                            {
                                try
                                {
                                    readBytesInChunks(pReader, size, s);
                                }
                                catch (Exception E)
                                {
                                    raiseLoadError("String", Pos, _fieldType, E.Message);
                                }
                                // GetBuffer can be longer than the data written, so only s.Length
                                // bytes are decoded.
                                _field.asString = System.Text.Encoding.Unicode.GetString(s.GetBuffer(), 0, (int)s.Length);
                            }
                        }
                        break;
                    case RPCFieldType.dtInteger:
                        try
                        {
                            _field.asInteger = pReader.readInt32();
                        }
                        catch (Exception E)
                        {
                            raiseLoadError("Integer", Pos, _fieldType, E.Message);
                        }
                        break;
                    case RPCFieldType.dtLargeint:
                        try
                        {
                            _field.asLong = pReader.readInt64();
                        }
                        catch (Exception E)
                        {
                            raiseLoadError("Int64", Pos, _fieldType, E.Message);
                        }
                        break;
                    case RPCFieldType.dtWord:
                        try
                        {
                            _field.asWord = pReader.readUInt16();
                        }
                        catch (Exception E)
                        {
                            raiseLoadError("Word", Pos, _fieldType, E.Message);
                        }
                        break;
                    case RPCFieldType.dtByte:
                        try
                        {
                            _field.asByte = pReader.readByte();
                        }
                        catch (Exception E)
                        {
                            raiseLoadError("Byte", Pos, _fieldType, E.Message);
                        }
                        break;
                    case RPCFieldType.dtDateTime:
                    case RPCFieldType.dtTime:
                    case RPCFieldType.dtDate:
                        try
                        {
                            _field.asFloat = pReader.readDouble();
                        }
                        catch (Exception E)
                        {
                            raiseLoadError("DateTime", Pos, _fieldType, E.Message);
                        }
                        break;
                    case RPCFieldType.dtBoolean:
                        try
                        {
                            _field.asBoolean = pReader.readByte() != 0;
                        }
                        catch (Exception E)
                        {
                            raiseLoadError("Boolean", Pos, _fieldType, E.Message);
                        }
                        break;
                    case RPCFieldType.dtExtended:
                        try
                        {
                            _field.asFloat = pReader.readDouble();
                        }
                        catch (Exception E)
                        {
                            raiseLoadError("Float", Pos, _fieldType, E.Message);
                        }
                        break;
                    case RPCFieldType.dtCurrency:
                        try
                        {
                            _field.asLong = pReader.readInt64();
                        }
                        catch (Exception E)
                        {
                            raiseLoadError("Currency", Pos, _fieldType, E.Message);
                        }
                        break;
                    case RPCFieldType.dtBlob:
                    case RPCFieldType.dtByteArray:
                    case RPCFieldType.dtObject:
                        long size2 = 0;
                        try
                        {
                            size2 = pReader.readInt64();
                        }
                        catch (Exception E)
                        {
                            raiseLoadError("Stream", Pos, _fieldType, E.Message);
                        }
                        System.IO.MemoryStream s2 = ((RPCBlobField)_field).value;
                        // A size of 0 leaves the new blob stream as addField created it. A
                        // positive size first truncates and rewinds the stream, so it ends up
                        // holding exactly the bytes read.
                        if (size2 < 0)
                        {
                            raiseLoadError("Stream", Pos, _fieldType, "Invalid stream size.");
                        }
                        else if (size2 > 0)
                        {
                            s2.SetLength(0);
                            s2.Seek(0, System.IO.SeekOrigin.Begin);
                            try
                            {
                                readBytesInChunks(pReader, size2, s2);
                            }
                            catch (Exception E)
                            {
                                raiseLoadError("Stream", Pos, _fieldType, E.Message);
                            }
                        }
                        break;
                    default:
                        buffer.raiseError("Type not supported. {0}", _fieldType);
                        break;
                }
            }

            // Local helper; it formats one message naming the section, field position, type code
            // and underlying error, and passes it to the buffer's raiseError.
            void raiseLoadError(string pTypeStr, int pIdx, RPCFieldType pType, string pError)
            {
                buffer.raiseError("Buffer Error: {0} Field Corrupted at {1}. Original type {2}. Message {3}", pTypeStr, pIdx, pType, pError);
            }
        }

        /// <summary>
        /// Copies pCount bytes through a buffer of at most 81920 bytes, so a large declared size is
        /// not allocated up front and the target grows only as data arrives. For example, 200000
        /// bytes are read as 81920, 81920 and 36160. A count of 0 allocates an empty array and
        /// reads nothing.
        /// </summary>
        private static void readBytesInChunks(PelneRix.Utils.BufferedBinaryReader pReader, long pCount, System.IO.Stream pTarget)
        {
            byte[] chunk = new byte[(int)Math.Min(pCount, 81920)];
            while (pCount > 0)
            {
                int n = (int)Math.Min(pCount, chunk.Length);
                pReader.readBytes(n, chunk, 0);
                pTarget.Write(chunk, 0, n);
                pCount -= n;
            }
        }

        #endregion

        /// <summary>
        /// Renders the fields in order, separated by semicolons, such as 'abc';42;True. Strings and
        /// date or time values are quoted with single quotes, blobs show their size, and an empty
        /// record shows (Empty).
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder Result = new System.Text.StringBuilder(100);
            if (fieldCount == 0)
                Result.Append("(Empty)");
            else
            {
                foreach (RPCField currField in this)
                {
                    switch (currField.fieldType)
                    {
                        case RPCFieldType.dtNotTyped:
                            Result.Append(currField.asString.quotedStr('\'') + " (Not Typed)");
                            break;
                        case RPCFieldType.dtString:
                        case RPCFieldType.dtDateTime:
                        case RPCFieldType.dtTime:
                        case RPCFieldType.dtDate:
                            Result.Append(currField.asString.quotedStr('\''));
                            break;
                        case RPCFieldType.dtInteger:
                        case RPCFieldType.dtExtended:
                        case RPCFieldType.dtCurrency:
                        case RPCFieldType.dtWord:
                        case RPCFieldType.dtByte:
                        case RPCFieldType.dtLargeint:
                            Result.Append(currField.asString);
                            break;
                        case RPCFieldType.dtBoolean:
                            Result.Append(currField.asBoolean.ToString());
                            break;
                        case RPCFieldType.dtBlob:
                        case RPCFieldType.dtByteArray:
                        case RPCFieldType.dtObject:
                            Result.Append(string.Format("(Blob {0} bytes)", currField.getFieldSize()));
                            break;
                        case RPCFieldType.dtVariant:
                            Result.Append("(Variant " + (currField.asVariant != null ? currField.asVariant.ToString() : "null") + ")");
                            break;
                        default:
                            Result.Append(string.Format("(Unknown type {0})", currField.fieldType));
                            break;
                    }
                    // The separator is added after every field whose fieldIndex is below the last
                    // index, so no semicolon trails the final field.
                    if (currField.fieldIndex < fieldCount - 1) Result.Append(";");
                }
            }
            return Result.ToString();
        }

        /// <summary>
        /// clear runs first because deleteField's notifications read names and macros through the
        /// buffer and reach the subscribed handlers; detaching the handlers or nulling the buffer
        /// earlier would affect that pass.
        /// </summary>
        public void Dispose()
        {
            this.clear();
            this.clearNotifyEvents();
            this.buffer = null;
        }
    }
}
