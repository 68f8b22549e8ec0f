/*
 * Launcher entry point that initializes the analytics agent with its key and then starts HomeView.
 * NoHistory drops this activity from the back stack once it is left.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Flurry.Analytics;

namespace com.brilavan.nuclearplants
{
	#region SplashActivity

	[Activity(Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true)]
	public class SplashActivity : Activity
	{
		const string FlurryApiKey = "YOUR_FLURRY_API_KEY";

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// initialize Flurry SDK with your API key - available at http://dev.flurry.com
			FlurryAgent.Init(this, FlurryApiKey);
			StartActivity(typeof(HomeView));
		}
	}

	#endregion
}
