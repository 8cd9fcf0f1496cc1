/*
 * Treats a DateTime as set only when its OA date is positive and it is not MinValue.
 */
using System;

namespace PelneRix.Buffer
{
    public static class DateTimeExtension
    {
        public static bool isNotNull(this DateTime pDateTime)
        {
            return pDateTime.ToOADate() > 0 && !pDateTime.Equals(DateTime.MinValue);
        }
    }
}
