/*
 * Asks Xamarin.Essentials for one location fix at medium accuracy with a 10-second timeout;
 * exceptions from the request are not caught here.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace XamarinUtils.Geolocation
{
    public class GeolocationUtils
    {
        public async static Task<Location> getLocationAsync()
        {
            var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));
            return await Xamarin.Essentials.Geolocation.GetLocationAsync(request);
        }
    }
}
