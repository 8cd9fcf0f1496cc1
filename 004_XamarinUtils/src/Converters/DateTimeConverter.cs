/*
 * Formats a DateTime, or a number, as display text chosen by a keyword in the converter parameter,
 * with "date" as the default. For the name keywords, whole numbers from 1 to 12 are read as a
 * weekday or month index. Other numbers are read as OLE Automation dates and sent back through
 * Convert with the same parameter. Values that match nothing return their ToString text, or empty
 * text for null.
 */
using PelneRix.Buffer;
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace XamarinUtils.Converters
{
    /// <summary>
    /// Usage
    /// <TextBlock TextBlock.Text="{Binding MyTime, Converter={StaticResource DateTimeConverter}}"/>
    /// <TextBlock TextBlock.Text="{Binding MyTime, Converter={StaticResource DateTimeConverter}, ConverterParammeter=StringFormat}"/>
    /// </summary>
    [Preserve(AllMembers = true)]
    public class DateTimeConverter : IValueConverter
    {
        public object Convert(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            // With no parameter, the "date" keyword applies, giving the short date pattern of the
            // binding culture.
            var format = System.Convert.ToString(pParameter ?? "date");

            if (pValue is DateTime)
            {
                DateTime dt = (DateTime)pValue;
                // isNotNull comes from PelneRix.Buffer; when it reports false, the value is shown
                // as empty text.
                if (!dt.isNotNull())
                {
                    return "";
                }                

                

                // Keywords are compared after ToLower, so case does not matter. An unknown keyword
                // leaves the switch and ends at the ToString fallback at the bottom.
                switch (format.ToLower())
                {
                    case "date":
                        return dt.ToString("d", pCulture);
                    case "datetime":
                        return dt.ToString("G", pCulture);
                    case "time":
                        return dt.ToString("T", pCulture);
                    case "full":
                        return dt.ToString("F", pCulture);
                    case "year":
                        return dt.Year.ToString("D4");
                    case "month":
                        return dt.Month.ToString("D2");
                    case "day":
                        return dt.Day.ToString("D2");
                    case "universal":
                        return dt.ToString("u", pCulture);
                    case "weeklong":
                        // The long names use the culture's title casing; the "u" variants and the
                        // short names are fully upper-cased.
                        return pCulture.TextInfo.ToTitleCase(dt.ToString("dddd", pCulture));
                    case "weeklongu":
                        return dt.ToString("dddd", pCulture).ToUpper();
                    case "weekshort":
                        return dt.ToString("ddd", pCulture).ToUpper();
                    case "monthlong":
                        return pCulture.TextInfo.ToTitleCase(dt.ToString("MMMM", pCulture));
                    case "monthlongu":
                        return dt.ToString("MMMM", pCulture).ToUpper();
                    case "monthshort":
                        return dt.ToString("MMM", pCulture).ToUpper();
                    case "rpc":
                        return RPCBuffer.dateTimeToRPCFormat(dt);
                    case "day_skip_monthshort":
                        // Two spaces, a line break and a space separate the padded day from the
                        // upper-cased short month, which gives a two-line label.
                        return dt.Day.ToString("D2") + "  \n " + dt.ToString("MMM", pCulture).ToUpper();
                    case "day_monthlong":
                        // Day 5 gives "05 / " followed by the full month name with only its first
                        // character upper-cased.
                        return dt.Day.ToString("00") + " / " + Char.ToUpper(dt.ToString("MMMM", pCulture)[0]) + dt.ToString("MMMM", pCulture).Substring(1);
                    case "24hourminute":
                        // These two pass no culture, so the current culture's settings apply
                        // instead of pCulture.
                        return dt.ToString("HH:mm");
                    case "12hourminute":
                        return dt.ToString("hh:mm tt");
                }
            }
            else
            {
                double dbl;
                // RPCBuffer reports whether the value is numeric and, below, whether it is an
                // integer; dbl keeps the full value for the OLE date path.
                if (RPCBuffer.objIsNumber(pValue, out dbl))
                {
                    int numVal;
                    if (RPCBuffer.objIsInt(pValue, out numVal))
                    {
                        // Only 1 to 12 can be a day or month index; 0, negative numbers and larger
                        // numbers go straight to the OLE date path.
                        if (numVal > 0 && numVal < 13)
                        {
                            switch (format.ToLower())
                            {
                                case "weeklong":
                                    // Weekday indexes start at 1 for Sunday: 3 becomes
                                    // (DayOfWeek)2, which is Tuesday in English cultures. Values 8
                                    // to 12 are not weekdays, so they are converted as OLE dates.
                                    if (numVal < 8)
                                        return pCulture.TextInfo.ToTitleCase(pCulture.DateTimeFormat.GetDayName((DayOfWeek)(numVal - 1)));
                                    else
                                        return Convert(DateTime.FromOADate(dbl), pTargetType, pParameter, pCulture);
                                case "weeklongu":
                                    if (numVal < 8)
                                        return pCulture.DateTimeFormat.GetDayName((DayOfWeek)(numVal - 1)).ToUpper();
                                    else
                                        return Convert(DateTime.FromOADate(dbl), pTargetType, pParameter, pCulture);
                                case "weekshort":
                                    if (numVal < 8)
                                        return pCulture.DateTimeFormat.GetAbbreviatedDayName((DayOfWeek)(numVal - 1)).ToUpper();
                                    else
                                        return Convert(DateTime.FromOADate(dbl), pTargetType, pParameter, pCulture);
                                case "monthlong":
                                    // GetMonthName takes 1 to 12 directly, so 3 gives the name of
                                    // the third month.
                                    return pCulture.TextInfo.ToTitleCase(pCulture.DateTimeFormat.GetMonthName(numVal));
                                case "monthlongu":
                                    return pCulture.DateTimeFormat.GetMonthName(numVal).ToUpper();
                                case "monthshort":
                                    return pCulture.DateTimeFormat.GetAbbreviatedMonthName(numVal).ToUpper();
                                default:
                                    // Any other keyword, such as "date" with value 3, formats
                                    // DateTime.FromOADate(3) instead. The recursive call lands in
                                    // the DateTime branch above.
                                    return Convert(DateTime.FromOADate(dbl), pTargetType, pParameter, pCulture);
                            }
                        }
                        else
                        {
                            return Convert(DateTime.FromOADate(dbl), pTargetType, pParameter, pCulture);
                        }
                        
                    }
                    else
                    {
                        return Convert(DateTime.FromOADate(dbl), pTargetType, pParameter, pCulture);
                    }
                }
            }

            return pValue != null ? pValue.ToString() : "";//default
        }

        public object ConvertBack(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            // Parses with the binding culture; Convert.ToDateTime turns null into
            // DateTime.MinValue.
            return System.Convert.ToDateTime(pValue, pCulture);
        }
    }
}
