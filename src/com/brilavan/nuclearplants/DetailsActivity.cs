/*
 * Shows detail content for an entry in a web view and offers one action bar item whose meaning
 * depends on whether a URL arrived. OnCreate reads the Url extra, configures and loads the web
 * view, and adds ads unless the ad-free item was bought. With no URL, the menu item is retitled;
 * tapping it hands the static Location to MapFragment and closes the screen. With a URL, tapping
 * it opens that address in an external viewer.
 */
using Android.App;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Content;
using Flurry.Analytics;
using System;
using Android.Content.Res;
using NuclearPlants;
using com.brilavan.utils;
using Android.Widget;

namespace com.brilavan.nuclearplants
{
	#region DetailsActivity

	[Activity(Label = "@string/info", ParentActivity=typeof(HomeView))]
	[MetaData("android.support.PARENT_ACTIVITY", Value = "com.brilavan.nuclearplants.HomeView")]
	public class DetailsActivity:BaseActivity
	{
		protected override int LayoutResource 
		{
			get
			{
				return Resource.Layout.DetailsView;
			}
		}

		#region Public Properties

		/// <summary>
		/// Static and not set here; the locate action hands whatever it holds to MapFragment.
		/// </summary>
		public static Nuclear Location { get; set; }
		private string Url { get; set; }
	
		#endregion

		#region Life Cycle

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);


			// A missing extra becomes an empty string, which later selects the locate behaviour
			// instead of the browser.
			Url = Intent.GetStringExtra("Url") ?? string.Empty;

			InitWebView ();

			if (!SettingsActivity.IsAdFreeItemPurchased())
			{
				var linearLayout = (LinearLayout) FindViewById(Resource.Id.linearLayoutDetails);
				AdMobHelper.StartAdMob(linearLayout, this);
			}
		}

		#endregion

		#region Web Client

		private void InitWebView ()
		{
			WebView browser = FindViewById<WebView> (Resource.Id.browser);
			browser.SetWebViewClient (new AwesomeWebClient ());
			browser.Settings.JavaScriptEnabled = true;
			browser.Settings.SetSupportZoom(true);
			browser.Settings.BuiltInZoomControls = true;
			browser.Settings.LoadWithOverviewMode = true;
			browser.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;
			browser.ScrollbarFadingEnabled = true;
			browser.VerticalScrollBarEnabled = true;
			browser.HorizontalScrollBarEnabled = true;

			// Wide viewport and loading apply only when a URL exists; otherwise the web view stays
			// blank.
			if (!string.IsNullOrEmpty (Url))
			{
				browser.Settings.UseWideViewPort = true;
				browser.LoadUrl (Url);
			}
		}

		private void LocateButtonClick()
		{
			// Finish only requests closing, so the assignment and logging below still run.
			Finish ();
			MapFragment.LocationToSelect = Location;
			FlurryAgent.LogEvent ("Invoked Locate feature");
		}

		private void BrowserButtonClick()
		{
			// Hands the URL to whatever app handles ACTION_VIEW for it, leaving this screen open.
			var intent = new Intent (Intent.ActionView, Android.Net.Uri.Parse (Url));
			StartActivity (intent);
			FlurryAgent.LogEvent ("Opened web browser");
		}

		public override bool OnPrepareOptionsMenu (IMenu menu)
		{
			// Without a URL, the first menu item gets the locate title, matching the locate branch
			// in OnOptionsItemSelected.
			if (string.IsNullOrEmpty (Url))
			{
				// Change menu title
				menu.GetItem (0).SetTitle (Resources.GetString(Resource.String.detailsActionBarTitleLocate));
			}

			return base.OnPrepareOptionsMenu (menu);
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.LocateMenu, menu);
			return true;
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.locate_button:
					{
						if (string.IsNullOrEmpty (Url))
						{
							LocateButtonClick ();
						}
						else
						{
							// perform browser click
							BrowserButtonClick ();
						}

						return true;
					}
			}
			return base.OnOptionsItemSelected (item);
		}

		class AwesomeWebClient : WebViewClient 
		{
		}

		class AwesomeWebChromeClient : WebChromeClient 
		{
			Activity mParentActivity;
			string mTitle;

			public AwesomeWebChromeClient(Activity parentActivity)
			{
				mParentActivity = parentActivity;
				mTitle = parentActivity.Title;
			}

			public override void OnProgressChanged(WebView view, int newProgress)
			{
				mParentActivity.Title = string.Format("Loading {0}%", newProgress);
				mParentActivity.SetProgress(newProgress * 100);

				if (newProgress == 100)
				{
					mParentActivity.Title = mTitle;
				}
			}
		}

		#endregion

	}

	#endregion
}
