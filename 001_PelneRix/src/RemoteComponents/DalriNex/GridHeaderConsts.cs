/*
 * Holds the string keys for grid column header metadata: caption, size, data type, decimals, mask,
 * key index, colors, short caption and field name. Every value shares the gridHeader prefix.
 */
namespace PelneRix.RemoteComponents.DalriNex
{
    public static class GridHeaderConsts
    {
        public const string   H_CAPTION = "gridHeaderCaption";
        public const string      H_SIZE = "gridHeaderSize";
        public const string H_DATA_TYPE = "gridHeaderDataType";
        public const string  H_DECIMALS = "gridHeaderDecimals";
        public const string      H_MASK = "gridHeaderMask";
        public const string H_KEY_INDEX = "gridHeaderKeyIndex";
        public const string H_BACKGROUND_COLOR = "gridHeaderBackgroundColor";
        public const string H_FOREGROUND_COLOR = "gridHeaderForegroundColor";
        /// <summary>
        /// H_SHORT_CAPTION is a separate key from H_CAPTION; IDalriNexService exposes a matching
        /// useShortCaption flag.
        /// </summary>
        public const string H_SHORT_CAPTION = "gridHeaderShortCaption";
        public const string H_FIELD_NAME = "gridHeaderFieldName";
    }
}
