/*
 * Checks whether a location provider is enabled and reads the last known device location using the
 * application context.
 */
using Android.Gms.Maps.Model;
using Android.Content;
using Android.Locations;

namespace com.brilavan.utils
{
    public class LocationHelper
    {
        public LocationHelper()
        {
        }

        public static bool IsLocationEnabled()
        {
            Context appContext = MyApplication.AppContext;
            LocationManager locationManager = appContext.GetSystemService(Context.LocationService) as LocationManager;
            // Returns false only when both the GPS and the network provider are disabled; either
            // one alone is enough.
            if (!locationManager.IsProviderEnabled(LocationManager.GpsProvider) 
                && !locationManager.IsProviderEnabled(LocationManager.NetworkProvider))
            {
                return false;
            }

            return true;
        }

        public static LatLng GetCurrentLocation()
        {
            Context appContext = MyApplication.AppContext;
            LocationManager locationManager = appContext.GetSystemService(Context.LocationService) as LocationManager;
            Criteria criteria = new Criteria();
            // Passing false lets the best provider be chosen even if it is disabled; the default
            // criteria set no requirements.
            string bestProvider = locationManager.GetBestProvider(criteria, false);
            Location location = locationManager.GetLastKnownLocation(bestProvider);

            // Without a last known location the result is (0, 0) rather than null, so callers
            // always receive a coordinate.
            return location != null ? new LatLng(location.Latitude, location.Longitude) : new LatLng(0, 0);
        }

    }
}
