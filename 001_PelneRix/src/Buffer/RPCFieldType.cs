/*
 * Lists field data types as byte-backed values, which RPCFieldTypeExtensions groups into string,
 * blob, integer, float and date families.
 */
namespace PelneRix.Buffer
{
    public enum RPCFieldType : byte {
        dtNotTyped,
        dtString,
        dtBlob,
        dtInteger,
        dtDateTime,
        dtBoolean,
        dtExtended,
        dtByteArray,
        dtObject,
        dtCurrency,
        dtVariant,
        dtWord,
        dtByte,
        dtTime,
        dtDate,
        dtLargeint
    };
}
