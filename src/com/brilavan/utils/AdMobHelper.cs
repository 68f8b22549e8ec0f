/*
 * Adds a smart banner ad to a given layout and loads it with a plain ad request, logging an
 * analytics event each time a banner is started.
 */
using Android.Gms.Ads;
using Java.Lang;
using Android.Widget;
using Android.App;
using Flurry.Analytics;

namespace com.brilavan.utils
{
    public class AdMobHelper
    {
        // AdMobEverywhere github.com/xamarin/monodroid-samples/tree/master/AdMobEverywhere
        public AdMobHelper()
        {
        }

        /// <summary>
        /// Adds a banner to parent; context can't be null
        /// </summary>
        public static void StartAdMob(LinearLayout parent, Activity context)
        {
            // A missing container means no banner is created and no event is logged.
            if (parent == null)
                return;
            AdView adView = new AdView(context);
            adView.AdSize = AdSize.SmartBanner;
            adView.AdUnitId = "YOUR_ADMOB_AD_UNIT_ID";

            AdRequest.Builder builder = new AdRequest.Builder();
            adView.LoadAd(builder.Build());

            // The banner is added after its load has been started, so it appears in the layout
            // once the ad arrives.
            parent.AddView(adView);
            FlurryAgent.LogEvent("Started AdMob");

        }
    }
}
