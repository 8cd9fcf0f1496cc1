/*
 * Holds one typed value of a record in an RPC buffer and exposes it through as-properties that
 * convert between the stored kind and string, integer, long, float, date/time, boolean, byte,
 * word, cardinal, byte-array and variant views. Each accessor switches on fieldType. The branch
 * matching the stored kind casts this to its concrete subclass and touches value directly, while
 * other branches delegate to another as-property, so one conversion can pass through several
 * properties before reaching storage. Each direct write is wrapped in buffer.beginUpdateField and
 * endUpdateField inside try/finally. Equality, ordering and IConvertible are all built on these
 * same views.
 */
using System;

namespace PelneRix.Buffer {
	/// <summary>
	/// The casts in the accessors assume that a field reporting a given fieldType is an instance of
	/// the matching subclass: RPCStringField for dtString and dtNotTyped, RPCBlobField for the blob
	/// kinds, RPCIntegerField for dtInteger, dtWord and dtByte, and so on. Otherwise the cast
	/// throws InvalidCastException.
	/// </summary>
	public abstract class RPCField : IComparable<RPCField>, IComparable, IEquatable<RPCField>, IDisposable, IConvertible {
		// Tags of a grid filter buffer: the kind of the value that follows.
		public enum fieldTypeEnum { fByte = 1, fString = 2 }

		/// <summary>
		/// Backing store available to subclasses; the base class reads the kind only through the
		/// abstract fieldType property.
		/// </summary>
		protected RPCFieldType _fieldType;

		public abstract RPCFieldType fieldType { get; set; }

		/// <summary>
		/// Asks the record for this field's position on every access instead of caching it, so the
		/// result follows the field if the record reorders.
		/// </summary>
		public int fieldIndex { get { return this.record.indexOfField(this); } }

		/// <summary>
		/// Set only by the constructor and cleared by Dispose.
		/// </summary>
		public RPCRecord record { get; private set; }

		public RPCBuffer buffer { get; private set; }

		/// <summary>
		/// Prefers the tallarioType from the buffer's field info at this index. It falls back to
		/// converting fieldType when getFieldInfo returns null, its extraInfo is null, or the chain
		/// yields no value.
		/// </summary>
		public int tallarioType {
			get {
				return buffer.getFieldInfo(this.fieldIndex)?.extraInfo?.tallarioType ?? RPCBuffer.rpcToTallarioFieldType(this.fieldType);
			}
		}

		/// <summary>
		/// Both references are required; a null for either throws ArgumentNullException before
		/// anything is assigned.
		/// </summary>
		public RPCField(RPCBuffer pBuffer, RPCRecord pRecord) {
			if (pBuffer == null || pRecord == null)
				throw new ArgumentNullException("Invalid buffer or record reference.");

			this.buffer = pBuffer;
			record = pRecord;
		}

		/// <summary>
		/// Objects that are not fields fall back to object.Equals, which is reference equality.
		/// </summary>
		public override bool Equals(object pObj) {
			if (pObj is RPCField otherField)
				return this.Equals(otherField);
			else
				return base.Equals(pObj);
		}

		/// <summary>
		/// No == operator is declared for RPCField, so the first check is by reference. Fields of
		/// different kinds are never equal even when their values would convert equal: a dtInteger
		/// holding 1 and a dtLargeint holding 1 return false.
		/// </summary>
		public bool Equals(RPCField pOther) {
			if (this == pOther)
				return true;
			if (this == null && pOther == null)
				return true;
			if (this == null || pOther == null)
				return false;
			// Compare fieldtype
			if (this.fieldType != pOther.fieldType)
				return false;
			// Compare value
			switch (this.fieldType) {
			case RPCFieldType.dtNotTyped:
			case RPCFieldType.dtString:
				// Case is ignored under the invariant culture, so "ABC" equals "abc".
				return asString.Equals(pOther.asString, StringComparison.InvariantCultureIgnoreCase) == true;
			case RPCFieldType.dtInteger:
			case RPCFieldType.dtWord:
			case RPCFieldType.dtByte:
				return asInteger.Equals(pOther.asInteger) == true;
			case RPCFieldType.dtLargeint:
				return asLong.Equals(pOther.asLong) == true;
			case RPCFieldType.dtDateTime:
			case RPCFieldType.dtTime:
			case RPCFieldType.dtDate:
				return asDateTime.Equals(pOther.asDateTime) == true;
			case RPCFieldType.dtBoolean:
				return asBoolean.Equals(pOther.asBoolean) == true;
			case RPCFieldType.dtExtended:
			case RPCFieldType.dtCurrency:
				return asFloat.Equals(pOther.asFloat) == true;
			case RPCFieldType.dtVariant:
				return asVariant.Equals(pOther.asVariant) == true;
			case RPCFieldType.dtBlob:
			case RPCFieldType.dtByteArray:
			case RPCFieldType.dtObject:
				// Byte kinds compare lengths first and then each byte in order; the first mismatch
				// returns false.
				var blobBytes = asByteArray;
				var otherBytes = pOther.asByteArray;
				if (blobBytes.Length != otherBytes.Length)
					return false;
				for (int i = 0; i < blobBytes.Length; i++) {
					if (blobBytes[i] != otherBytes[i])
						return false;
				}
				return true;
			}
			// Kinds with no case above, never equal.
			return false;
		}

		/// <summary>
		/// Uses object's identity-based hash rather than one derived from the compared value.
		/// </summary>
		public override int GetHashCode() {
			return base.GetHashCode();
		}

		/// <summary>
		/// Each ordering operator delegates to CompareTo(RPCField); a null left operand throws
		/// NullReferenceException.
		/// </summary>
		public static bool operator >(RPCField pLeft, RPCField pRight) {
			return pLeft.CompareTo(pRight) > 0;
		}

		public static bool operator >=(RPCField pLeft, RPCField pRight) {
			return pLeft.CompareTo(pRight) >= 0;
		}

		public static bool operator <(RPCField pLeft, RPCField pRight) {
			return pLeft.CompareTo(pRight) < 0;
		}

