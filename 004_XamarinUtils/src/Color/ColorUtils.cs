/*
 * Formats a Xamarin.Forms color as a hex string by scaling each channel from 0–1 to 0–255 and
 * writing it as two uppercase hex digits.
 */
using System;
using Xamarin.Forms;

namespace XamarinUtils.Color
{
    public static class ColorUtils
    {
        public static string toHex(this Xamarin.Forms.Color pColor, bool pAlphaAfter = false)
        {
            // The cast truncates, so a channel of 0.5 becomes 127.5, then 127, written 7F.
            string r = string.Format("{0:X2}", (Int32)(pColor.R * 255));
            string g = string.Format("{0:X2}", (Int32)(pColor.G * 255));
            string b = string.Format("{0:X2}", (Int32)(pColor.B * 255));
            string a = string.Format("{0:X2}", (Int32)(pColor.A * 255));

            // Alpha leads by default, so opaque red gives #FFFF0000; with pAlphaAfter it gives
            // #FF0000FF.
            if (!pAlphaAfter)
            {
                return string.Format("#{0}{1}{2}{3}", a, r, g, b);
            }
            else
            {
                return string.Format("#{0}{1}{2}{3}", r, g, b, a);
            }
        }
    }
}
