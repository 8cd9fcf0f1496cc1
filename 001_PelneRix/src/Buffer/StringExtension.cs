/*
 * String helpers for quoting, splitting and accent stripping. quotedStr builds a quoted literal by
 * doubling the quote char, splitCamelCase inserts spaces with two regex passes and can cut a
 * leading lowercase prefix, and removeAccents decomposes text, drops combining marks and
 * recomposes it.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;

namespace PelneRix.Buffer
{
    public static class StringExtension
    {
        /// <summary>
        /// Each quote char inside the text is doubled and the result is wrapped in that char, so
        /// it's becomes 'it''s', and null or empty text gives two quote chars.
        /// </summary>
        public static string quotedStr(this string pText, char pQuoteChar = '\'')
        {
            var quotedStr = new StringBuilder((pText?.Length ?? 0) * 2);
            quotedStr.Append(pQuoteChar);
            if (!string.IsNullOrEmpty(pText))
            {
                foreach (var ch in pText)
                {
                    if (ch == pQuoteChar)
                    {
                        quotedStr.Append(pQuoteChar);
                    }
                    quotedStr.Append(ch);
                }
            }
            quotedStr.Append(pQuoteChar);
            return quotedStr.ToString();
        }

        public static string splitCamelCase(this string pStr, bool pRemovePrefix)
        {
            String[] outputParts;
            string output;
            // The first pass splits a run of capitals before a capital-lowercase pair (XMLParser
            // to XML Parser). The second splits a lowercase char from any following non-lowercase
            // char, digits included (pCdiContratado to p Cdi Contratado, abc1 to abc 1).
            outputParts = Regex.Replace(Regex.Replace(pStr, @"(\P{Ll})(\P{Ll}\p{Ll})", "$1 $2"), @"(\p{Ll})(\P{Ll})", "$1 $2").Split(' ');
            output = string.Join(" ", outputParts);

            if (pRemovePrefix == true)
            {
                // Everything before the first uppercase char is dropped, so p Cdi Contratado
                // becomes Cdi Contratado. Text with no uppercase char is returned whole.
                for (int i = 0; i < output.Length; i++)
                {
                    if (Char.IsUpper(output[i]))
                    {
                        output = output.Substring(i);
                        break;
                    }
                }
            }

            return output;
        }

        public static string removeAccents(this string pStr)
        {
            // Null, empty and whitespace-only input is returned unchanged.
            if (string.IsNullOrWhiteSpace(pStr))
                return pStr;

            // FormD splits an accented letter into its base letter plus combining marks. The loop
            // drops those NonSpacingMark chars and FormC recomposes the rest, so São becomes Sao.
            String normalizedString = pStr.Normalize(NormalizationForm.FormD);
            StringBuilder stringBuilder = new StringBuilder(pStr.Length);

            for (int i = 0; i < normalizedString.Length; i++)
            {
                Char c = normalizedString[i];

                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                {
                    stringBuilder.Append(c);
                }
            }

            return stringBuilder.ToString().Normalize(NormalizationForm.FormC);
        }
    }
}
