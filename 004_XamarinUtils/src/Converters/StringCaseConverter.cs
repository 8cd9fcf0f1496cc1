/*
 * Changes the letter case of the bound value's text according to a one-letter code in the
 * parameter, with "u" as the default. A leading "t" before the code also trims the text, so "TF"
 * trims and then applies "f". An unknown code returns the text as it is.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace XamarinUtils.Converters
{
    /// <summary>
    /// Usage
    /// <TextBlock TextBlock.Text="{Binding MyString, Converter={StaticResource StringCaseConverter}}"/>
    /// <TextBlock TextBlock.Text="{Binding MyString, Converter={StaticResource StringCaseConverter}, ConverterParameter=TF}"/>
    /// </summary>
    [Preserve(AllMembers = true)]
    public class StringCaseConverter : IValueConverter
    {
        public object Convert(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            if (pValue == null)	{
                return "";
            }

            string parameterValue = System.Convert.ToString(pParameter ?? "u").ToLower();

            var valueToConvert = System.Convert.ToString(pValue);

            // A lone "t" has nothing after it, so it stays as the code, matches no case and
            // returns the text untrimmed.
            if (parameterValue.StartsWith("t") && parameterValue.Length > 1)
            {
                valueToConvert = valueToConvert.Trim();
                parameterValue = parameterValue.Substring(1);
            }

            switch (parameterValue)
            {
                case "u":
                    return valueToConvert.ToUpper(pCulture);
                case "l":
                    return valueToConvert.ToLower(pCulture);
                case "c":
                    // TextInfo.ToTitleCase leaves all-upper-case words unchanged, so fully
                    // upper-case text is lowered first: "HELLO WORLD" becomes "Hello World".
                    if (valueToConvert.Equals(valueToConvert.ToUpper(), StringComparison.Ordinal))
                        valueToConvert = valueToConvert.ToLower();
                    return pCulture.TextInfo.ToTitleCase(valueToConvert);
                case "f":
                    if (valueToConvert.Length == 0)
                        return valueToConvert;
                    // The first character is upper-cased and the rest is lowered: "hELLO wORLD"
                    // gives "Hello world".
                    return System.Convert.ToString(valueToConvert[0]).ToUpper(pCulture) + valueToConvert.Substring(1).ToLower(pCulture);
            }

            return valueToConvert;
        }

        public object ConvertBack(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            return pValue;
        }
    }
}
