/*
 * Classifies RPCFieldType values into families for code that branches on a field's kind. Some
 * groups nest: isAllIntType widens isIntType with dtLargeint and dtBoolean, and isAllFloatType
 * counts date and time types as floats alongside dtExtended and dtCurrency.
 */
namespace PelneRix.Buffer
{
    public static class RPCFieldTypeExtensions
    {
        /// <summary>
        /// dtNotTyped counts as a string, so untyped fields take the string path.
        /// </summary>
        public static bool isStrType(this RPCFieldType pType)
        {
            return pType == RPCFieldType.dtString || pType == RPCFieldType.dtNotTyped;
        }

        public static bool isBlobType(this RPCFieldType pType)
        {
            // dtVariant belongs to no group and returns false from every check in this class.
            return pType == RPCFieldType.dtBlob || pType == RPCFieldType.dtByteArray || pType == RPCFieldType.dtObject;
        }

        public static bool isIntType(this RPCFieldType pType)
        {
            return pType == RPCFieldType.dtInteger || pType == RPCFieldType.dtWord || pType == RPCFieldType.dtByte;
        }

        public static bool isAllIntType(this RPCFieldType pType)
        {
            return pType == RPCFieldType.dtLargeint || pType == RPCFieldType.dtBoolean || isIntType(pType);
        }

        public static bool isFloatType(this RPCFieldType pType)
        {
            return pType == RPCFieldType.dtExtended || pType == RPCFieldType.dtCurrency;
        }

        public static bool isDateType(this RPCFieldType pType)
        {
            return pType == RPCFieldType.dtDateTime || pType == RPCFieldType.dtDate || pType == RPCFieldType.dtTime;
        }

        public static bool isAllFloatType(this RPCFieldType pType)
        {
            return pType.isFloatType() || pType.isDateType();
        }
    }
}