		public static bool operator <=(RPCField pLeft, RPCField pRight) {
			return pLeft.CompareTo(pRight) <= 0;
		}

		/// <summary>
		/// Fields of different kinds are ordered by their fieldType enum values alone, whatever
		/// their contents. Only same-kind fields reach the value comparison below, which uses the
		/// view matching the kind.
		/// </summary>
		public int CompareTo(RPCField pOther) {
			if (pOther.fieldType != this.fieldType)
				return this.fieldType.CompareTo(pOther.fieldType);

			switch (this.fieldType) {
			case RPCFieldType.dtNotTyped:
			case RPCFieldType.dtString:
				return String.Compare(asString, pOther.asString, StringComparison.InvariantCultureIgnoreCase);
			case RPCFieldType.dtBlob:
			case RPCFieldType.dtByteArray:
			case RPCFieldType.dtObject:
				return RPCBuffer.compareByteArray(asByteArray, pOther.asByteArray);
			case RPCFieldType.dtInteger:
			case RPCFieldType.dtWord:
			case RPCFieldType.dtByte:
				return asInteger.CompareTo(pOther.asInteger);
			case RPCFieldType.dtLargeint:
				return asLong.CompareTo(pOther.asLong);
			case RPCFieldType.dtDateTime:
			case RPCFieldType.dtTime:
			case RPCFieldType.dtDate:
				return asDateTime.CompareTo(pOther.asDateTime);
			case RPCFieldType.dtBoolean:
				return asBoolean.CompareTo(pOther.asBoolean);
			case RPCFieldType.dtExtended:
			case RPCFieldType.dtCurrency:
				return asFloat.CompareTo(pOther.asFloat);
			case RPCFieldType.dtVariant:
				// Uses the stored object's own IComparable. A non-comparable value calls
				// raiseError and, if that returns, yields -1.
				if (this.asVariant is IComparable compVar)
					return compVar.CompareTo(pOther.asVariant);
				else {
					this.buffer.raiseError("Variant value of type {0} cannot be compared.", this.asVariant.GetType().Name);
					return -1;
				}
			}
			// Reached only by kinds not listed in the switch.
			this.buffer.raiseError("Comparison of field type {0} not implemented.", this.fieldType);
			return -1;
		}

		/// <summary>
		/// Compares against a raw .NET value by converting the argument to the view that matches
		/// this field's kind. Example: an integer field holding 5 against a boxed 7: objIsInt
		/// yields 7, and 5.CompareTo(7) gives -1. Other RPCField arguments use the typed overload.
		/// Unsupported argument types call raiseError and then return -1.
		/// </summary>
		public int CompareTo(object pObj) {
			if (pObj is RPCField otherField)
				return this.CompareTo(otherField);
			switch (this.fieldType) {
			case RPCFieldType.dtNotTyped:
			case RPCFieldType.dtString:
				// The argument is turned into text with ToString, so a null argument throws here.
				return string.Compare(asString, pObj.ToString(), StringComparison.InvariantCultureIgnoreCase);
			case RPCFieldType.dtBlob:
			case RPCFieldType.dtByteArray:
			case RPCFieldType.dtObject:
				if (pObj is byte[] otherBytes)
					return RPCBuffer.compareByteArray(asByteArray, otherBytes);
				else {
					this.buffer.raiseError("Cannot compare blob field to {0}.", pObj.GetType().Name);
					return -1;
				}
			case RPCFieldType.dtInteger:
			case RPCFieldType.dtWord:
			case RPCFieldType.dtByte:
				if (RPCBuffer.objIsInt(pObj, out int intVal))
					return asInteger.CompareTo(intVal);
				else {
					this.buffer.raiseError("Cannot compare integer field to {0}.", pObj.GetType().Name);
					return -1;
				}
			case RPCFieldType.dtLargeint:
				if (RPCBuffer.objIsLong(pObj, out long longVal))
					return asLong.CompareTo(longVal);
				else {
					this.buffer.raiseError("Cannot compare large integer field to {0}.", pObj.GetType().Name);
					return -1;
				}
			case RPCFieldType.dtDateTime:
			case RPCFieldType.dtTime:
			case RPCFieldType.dtDate:
				// A DateTime is compared directly. A number is compared against asFloat, the
				// numeric form of this date/time.
				if (pObj is DateTime dtVal)
					return asDateTime.CompareTo(dtVal);
				else if (RPCBuffer.objIsNumber(pObj, out double floatVal))
					return asFloat.CompareTo(floatVal);
				else {
					this.buffer.raiseError("Cannot compare date/time field to {0}.", pObj.GetType().Name);
					return -1;
				}
			case RPCFieldType.dtBoolean:
				// Accepts a bool, a number (any non-zero counts as true) or a string parsed by
				// strToBool, checked in that order.
				if (pObj is bool boolVal)
					return asBoolean.CompareTo(boolVal);
				else if (RPCBuffer.objIsNumber(pObj, out double numVal))
					return asBoolean.CompareTo(numVal != 0);
				else if (pObj is string strVal)
					return asBoolean.CompareTo(RPCBuffer.strToBool(strVal));
				else {
					this.buffer.raiseError("Cannot compare boolean field to {0}.", pObj.GetType().Name);
					return -1;
				}
			case RPCFieldType.dtExtended:
			case RPCFieldType.dtCurrency:
				if (RPCBuffer.objIsNumber(pObj, out double floatOtherVal))
					return asFloat.CompareTo(floatOtherVal);
				else {
					this.buffer.raiseError("Cannot compare float field to {0}.", pObj.GetType().Name);
					return -1;
				}
			case RPCFieldType.dtVariant:
				if (this.asVariant is IComparable compVar)
					return compVar.CompareTo(pObj);
				else {
					this.buffer.raiseError("Cannot compare variant field to {0}.", pObj.GetType().Name);
					return -1;
				}
			}
			this.buffer.raiseError("Unknown type {0}.", this.fieldType);
			return -1;
		}

