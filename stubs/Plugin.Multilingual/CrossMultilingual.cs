// Stand-in for Plugin.Multilingual: the device's culture is this machine's UI culture.
using System.Globalization;

namespace Plugin.Multilingual
{
    public sealed class CrossMultilingual
    {
        public static CrossMultilingual Current { get; } = new CrossMultilingual();

        public CultureInfo DeviceCultureInfo => CultureInfo.CurrentUICulture;
    }
}
