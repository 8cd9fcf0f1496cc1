/*
 * Carries the old and new YearMonth values of a change event, both set once by the constructor and
 * read-only afterward.
 */
using System;
using Xamarin.Forms;

namespace BeldaLor.CustomUIComponents.Inputs
{
    public class YearMonthChangedEventArgs : EventArgs
    {
        public YearMonth oldValue { get; }
        public YearMonth newValue { get; }

        public YearMonthChangedEventArgs(YearMonth pOldValue, YearMonth pNewValue)
        {
            oldValue = pOldValue;
            newValue = pNewValue;
        }
    }
}