		/// <summary>
		/// Most kinds format through RPCBuffer helpers. dtBoolean goes through asByte, asInteger
		/// and asBoolean, so true reads as "1" and false as "0". A null stored string reads as "".
		/// </summary>
		public string asString {
			get {
				switch (this.fieldType) {
				case RPCFieldType.dtNotTyped:
				case RPCFieldType.dtString:
					return ((RPCStringField)this).value ?? "";
				case RPCFieldType.dtBlob:
				case RPCFieldType.dtByteArray:
				case RPCFieldType.dtObject:
					return RPCBuffer.getUnknownStringFromBytes(asByteArray);
				case RPCFieldType.dtInteger:
					return asInteger.ToString();
				case RPCFieldType.dtWord:
					return asWord.ToString();
				case RPCFieldType.dtBoolean:
				case RPCFieldType.dtByte:
					return asByte.ToString();
				case RPCFieldType.dtLargeint:
					return asLong.ToString();
				case RPCFieldType.dtDateTime:
					return RPCBuffer.dateTimeToRPCFormat(asDateTime);
				case RPCFieldType.dtTime:
					return RPCBuffer.timeToRPCFormat(asDateTime);
				case RPCFieldType.dtDate:
					return RPCBuffer.dateToRPCFormat(asDateTime);
				case RPCFieldType.dtExtended:
				case RPCFieldType.dtCurrency:
					return RPCBuffer.floatToRPCFormat(asFloat);
				case RPCFieldType.dtVariant:
					return this.asVariant.ToString();
				}
				// Unlisted kinds read as null.
				return null;
			}
			// Only string kinds store the text itself; every other kind parses it with an
			// RPCBuffer helper and writes the result through the matching as-property.
			set {
				switch (this.fieldType) {
				case RPCFieldType.dtNotTyped:
				case RPCFieldType.dtString:
					var lockInfo = buffer.beginUpdateField(this);
					try {
						((RPCStringField)this).value = value;
					} finally {
						buffer.endUpdateField(this, lockInfo);
					}
					break;
				case RPCFieldType.dtBlob:
				case RPCFieldType.dtByteArray:
				case RPCFieldType.dtObject:
					asByteArray = RPCBuffer.rpcStrToRPCByteArray(value);
					break;
				case RPCFieldType.dtInteger:
				case RPCFieldType.dtWord:
				case RPCFieldType.dtByte:
					asInteger = RPCBuffer.rpcStrToInt(value);
					break;
				case RPCFieldType.dtLargeint:
					asLong = RPCBuffer.rpcStrToInt64(value);
					break;
				case RPCFieldType.dtDateTime:
				case RPCFieldType.dtTime:
				case RPCFieldType.dtDate:
					asDateTime = RPCBuffer.rpcStrToDateTime(value);
					break;
				case RPCFieldType.dtBoolean:
					asBoolean = RPCBuffer.strToBool(value);
					break;
				case RPCFieldType.dtExtended:
				case RPCFieldType.dtCurrency:
					asFloat = RPCBuffer.rpcStrToFloat(value);
					break;
				case RPCFieldType.dtVariant:
					asVariant = value;
					break;
				default:
					buffer.raiseError("Unknown type {0}.", fieldType);
					break;
				}
			}
		}


		/// <summary>
		/// Numeric kinds use BitConverter in the platform's byte order, so dtInteger 1 gives
		/// {1,0,0,0} on little-endian machines. dtCurrency is grouped with dtLargeint and emits the
		/// 8 bytes of asLong, which for dtCurrency is asDelphiCurrency. The date kinds and
		/// dtExtended emit the 8 bytes of asFloat.
		/// </summary>
		public byte[] asByteArray {
			get {
				switch (this.fieldType) {
				case RPCFieldType.dtNotTyped:
				case RPCFieldType.dtString:
					return RPCBuffer.rpcStrToRPCByteArray(this.asString);
				case RPCFieldType.dtBlob:
				case RPCFieldType.dtByteArray:
				case RPCFieldType.dtObject:
					return ((RPCBlobField)this).value.ToArray();
				case RPCFieldType.dtInteger:
					return BitConverter.GetBytes(asInteger);
				case RPCFieldType.dtWord:
					return BitConverter.GetBytes(asWord);
				case RPCFieldType.dtByte:
					return new byte[1] { asByte };
				case RPCFieldType.dtCurrency:
				case RPCFieldType.dtLargeint:
					return BitConverter.GetBytes(asLong);
				case RPCFieldType.dtDateTime:
				case RPCFieldType.dtExtended:
				case RPCFieldType.dtTime:
				case RPCFieldType.dtDate:
					return BitConverter.GetBytes(asFloat);
				case RPCFieldType.dtBoolean:
					return BitConverter.GetBytes(asBoolean);
				case RPCFieldType.dtVariant:
					this.buffer.raiseError("Conversion of Variant to Byte Array not supported.");
					return null;
				}
				return null;
			}
			// The numeric branches read from offset 0 with BitConverter, so the array must hold at
			// least 4, 2 or 8 bytes for the target kind, or BitConverter throws.
			set {
				switch (this.fieldType) {
				case RPCFieldType.dtNotTyped:
				case RPCFieldType.dtString:
					asString = RPCBuffer.getUnknownStringFromBytes(value);
					break;
				case RPCFieldType.dtBlob:
				case RPCFieldType.dtByteArray:
				case RPCFieldType.dtObject:
					var lockInfo = buffer.beginUpdateField(this);
					try {
						var field = ((RPCBlobField)this).value;
						if (value != null) {
							// Sets the length, rewinds and writes, so leftover bytes from a longer
							// previous value are cut off. A null array leaves an empty stream.
							field.SetLength(value.Length);
							field.Seek(0, System.IO.SeekOrigin.Begin);
							field.Write(value, 0, value.Length);
						} else
							field.SetLength(0);
					} finally {
						buffer.endUpdateField(this, lockInfo);
					}
					break;
				case RPCFieldType.dtInteger:
					asInteger = BitConverter.ToInt32(value, 0);
					break;
				case RPCFieldType.dtWord:
					asWord = BitConverter.ToUInt16(value, 0);
					break;
				case RPCFieldType.dtBoolean:
				case RPCFieldType.dtByte:
					// Boolean and byte kinds keep only the first byte, or 0 for a null or empty
					// array.
					asByte = (value?.Length > 0) ? value[0] : (byte)0;
					break;
				case RPCFieldType.dtCurrency:
				case RPCFieldType.dtLargeint:
					asLong = BitConverter.ToInt64(value, 0);
					break;
				case RPCFieldType.dtDateTime:
				case RPCFieldType.dtExtended:
				case RPCFieldType.dtTime:
				case RPCFieldType.dtDate:
					asFloat = BitConverter.ToDouble(value, 0);
					break;
				case RPCFieldType.dtVariant:
					asVariant = value;
					break;
				default:
					buffer.raiseError("Unknown type {0}.", fieldType);
					break;
				}
			}
		}

