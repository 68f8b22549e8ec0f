/*
 * Shows the settings screen as a preference fragment and exposes the ad-free purchase check used
 * elsewhere. The activity hosts MapOptionsFragment and forwards activity results to it. The
 * fragment owns its own InAppHelper and keeps the map type summary in step with stored preferences
 * while it is visible. It also wires rows for rating, removing ads and sending feedback, and the
 * remove-ads row is rebuilt whenever the helper invokes its callback.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Support.V4.App;
using com.brilavan.utils;
using Java.Interop;
using Flurry.Analytics;
using Android.Support.V7.Widget;
using Android.Views;

namespace com.brilavan.nuclearplants
{
	#region SettingsActivity

	[Activity(Label = "@string/settings", ParentActivity=typeof(HomeView))]
	[MetaData("android.support.PARENT_ACTIVITY", Value = "com.brilavan.nuclearplants.HomeView")]
	public class SettingsActivity: BaseActivity
	{
		protected override int LayoutResource
		{
			get
			{
				return Resource.Layout.SettingsView;
			}
		}

		#region Fields

		MapOptionsFragment _fragment;
		/// <summary>
		/// Product id checked by IsAdFreeItemPurchased and used for the price lookup and the
		/// purchase in MapOptionsFragment.
		/// </summary>
		public static string InAppPurchaseAdFreeProductId = "com.brilavan.nuclearplants.adfree";
	
		#endregion

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			SetContentView(Resource.Layout.SettingsView);

			Toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);

			if (Toolbar != null)
			{
				SetSupportActionBar(Toolbar);
				SupportActionBar.SetDisplayHomeAsUpEnabled(true);
				SupportActionBar.SetHomeButtonEnabled(true);
			}

			_fragment = new MapOptionsFragment ();

			// The platform FragmentManager is used because PreferenceFragment comes from
			// Android.Preferences, not from the support library.
			FragmentManager.BeginTransaction()
				.Replace(Resource.Id.frameContent, _fragment)
					.Commit();

			// Copies the activity title, taken from its label, into the toolbar.
			SupportActionBar.Title = Title;
		}

		protected override void OnActivityResult (int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult (requestCode, resultCode, data);

			// Results go to the fragment so its InAppHelper sees purchase outcomes.
			_fragment.OnActivityResult(requestCode, resultCode, data);
		}

		public static bool IsAdFreeItemPurchased()
		{
			// Goes through HomeView's static instance, so a HomeView must already exist.
			return HomeView.IsItemPurchased(InAppPurchaseAdFreeProductId);
		}

		#region MapOptionsFragment

		public class MapOptionsFragment : PreferenceFragment, ISharedPreferencesOnSharedPreferenceChangeListener
		{

			public MapOptionsFragment ()
			{ 
			}

			InAppHelper _inAppHelper;
			const string infoEmail = "info@feedback.example";

			public override void OnCreate (Bundle savedInstanceState)
			{
				base.OnCreate (savedInstanceState);

				// Each time the helper invokes this, the remove-ads row is rebuilt with the
				// current purchase state and price.
				Action action = () => { UpdateRemoveAds (); };
				_inAppHelper = new InAppHelper(action, Activity);

				Android.Util.Log.Info("args", "Arguments: " + Arguments);
				AddPreferencesFromResource (Resource.Layout.AndroidOptions);

				UpdateMapType ();
				UpdateRateIt ();
				UpdateRemoveAds ();
				UpdateSendFeedback ();
			}

			public override void OnActivityResult (int requestCode, Result resultCode, Intent data)
			{
				base.OnActivityResult (requestCode, resultCode, data);
				_inAppHelper.OnActivityResult(requestCode, resultCode, data);

				if (resultCode == Result.Ok)
				{
					FlurryAgent.LogEvent ("Purchase was successful");
				}
			}

		   
			#region Map Type

			private void UpdateMapType ()
			{
				ListPreference mapType = (ListPreference)FindPreference ("map_type");
				ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences (Application.Context);

				// A missing key reads as an empty string. Like any value other than Satellite or
				// Hybrid, it falls to the default Google Maps title; a stored Hybrid, for example,
				// shows MapTypeHybridTitle.
				string mapTypeVal = prefs.GetString ("map_type", string.Empty);

				string value = Application.Context.Resources.GetString (Resource.String.GoogleMapsName);
				switch (mapTypeVal)
				{
				case "Satellite":
					value = Application.Context.Resources.GetString (Resource.String.MapTypeSatelliteTitle);
					break;
				case "Hybrid":
					value = Application.Context.Resources.GetString (Resource.String.MapTypeHybridTitle);
					break;
				}

				mapType.Summary = value;
			}

			#endregion

			#region Rate It

			private void UpdateRateIt ()
			{
				Preference rateIt = FindPreference ("rate_it");

				if (rateIt == null)
				{
					return;
				}

				rateIt.PreferenceClick += RateItClicked;
			}
		   
			#endregion
			  
			#region Remove Ads

			private void UpdateRemoveAds ()
			{
				Preference removeAds = FindPreference ("remove_ads");

				if (removeAds == null)
				{
					return;
				}

				// Once the ad-free item is owned, the row is removed outright rather than
				// disabled.
				if (IsAdFreeItemPurchased ())
				{
					PreferenceScreen.RemovePreference (removeAds);
					return;
				}

				string price = _inAppHelper.GetProductPrice (InAppPurchaseAdFreeProductId);
				// With a price of 0.99, the title becomes RemoveAdsTitle plus " (for just 0.99)";
				// with no price, it is the bare title.
				if (!string.IsNullOrEmpty (price))
				{
					price = string.Format (" (for just {0})", price);
				}

				removeAds.Title = Resources.GetString (Resource.String.RemoveAdsTitle) + price;
				// Removing before adding keeps exactly one handler, since this method runs both
				// from OnCreate and from the helper callback.
				removeAds.PreferenceClick -= RemoveAdsClicked;
				removeAds.PreferenceClick += RemoveAdsClicked;
			}

			private void RemoveAdsClicked (object sender, EventArgs e)
			{
				_inAppHelper.BuyProduct (InAppPurchaseAdFreeProductId);
				FlurryAgent.LogEvent ("Pressed Remove Ads button");
			}
		   
			#endregion

			#region Rate It

			private void RateItClicked(object sender, EventArgs e)
			{
				// Opens the store listing for this package through the market scheme.
				var uri = Android.Net.Uri.Parse ("market://details?id=" + Application.Context.PackageName);
				var intent = new Intent (Intent.ActionView, uri);
				StartActivity (intent);
				FlurryAgent.LogEvent ("Opened Google Play to rate");
			}
		   
			#endregion

			#region Send Feedback

			private void UpdateSendFeedback ()
			{
				Preference sendFeedback = FindPreference ("send_feedback");

				if (sendFeedback == null)
				{
					return;
				}

				sendFeedback.PreferenceClick +=  SendFeedbackClicked;
			}

			private void SendFeedbackClicked (object sender, EventArgs e)
			{
				CreateFeedbackEmail ();
			}

			private void CreateFeedbackEmail ()
			{
				FlurryAgent.LogEvent ("Created Feedback Email");

				Intent email = new Intent (Intent.ActionSend);
				email.PutExtra (Intent.ExtraEmail, new string[] { infoEmail });

				var context = Application.Context;
				var info = context.PackageManager.GetPackageInfo (context.PackageName, 0);
				var version = info.VersionName;

				// Get OS Version
				string androidOs = Build.VERSION.Release;
				string phoneModel = Build.Model;

				// The subject is the app name, the version name, a dash and the AppAndroid string.
				string subject =  Resources.GetString(Resource.String.app_name) +" " + version + " - "+ Resources.GetString(Resource.String.AppAndroid);
				// The body holds the device model and OS release, for example "Model X | Android:
				// 9", followed by a blank line for the user's message.
				string text = string.Format ("{0} | Android: {1}\n\n", phoneModel, androidOs);

				email.PutExtra (Intent.ExtraSubject, subject);
				email.PutExtra (Intent.ExtraText, text);
				// The message/rfc822 type limits the chooser to apps that handle email.
				email.SetType ("message/rfc822");

				StartActivity(Intent.CreateChooser(email,  "Send Email Using: "));
			}

			#endregion

			public override void OnResume ()
			{
				base.OnResume ();

				// Registered here and removed in OnPause, so summary updates happen only while the
				// fragment is on screen.
				PreferenceManager.GetDefaultSharedPreferences (Application.Context).RegisterOnSharedPreferenceChangeListener (this);
			}

			public override void OnPause ()
			{
				base.OnPause ();

				PreferenceManager.GetDefaultSharedPreferences (Application.Context).UnregisterOnSharedPreferenceChangeListener (this);
			}

			#region ISharedPreferencesOnSharedPreferenceChangeListener implementation

			public void OnSharedPreferenceChanged (ISharedPreferences sharedPreferences, string key)
			{
				// Any key change refreshes only the map type summary.
				UpdateMapType ();
			}

			#endregion

			public override void OnDestroy ()
			{
				_inAppHelper.Disconnect ();
				base.OnDestroy ();
			}

		}

		#endregion

		#region Menu

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
	
			switch (item.ItemId) 
			{
				case Android.Resource.Id.Home:
					// Navigates to the parent declared in the metadata above, then still falls
					// through to the base handler's return value.
					NavUtils.NavigateUpFromSameTask (this);
					break;
			}

			return base.OnOptionsItemSelected (item);
		}

		#endregion

	}

	#endregion
}
