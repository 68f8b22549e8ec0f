/*
 * Hosts the main screen: a navigation drawer whose items swap fragments into one content frame,
 * plus the in-app purchase helper that the rest of the app queries. OnCreate wires the drawer,
 * creates the helper, shows the map on a fresh start and records itself in a static instance
 * field. IsItemPurchased and Instance read that field, so they depend on a HomeView having been
 * created. Activity results go to the helper, and the helper is disconnected on destroy.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Support.V4.Widget;
using Android.Support.V4.View;
using Android.Support.Design.Widget;
using com.brilavan.utils;
using Flurry.Analytics;
using Android.Support.V7.Widget;

namespace com.brilavan.nuclearplants
{
	[Activity(Label = "@string/app_name", MainLauncher = false, Icon = "@drawable/Icon", LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
	public class HomeView:BaseActivity
	{
		
		public const string ApplicationId = "YOUR_NAG_MESSAGE_APPLICATION_ID";
		protected override int LayoutResource
		{
			get
			{
				return Resource.Layout.Main;
			}
		}

		DrawerLayout drawerLayout;
		NavigationView navigationView;
		InAppHelper _inAppHelper;

		#region Life-Cycle
		/// <summary>
		/// Set at the end of OnCreate and never cleared, so it refers to the most recently created
		/// HomeView.
		/// </summary>
		static HomeView _instance;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			Title = string.Format (this.Resources.GetString (Resource.String.MainViewTitleFormat)); 
			Volcanoes.AssetsHelper.ApplicationContext = ApplicationContext;

			#region InApp Set up

			// Passed to InAppHelper; when it runs, it hides ads on the current MapFragment.
			Action ais_connectionFinished = () => 
			{
				MapFragment.Instance.HideAds();
				};
			_inAppHelper = new InAppHelper(ais_connectionFinished, this);
			#endregion

			drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);

			// Replaces the up arrow with a menu icon; OnOptionsItemSelected opens the drawer for
			// this Home item instead of navigating up.
			SupportActionBar.SetHomeAsUpIndicator (Resource.Drawable.ic_menu);


			navigationView = FindViewById<NavigationView>(Resource.Id.navigationView);

			navigationView.NavigationItemSelected += (sender, e) =>
			{
				switch (e.MenuItem.ItemId)
				{
					case (Resource.Id.nav_map):
						{
							ListItemClicked(0);
							drawerLayout.CloseDrawers ();
							break;
						}
					case (Resource.Id.nav_search):
						{
							ListItemClicked(1);			
							drawerLayout.CloseDrawers ();
							break;
						}
					case (Resource.Id.nav_about):
						{
							ListItemClicked(4);
							drawerLayout.CloseDrawers ();
							break;
						}

				}
			};

			// On recreation the fragment manager restores the previous fragment, so a new one is
			// added only on a fresh start.
			if (savedInstanceState == null)
			{
				// By default start with "Map"
				ListItemClicked(0);
			}

			_instance = this;

			NagMessageHelper.ShowNagMessageIfAvailable (ApplicationId, this);
		}

		public static HomeView Instance
		{
			get 
			{
				return _instance;
			}
		}

		#endregion

		#region List Events

		/// <summary>
		/// The position picks the fragment: 0 is map, 1 is search and 4 is about, while 3 returns
		/// without touching the content. CommitAllowingStateLoss lets the swap go ahead even after
		/// state was saved, at the cost of that change being lost on restore.
		/// </summary>
		public void ListItemClicked(int position)
		{
			Android.Support.V4.App.Fragment mainFragment = null;

			switch (position)
			{
				case 0:

				mainFragment = new MapFragment();
				IMenu navigationMenu = navigationView.Menu;
				IMenuItem navmap = navigationMenu.FindItem(Resource.Id.nav_map);

				break;

				case 1:

				mainFragment = new SearchFragment();
				break;
				
				case 3:
				return;
					
				case 4:

				mainFragment = new AboutFragment();
				break;
			}

			// Update the main content by replacing fragments
			SupportFragmentManager.BeginTransaction()
			                      .Replace (Resource.Id.content_frame, mainFragment)
			                      .CommitAllowingStateLoss();
		}

		#endregion

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			switch (item.ItemId) 
			{
					case Android.Resource.Id.Home:
					drawerLayout.OpenDrawer(GravityCompat.Start);
						return true;
			}

			return base.OnOptionsItemSelected (item);
		}

		#region Events

		protected override void OnActivityResult (int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult (requestCode, resultCode, data);
			// Forwards every result so purchase flows started by the helper complete; the success
			// event below fires for any OK result, not only for purchases.
			_inAppHelper.OnActivityResult(requestCode, resultCode, data);

			if (resultCode == Result.Ok)
			{
				FlurryAgent.LogEvent ("Purchase was successful");
			}
		}

		#endregion

		protected override void OnDestroy ()
		{
			_inAppHelper.Disconnect ();
			base.OnDestroy ();
		}

		public static bool IsItemPurchased(string name)
		{
			return _instance._inAppHelper.IsItemPurchased(name);
		}

	}
}

#region NavDrawer

namespace NavDrawer.Helpers
{
	public class ActionBarDrawerEventArgs : EventArgs 
	{
		public View DrawerView { get; set; }
		public float SlideOffset { get; set; }
		public int NewState { get; set; }    
	}

}
#endregion
