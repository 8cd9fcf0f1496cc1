/*
 * Declares the handler signature for year-month changes: a sender plus YearMonthChangedEventArgs.
 */
using System;
namespace BeldaLor.CustomUIComponents.Inputs
{
    public delegate void YearMonthChangedEventHandler(Object pSender, YearMonthChangedEventArgs pE);
}