		/// <summary>
		/// A blob needs at least 4 bytes for BitConverter.ToInt32. Float and date kinds convert
		/// with an int cast, which truncates toward zero: 2.9 gives 2 and -2.9 gives -2.
		/// </summary>
		public int asInteger {
			get {
				switch (this.fieldType) {
				case RPCFieldType.dtNotTyped:
				case RPCFieldType.dtString:
					return RPCBuffer.tryRPCStrToInt(this.asString);
				case RPCFieldType.dtInteger:
				case RPCFieldType.dtWord:
				case RPCFieldType.dtByte:
					return ((RPCIntegerField)this).value;
				case RPCFieldType.dtBlob:
				case RPCFieldType.dtByteArray:
				case RPCFieldType.dtObject:
					return BitConverter.ToInt32(this.asByteArray, 0);
				case RPCFieldType.dtLargeint:
					return (int)asLong;
				case RPCFieldType.dtDateTime:
				case RPCFieldType.dtExtended:
				case RPCFieldType.dtCurrency:
				case RPCFieldType.dtTime:
				case RPCFieldType.dtDate:
					return (int)asFloat;
				case RPCFieldType.dtBoolean:
					return asBoolean ? 1 : 0;
				case RPCFieldType.dtVariant:
					return (int)this.asVariant;
				}
				return 0;
			}
			// Float and date kinds receive the int as a double through asFloat. dtBoolean stores
			// true for any non-zero value.
			set {
				switch (this.fieldType) {
				case RPCFieldType.dtNotTyped:
				case RPCFieldType.dtString:
					asString = value.ToString();
					break;
				case RPCFieldType.dtBlob:
				case RPCFieldType.dtByteArray:
				case RPCFieldType.dtObject:
					asByteArray = BitConverter.GetBytes(value);
					break;
				case RPCFieldType.dtInteger:
				case RPCFieldType.dtWord:
				case RPCFieldType.dtByte:
					var lockInfo = buffer.beginUpdateField(this);
					try {
						((RPCIntegerField)this).value = value;
					} finally {
						buffer.endUpdateField(this, lockInfo);
					}
					break;
				case RPCFieldType.dtLargeint:
					asLong = value;
					break;
				case RPCFieldType.dtDateTime:
				case RPCFieldType.dtExtended:
				case RPCFieldType.dtCurrency:
				case RPCFieldType.dtTime:
				case RPCFieldType.dtDate:
					asFloat = value;
					break;
				case RPCFieldType.dtBoolean:
					asBoolean = (value != 0);
					break;
				case RPCFieldType.dtVariant:
					asVariant = value;
					break;
				default:
					buffer.raiseError("Unknown type {0}.", fieldType);
					break;
				}
			}
		}

		/// <summary>
		/// dtCurrency returns the RPCFloatField's asDelphiCurrency rather than a truncated asFloat,
		/// so the two views of a currency field are not simply related by a cast. dtBoolean reaches
		/// the boolean through asInteger.
		/// </summary>
		public long asLong {
			get {
				switch (this.fieldType) {
				case RPCFieldType.dtNotTyped:
				case RPCFieldType.dtString:
					return RPCBuffer.tryRPCStrToInt64(this.asString);
				case RPCFieldType.dtBlob:
				case RPCFieldType.dtByteArray:
				case RPCFieldType.dtObject:
					return BitConverter.ToInt64(this.asByteArray, 0);
				case RPCFieldType.dtInteger:
				case RPCFieldType.dtBoolean:
				case RPCFieldType.dtWord:
				case RPCFieldType.dtByte:
					return this.asInteger;
				case RPCFieldType.dtLargeint:
					return ((RPCLargeIntField)this).value;
				case RPCFieldType.dtDateTime:
				case RPCFieldType.dtExtended:
				case RPCFieldType.dtTime:
				case RPCFieldType.dtDate:
					return (long)asFloat;
				case RPCFieldType.dtCurrency:
					return ((RPCFloatField)this).asDelphiCurrency;
				case RPCFieldType.dtVariant:
					return (long)this.asVariant;
				}
				return 0;
			}
			// Integer and boolean kinds narrow the long with an int cast before handing it to
			// asInteger. dtCurrency writes asDelphiCurrency directly under the update bracket.
			set {
				switch (this.fieldType) {
				case RPCFieldType.dtNotTyped:
				case RPCFieldType.dtString:
					asString = value.ToString();
					break;
				case RPCFieldType.dtBlob:
				case RPCFieldType.dtByteArray:
				case RPCFieldType.dtObject:
					asByteArray = BitConverter.GetBytes(value);
					break;
				case RPCFieldType.dtInteger:
				case RPCFieldType.dtBoolean:
				case RPCFieldType.dtWord:
				case RPCFieldType.dtByte:
					asInteger = (int)value;
					break;
				case RPCFieldType.dtLargeint:
					var lockInfo1 = buffer.beginUpdateField(this);
					try {
						((RPCLargeIntField)this).value = value;
					} finally {
						buffer.endUpdateField(this, lockInfo1);
					}
					break;
				case RPCFieldType.dtDateTime:
				case RPCFieldType.dtExtended:
				case RPCFieldType.dtTime:
				case RPCFieldType.dtDate:
					asFloat = value;
					break;
				case RPCFieldType.dtCurrency:
					var lockInfo2 = buffer.beginUpdateField(this);
					try {
						((RPCFloatField)this).asDelphiCurrency = value;
					} finally {
						buffer.endUpdateField(this, lockInfo2);
					}
					break;
				case RPCFieldType.dtVariant:
					asVariant = value;
					break;
				default:
					buffer.raiseError("Unknown type {0}.", fieldType);
					break;
				}

			}
		}

