// Stand-in for GeoTimeZone: no time zone boundary data can be had here, so the zone of a place is
// its nautical zone, whole hours from its longitude, as the IANA id "Etc/GMT-N" (east of
// Greenwich) or "Etc/GMT+N" (west).
using System;

namespace GeoTimeZone
{
    public class TimeZoneResult
    {
        internal TimeZoneResult(string result) => Result = result;
        public string Result { get; }
    }

    public static class TimeZoneLookup
    {
        public static TimeZoneResult GetTimeZone(double latitude, double longitude)
        {
            int lHours = (int)Math.Round(longitude / 15);
            return new TimeZoneResult(lHours == 0 ? "Etc/GMT" : $"Etc/GMT{(lHours > 0 ? "-" : "+")}{Math.Abs(lHours)}");
        }
    }
}
