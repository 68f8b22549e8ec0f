/*
 * Reports whether the device currently has an active network that is connected, using the
 * application context.
 */
using Android.Net;
using Android.Content;

namespace com.brilavan.utils
{
    public class ConnectivityHelper
    {
        public ConnectivityHelper()
        {
        }

        public bool IsNetworkConnected()
        {
            Context appContext = MyApplication.AppContext;
            ConnectivityManager cm = (ConnectivityManager)appContext.GetSystemService(Context.ConnectivityService);
            NetworkInfo activeNetworkInfo = cm.ActiveNetworkInfo;
            // No active network gives null, which counts as not connected.
            if (activeNetworkInfo != null && activeNetworkInfo.IsConnected)
            {
                return true;
            }

            return false;
        }
    }
}
