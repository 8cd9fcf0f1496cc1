/*
 * Turns enum members into display text, either by passing the member name through splitCamelCase
 * or by using the name as a translation resource key. It works for one value or for every name of
 * an enum type, in the order Enum.GetNames returns.
 */
using System;
using System.Collections.Generic;
using PelneRix.Buffer;

namespace PelneRix.Utils
{
    public static class EnumUtils
    {
        public static string getReadableText(this Enum pEnum)
        {
            return pEnum.ToString().splitCamelCase(true);
        }

        public static String getTranslatedText(this Enum pEnum)
        {
            return Translation.getValueFromResource(pEnum.ToString());
        }

        public static List<String> getEnumReadableNames(Type pEnum)
        {
            var names = Enum.GetNames(pEnum);
            var list = new List<String>();
            foreach (String value in names)
            {
                list.Add(value.splitCamelCase(true));
            }
            return list;
        }
        /// <summary>
        /// A name with no resource entry comes back as the asterisk-wrapped key, so the list always
        /// has one entry per member name.
        /// </summary>
        public static List<String> getEnumTranslatedNames(Type pEnum)
        {
            var names = Enum.GetNames(pEnum);
            var list = new List<String>();
            foreach (String value in names)
            {
                list.Add(Translation.getValueFromResource(value));
            }
            return list;
        }

        public enum ApErrorType { etDefault, etNeedChangePassword }
        public enum UserViews { Employee, Manager, None = 99 }
    }
}