		/// <summary>
		/// dtDate keeps only the whole part of asDelphiDateTime and dtTime only the fractional
		/// part: for 45000.75, dtDate reads 45000 and dtTime reads 0.75. The % operator keeps the
		/// sign, so -1.25 gives a dtTime of -0.25.
		/// </summary>
		public double asFloat {
			get {
				switch (this.fieldType) {
				case RPCFieldType.dtNotTyped:
				case RPCFieldType.dtString:
					return RPCBuffer.tryRPCStrToFloat(this.asString);
				case RPCFieldType.dtBlob:
				case RPCFieldType.dtByteArray:
				case RPCFieldType.dtObject:
					return BitConverter.ToDouble(this.asByteArray, 0);
				case RPCFieldType.dtInteger:
				case RPCFieldType.dtBoolean:
				case RPCFieldType.dtWord:
				case RPCFieldType.dtByte:
					return this.asInteger;
				case RPCFieldType.dtLargeint:
					return this.asLong;
				case RPCFieldType.dtDate:
					return Math.Truncate(((RPCDateTimeField)this).asDelphiDateTime);
				case RPCFieldType.dtTime:
					return ((RPCDateTimeField)this).asDelphiDateTime % 1;
				case RPCFieldType.dtDateTime:
					return ((RPCDateTimeField)this).asDelphiDateTime;
				case RPCFieldType.dtExtended:
				case RPCFieldType.dtCurrency:
					return ((RPCFloatField)this).value;
				case RPCFieldType.dtVariant:
					return (double)this.asVariant;
				}
				return 0;
			}
			// The same split applies on write: storing 3.5 puts 3 into a dtDate field and 0.5 into
			// a dtTime field, while dtDateTime keeps 3.5 whole.
			set {
				switch (this.fieldType) {
				case RPCFieldType.dtNotTyped:
				case RPCFieldType.dtString:
					asString = RPCBuffer.floatToRPCFormat(value);
					break;
				case RPCFieldType.dtBlob:
				case RPCFieldType.dtByteArray:
				case RPCFieldType.dtObject:
					asByteArray = BitConverter.GetBytes(value);
					break;
				case RPCFieldType.dtInteger:
				case RPCFieldType.dtBoolean:
				case RPCFieldType.dtWord:
				case RPCFieldType.dtByte:
					asInteger = (int)value;
					break;
				case RPCFieldType.dtLargeint:
					asLong = (long)value;
					break;
				case RPCFieldType.dtDate:
					var lockInfo1 = buffer.beginUpdateField(this);
					try {
						((RPCDateTimeField)this).asDelphiDateTime = Math.Truncate(value);
					} finally {
						buffer.endUpdateField(this, lockInfo1);
					}
					break;
				case RPCFieldType.dtTime:
					var lockInfo2 = buffer.beginUpdateField(this);
					try {
						((RPCDateTimeField)this).asDelphiDateTime = value % 1;
					} finally {
						buffer.endUpdateField(this, lockInfo2);
					}
					break;
				case RPCFieldType.dtDateTime:
					var lockInfo3 = buffer.beginUpdateField(this);
					try {
						((RPCDateTimeField)this).asDelphiDateTime = value;
					} finally {
						buffer.endUpdateField(this, lockInfo3);
					}
					break;
				case RPCFieldType.dtExtended:
				case RPCFieldType.dtCurrency:
					var lockInfo4 = buffer.beginUpdateField(this);
					try {
						((RPCFloatField)this).value = value;
					} finally {
						buffer.endUpdateField(this, lockInfo4);
					}
					break;
				case RPCFieldType.dtVariant:
					asVariant = value;
					break;
				default:
					buffer.raiseError("Unknown type {0}.", fieldType);
					break;
				}
			}
		}

		/// <summary>
		/// asDate drops the time of day. asTime treats the fractional part of asFloat as an OLE
		/// Automation date, so 18:00 corresponds to 0.75 on the OA base day, and its setter stores
		/// only that fraction.
		/// </summary>
		public DateTime asDate { get { return this.asDateTime.Date; } set { asDateTime = value.Date; } }
		public DateTime asTime { get { return DateTime.FromOADate(this.asFloat % 1); } set { asFloat = (value.ToOADate() % 1); } }

