/*
 * Declares event logging with three overloads: an event id alone, the id with one named parameter,
 * or the id with a dictionary of string parameters.
 */
using System;
using System.Collections.Generic;

namespace BeldaLor.PlatformServices
{
    public interface IAnalyticsService
    {
        void logEvent(String pEventId);
        void logEvent(String pEventId, String pParamName, String pValue);
        void logEvent(String pEventId, IDictionary<String, String> pParameters);
    }
}
