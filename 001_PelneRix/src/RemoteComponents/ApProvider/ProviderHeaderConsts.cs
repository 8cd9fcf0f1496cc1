/*
 * Holds the string keys that name each attribute of a provider field header, such as name,
 * caption, data type, size, requirement, grouping, lookup, defaults and conditioning. Every value
 * carries the providerHeader prefix, which keeps these keys distinct from the gridHeader keys of
 * GridHeaderConsts.
 */
namespace PelneRix.RemoteComponents.ApProvider
{
    /// <summary>
    /// These are const fields, so every assembly that uses them embeds the literal strings. After
    /// changing a value, rebuild each consumer, or the two sides will look up different keys.
    /// </summary>
    public static class ProviderHeaderConsts
    {
        public const string H_FIELD_NAME = "providerHeaderFieldName";
        public const string H_FIELD_ID = "providerHeaderFieldId";
        public const string H_FIELD_CAPTION = "providerHeaderFieldCaption";
        public const string H_DATA_TYPE = "providerHeaderDataType";
        public const string H_SIZE = "providerHeaderSize";
        public const string H_DECIMAL = "providerHeaderDecimal";
        public const string H_REQUIRED = "providerHeaderRequired";
        public const string H_READ_ONLY = "providerHeaderReadOnly";
        public const string H_LANG_ID = "providerHeaderLangId";
        public const string H_GROUP_ID = "providerHeaderGroupId";
        public const string H_GROUP_CAPTION = "providerHeaderGroupCaption";
        /// <summary>
        /// H_KEY_INDEX and H_REAL_INDEX are separate keys with different strings, so they address
        /// separate header attributes.
        /// </summary>
        public const string H_KEY_INDEX = "providerHeaderKeyIndex";
        public const string H_MASK = "providerHeaderMask";
        public const string H_LOOKUP_NAME = "providerHeaderLookupName";
        public const string H_HINT = "providerHeaderHint";
        public const string H_HELP = "providerHeaderHelp";
        public const string H_DEFAULT_VALUE = "providerHeaderDefaultValue";
        public const string H_REAL_INDEX = "providerHeaderRealIndex";
        public const string H_VISIBLE = "providerHeaderVisible";
        public const string H_HAS_RELATION = "providerHeaderHasRelation";
        public const string H_DEFAULT_UPDATE_VALUE = "providerHeaderDefaultUpdateValue";
        public const string H_IS_CONDITIONER = "providerHeaderIsConditioner";
        public const string H_CONDITIONED_BY = "providerHeaderConditionedBy";
        public const string H_FIELD_BASE_FOR_CEP = "providerHeaderBaseForCep";
    }
}