		/// <summary>
		/// Numeric and blob kinds interpret asFloat as an OLE Automation date through
		/// DateTime.FromOADate. Strings are parsed with DateTime.MinValue supplied as the fallback
		/// argument. The three date kinds return RPCDateTimeField.value directly.
		/// </summary>
		public DateTime asDateTime {
			get {
				switch (this.fieldType) {
				case RPCFieldType.dtNotTyped:
				case RPCFieldType.dtString:
					return RPCBuffer.tryRPCStrToDateTime(this.asString, DateTime.MinValue);
				case RPCFieldType.dtBlob:
				case RPCFieldType.dtInteger:
				case RPCFieldType.dtBoolean:
				case RPCFieldType.dtExtended:
				case RPCFieldType.dtByteArray:
				case RPCFieldType.dtObject:
				case RPCFieldType.dtCurrency:
				case RPCFieldType.dtWord:
				case RPCFieldType.dtByte:
				case RPCFieldType.dtLargeint:
					return DateTime.FromOADate(this.asFloat);
				case RPCFieldType.dtDateTime:
				case RPCFieldType.dtTime:
				case RPCFieldType.dtDate:
					return ((RPCDateTimeField)this).value;
				case RPCFieldType.dtVariant:
					return (DateTime)this.asVariant;
				}
				return new DateTime(0);
			}
			// dtTime and dtDate go through asFloat so its truncation or fraction rule applies;
			// writing a noon DateTime into dtDate keeps only the whole-day number. Only dtDateTime
			// writes value directly.
			set {
				switch (this.fieldType) {
				case RPCFieldType.dtNotTyped:
				case RPCFieldType.dtString:
					asString = RPCBuffer.dateTimeToRPCFormat(value);
					break;
				case RPCFieldType.dtBlob:
				case RPCFieldType.dtInteger:
				case RPCFieldType.dtBoolean:
				case RPCFieldType.dtExtended:
				case RPCFieldType.dtByteArray:
				case RPCFieldType.dtObject:
				case RPCFieldType.dtCurrency:
				case RPCFieldType.dtWord:
				case RPCFieldType.dtByte:
				case RPCFieldType.dtTime:
				case RPCFieldType.dtDate:
				case RPCFieldType.dtLargeint:
					asFloat = value.ToOADate();
					break;
				case RPCFieldType.dtDateTime:
					var lockInfo = buffer.beginUpdateField(this);
					try {
						((RPCDateTimeField)this).value = value;
					} finally {
						buffer.endUpdateField(this, lockInfo);
					}
					break;
				case RPCFieldType.dtVariant:
					asVariant = value;
					break;
				default:
					buffer.raiseError("Unknown type {0}.", fieldType);
					break;
				}
			}
		}

		/// <summary>
		/// A blob counts as true when its first byte is non-zero. Integer kinds, including
		/// dtLargeint, test asInteger against zero, and float and date kinds test asFloat.
		/// </summary>
		public bool asBoolean {
			get {
				switch (this.fieldType) {
				case RPCFieldType.dtNotTyped:
				case RPCFieldType.dtString:
					return RPCBuffer.strToBool(this.asString);
				case RPCFieldType.dtBlob:
				case RPCFieldType.dtByteArray:
				case RPCFieldType.dtObject:
					var bytes = asByteArray;
					return ((bytes?.Length > 0) && (bytes[0] != 0));
				case RPCFieldType.dtInteger:
				case RPCFieldType.dtWord:
				case RPCFieldType.dtByte:
				case RPCFieldType.dtLargeint:
					return asInteger != 0;
				case RPCFieldType.dtDateTime:
				case RPCFieldType.dtExtended:
				case RPCFieldType.dtCurrency:
				case RPCFieldType.dtTime:
				case RPCFieldType.dtDate:
					return asFloat != 0;
				case RPCFieldType.dtBoolean:
					return ((RPCBooleanField)this).value;
				case RPCFieldType.dtVariant:
					return (bool)this.asVariant;
				}
				return false;
			}
			// String kinds store "1" or "0" and blobs become a single byte. The remaining kinds
			// store 1 or 0 through asInteger, which for the date kinds becomes OA day number 1 or
			// 0.
			set {
				switch (this.fieldType) {
				case RPCFieldType.dtNotTyped:
				case RPCFieldType.dtString:
					asString = value ? "1" : "0";
					break;
				case RPCFieldType.dtBlob:
				case RPCFieldType.dtByteArray:
				case RPCFieldType.dtObject:
					asByte = (byte)(value ? 1 : 0);
					break;
				case RPCFieldType.dtInteger:
				case RPCFieldType.dtDateTime:
				case RPCFieldType.dtExtended:
				case RPCFieldType.dtCurrency:
				case RPCFieldType.dtWord:
				case RPCFieldType.dtByte:
				case RPCFieldType.dtTime:
				case RPCFieldType.dtDate:
				case RPCFieldType.dtLargeint:
					asInteger = value ? 1 : 0;
					break;
				case RPCFieldType.dtBoolean:
					var lockInfo = buffer.beginUpdateField(this);
					try {
						((RPCBooleanField)this).value = value;
					} finally {
						buffer.endUpdateField(this, lockInfo);
					}
					break;
				case RPCFieldType.dtVariant:
					asVariant = value;
					break;
				default:
					buffer.raiseError("Unknown type {0}.", fieldType);
					break;
				}

			}
		}

		/// <summary>
		/// Most kinds narrow asInteger with a byte cast. Blobs return their first byte, or 0 when
		/// the array is null or empty.
		/// </summary>
		public byte asByte {
			get {
				switch (this.fieldType) {
				case RPCFieldType.dtNotTyped:
				case RPCFieldType.dtString:
				case RPCFieldType.dtInteger:
				case RPCFieldType.dtDateTime:
				case RPCFieldType.dtBoolean:
				case RPCFieldType.dtExtended:
				case RPCFieldType.dtCurrency:
				case RPCFieldType.dtWord:
				case RPCFieldType.dtByte:
				case RPCFieldType.dtTime:
				case RPCFieldType.dtDate:
				case RPCFieldType.dtLargeint:
					return (byte)asInteger;
				case RPCFieldType.dtBlob:
				case RPCFieldType.dtByteArray:
				case RPCFieldType.dtObject:
					var bytes = this.asByteArray;
					if ((bytes == null) || (bytes.Length == 0))
						return 0;
					else
						return bytes[0];
				case RPCFieldType.dtVariant:
					return (byte)this.asVariant;
				}
				return 0;
			}
			// A blob is replaced by a one-byte array holding the value.
			set {
				switch (this.fieldType) {
				case RPCFieldType.dtNotTyped:
				case RPCFieldType.dtString:
				case RPCFieldType.dtInteger:
				case RPCFieldType.dtDateTime:
				case RPCFieldType.dtBoolean:
				case RPCFieldType.dtExtended:
				case RPCFieldType.dtCurrency:
				case RPCFieldType.dtWord:
				case RPCFieldType.dtByte:
				case RPCFieldType.dtTime:
				case RPCFieldType.dtDate:
				case RPCFieldType.dtLargeint:
					asInteger = value;
					break;
				case RPCFieldType.dtBlob:
				case RPCFieldType.dtByteArray:
				case RPCFieldType.dtObject:
					asByteArray = new byte[1] { value };
					break;
				case RPCFieldType.dtVariant:
					asVariant = value;
					break;
				default:
					buffer.raiseError("Unknown type {0}.", fieldType);
					break;
				}
			}
		}

		/// <summary>
		/// A blob needs at least two bytes for BitConverter.ToUInt16.
		/// </summary>
		public UInt16 asWord {
			get {
				switch (this.fieldType) {
				case RPCFieldType.dtNotTyped:
				case RPCFieldType.dtString:
				case RPCFieldType.dtInteger:
				case RPCFieldType.dtDateTime:
				case RPCFieldType.dtBoolean:
				case RPCFieldType.dtExtended:
				case RPCFieldType.dtCurrency:
				case RPCFieldType.dtWord:
				case RPCFieldType.dtByte:
				case RPCFieldType.dtTime:
				case RPCFieldType.dtDate:
				case RPCFieldType.dtLargeint:
					return (UInt16)asInteger;
				case RPCFieldType.dtBlob:
				case RPCFieldType.dtByteArray:
				case RPCFieldType.dtObject:
					return BitConverter.ToUInt16(this.asByteArray, 0);
				case RPCFieldType.dtVariant:
					return (ushort)this.asVariant;
				}
				return 0;
			}
			set {
				switch (this.fieldType) {
				case RPCFieldType.dtNotTyped:
				case RPCFieldType.dtString:
				case RPCFieldType.dtInteger:
				case RPCFieldType.dtDateTime:
				case RPCFieldType.dtBoolean:
				case RPCFieldType.dtExtended:
				case RPCFieldType.dtCurrency:
				case RPCFieldType.dtWord:
				case RPCFieldType.dtByte:
				case RPCFieldType.dtTime:
				case RPCFieldType.dtDate:
				case RPCFieldType.dtLargeint:
					asInteger = value;
					break;
				case RPCFieldType.dtBlob:
				case RPCFieldType.dtByteArray:
				case RPCFieldType.dtObject:
					asByteArray = BitConverter.GetBytes(value);
					break;
				case RPCFieldType.dtVariant:
					asVariant = value;
					break;
				default:
					buffer.raiseError("Unknown type {0}.", fieldType);
					break;
				}
			}
		}

		/// <summary>
		/// A blob needs at least four bytes for BitConverter.ToUInt32. Other kinds cast the int
		/// view to uint.
		/// </summary>
		public UInt32 asCardinal {
			get {
				switch (this.fieldType) {
				case RPCFieldType.dtNotTyped:
				case RPCFieldType.dtString:
				case RPCFieldType.dtInteger:
				case RPCFieldType.dtDateTime:
				case RPCFieldType.dtBoolean:
				case RPCFieldType.dtExtended:
				case RPCFieldType.dtCurrency:
				case RPCFieldType.dtWord:
				case RPCFieldType.dtByte:
				case RPCFieldType.dtTime:
				case RPCFieldType.dtDate:
				case RPCFieldType.dtLargeint:
					return (UInt32)asInteger;
				case RPCFieldType.dtBlob:
				case RPCFieldType.dtByteArray:
				case RPCFieldType.dtObject:
					return BitConverter.ToUInt32(this.asByteArray, 0);
				case RPCFieldType.dtVariant:
					return (uint)this.asVariant;
				}
				return 0;
			}
			// Non-blob kinds cast the uint to int before storing it through asInteger; blobs get
			// its four BitConverter bytes.
			set {
				switch (this.fieldType) {
				case RPCFieldType.dtNotTyped:
				case RPCFieldType.dtString:
				case RPCFieldType.dtInteger:
				case RPCFieldType.dtDateTime:
				case RPCFieldType.dtBoolean:
				case RPCFieldType.dtExtended:
				case RPCFieldType.dtCurrency:
				case RPCFieldType.dtWord:
				case RPCFieldType.dtByte:
				case RPCFieldType.dtTime:
				case RPCFieldType.dtDate:
				case RPCFieldType.dtLargeint:
					asInteger = (int)value;
					break;
				case RPCFieldType.dtBlob:
				case RPCFieldType.dtByteArray:
				case RPCFieldType.dtObject:
					asByteArray = BitConverter.GetBytes(value);
					break;
				case RPCFieldType.dtVariant:
					asVariant = value;
					break;
				default:
					buffer.raiseError("Unknown type {0}.", fieldType);
					break;
				}
			}
		}

		/// <summary>
		/// Boxes the native view for each kind, so callers can tell a word from a byte or an int by
		/// the boxed type; a dtVariant returns its stored object.
		/// </summary>
		public object asVariant {
			get {
				switch (this.fieldType) {
				case RPCFieldType.dtNotTyped:
				case RPCFieldType.dtString:
					return this.asString;
				case RPCFieldType.dtBlob:
				case RPCFieldType.dtByteArray:
				case RPCFieldType.dtObject:
					return this.asByteArray;
				case RPCFieldType.dtInteger:
					return this.asInteger;
				case RPCFieldType.dtWord:
					return this.asWord;
				case RPCFieldType.dtByte:
					return this.asByte;
				case RPCFieldType.dtLargeint:
					return this.asLong;
				case RPCFieldType.dtDateTime:
				case RPCFieldType.dtTime:
				case RPCFieldType.dtDate:
					return this.asDateTime;
				case RPCFieldType.dtBoolean:
					return this.asBoolean;
				case RPCFieldType.dtExtended:
				case RPCFieldType.dtCurrency:
					return this.asFloat;
				case RPCFieldType.dtVariant:
					return ((RPCVariantField)this).value;
				}
				return null;
			}
			// Only dtVariant stores the object as given. Other kinds dispatch on the runtime type
			// of the object and write it through the matching as-property.
			set {
				if (this.fieldType == RPCFieldType.dtVariant) {
					var lockInfo = buffer.beginUpdateField(this);
					try {
						((RPCVariantField)this).value = value;
					} finally {
						buffer.endUpdateField(this, lockInfo);
					}
				} else {
					// A null resets the field: "" for strings, an empty array for blobs, and 0
					// through asInteger for the rest, which means false for booleans and day 0 for
					// the date kinds.
					if (value == null) {
						switch (this.fieldType) {
						case RPCFieldType.dtNotTyped:
						case RPCFieldType.dtString:
							this.asString = "";
							break;
						case RPCFieldType.dtBlob:
						case RPCFieldType.dtByteArray:
						case RPCFieldType.dtObject:
							this.asByteArray = new byte[0];
							break;
						case RPCFieldType.dtInteger:
						case RPCFieldType.dtDateTime:
						case RPCFieldType.dtBoolean:
						case RPCFieldType.dtExtended:
						case RPCFieldType.dtCurrency:
						case RPCFieldType.dtWord:
						case RPCFieldType.dtByte:
						case RPCFieldType.dtTime:
						case RPCFieldType.dtDate:
						case RPCFieldType.dtLargeint:
							this.asInteger = 0;
							break;
						default:
							buffer.raiseError("Unknown type {0}.", fieldType);
							break;
						}
					} else if (value is string strVal)
						this.asString = value.ToString();
					else if (value is byte[] byteArrVal)
						this.asByteArray = (byte[])value;
					else if (value is uint cardVal)
						this.asCardinal = (uint)value;
					else if (value is ushort wordVal)
						this.asWord = (ushort)value;
					else if (value is byte byteVal)
						this.asByte = (byte)value;
					else if (RPCBuffer.objIsInt(value, out int intVal))
						this.asInteger = intVal;
					else if (RPCBuffer.objIsLong(value, out long longVal))
						this.asLong = longVal;
					else if (value is bool boolVal)
						this.asBoolean = (bool)value;
					else if (value is DateTime dtVal)
						this.asDateTime = (DateTime)value;
					else if (RPCBuffer.objIsFloat(value, out double floatVal))
						this.asFloat = floatVal;
					else
						buffer.raiseError("Unsupported variant type ({0}).", value.GetType().Name);
				}
			}
		}

		/// <summary>
		/// Estimates the value's size in bytes. Strings count two bytes per UTF-16 char, so "abc"
		/// gives 6, and blobs report their stream length. dtVariant and unlisted kinds return -1.
		/// </summary>
		internal Int64 getFieldSize() {
			switch (this.fieldType) {
			case RPCFieldType.dtNotTyped:
			case RPCFieldType.dtString:
				return asString.Length * 2;
			case RPCFieldType.dtBlob:
			case RPCFieldType.dtByteArray:
			case RPCFieldType.dtObject:
				return ((RPCBlobField)this).value.Length;
			case RPCFieldType.dtInteger:
				return 4;
			case RPCFieldType.dtDateTime:
			case RPCFieldType.dtTime:
			case RPCFieldType.dtDate:
				return 8;
			case RPCFieldType.dtBoolean:
				return 1;
			case RPCFieldType.dtExtended:
				return 8;
			case RPCFieldType.dtCurrency:
				return 8;
			case RPCFieldType.dtWord:
				return 2;
			case RPCFieldType.dtByte:
				return 1;
			case RPCFieldType.dtLargeint:
				return 8;
			}
			return -1;
		}

		/// <summary>
		/// Same text as asString, so formatting follows the RPCBuffer helpers.
		/// </summary>
		public override string ToString() {
			return this.asString;
		}

		/// <summary>
		/// Only drops the buffer and record references. Afterwards, members that reach them, such
		/// as fieldIndex, tallarioType and the setters that bracket writes with the buffer, throw
		/// NullReferenceException.
		/// </summary>
		public void Dispose() {
			buffer = null;
			record = null;
		}

		/// <summary>
		/// The IConvertible members ignore the provider and map each target type onto the matching
		/// as-view.
		/// </summary>
		public TypeCode GetTypeCode() {
			return TypeCode.Object;
		}
		public bool ToBoolean(IFormatProvider provider) {
			return this.asBoolean;
		}

		public byte ToByte(IFormatProvider provider) {
			return this.asByte;
		}

		/// <summary>
		/// Returns the first character of asString; an empty string throws
		/// IndexOutOfRangeException.
		/// </summary>
		public char ToChar(IFormatProvider provider) {
			return this.asString[0];
		}

		public DateTime ToDateTime(IFormatProvider provider) {
			return this.asDateTime;
		}

		public decimal ToDecimal(IFormatProvider provider) {
			return Convert.ToDecimal(this.asFloat);
		}

		public double ToDouble(IFormatProvider provider) {
			return this.asFloat;
		}

		/// <summary>
		/// Reads the unsigned word view and casts it to Int16.
		/// </summary>
		public Int16 ToInt16(IFormatProvider provider) {
			return (Int16)this.asWord;
		}

		public Int32 ToInt32(IFormatProvider provider) {
			return this.asInteger;
		}

		public Int64 ToInt64(IFormatProvider provider) {
			return this.asLong;
		}

		/// <summary>
		/// Convert.ToSByte throws OverflowException for byte values above 127.
		/// </summary>
		public sbyte ToSByte(IFormatProvider provider) {
			return Convert.ToSByte(this.asByte);
		}

		public float ToSingle(IFormatProvider provider) {
			return (float)this.asFloat;
		}

		public string ToString(IFormatProvider provider) {
			return this.asString;
		}

		/// <summary>
		/// Ignores conversionType and returns the field itself.
		/// </summary>
		public object ToType(Type conversionType, IFormatProvider provider) {
			return this;
		}

		public UInt16 ToUInt16(IFormatProvider provider) {
			return this.asWord;
		}

		public UInt32 ToUInt32(IFormatProvider provider) {
			return this.asCardinal;
		}

		/// <summary>
		/// Convert.ToUInt64 throws OverflowException when asLong is negative.
		/// </summary>
		public ulong ToUInt64(IFormatProvider provider) {
			return Convert.ToUInt64(this.asLong);
		}
	}
}
