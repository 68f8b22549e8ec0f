/*
 * Provides the shared activity shell and the about screen. Subclasses name their layout through
 * LayoutResource. OnCreate inflates that layout, looks up a view with id toolbar and, when one
 * exists, installs it as the action bar with the up and home buttons enabled. AboutFragment fills
 * its view with the app's version name and code, and wires an optional button that opens
 * MoreAppsActivity.
 */
using Android.OS;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Flurry.Analytics;

namespace com.brilavan.nuclearplants
{
	public abstract class BaseActivity : AppCompatActivity
	{
		/// <summary>
		/// Layout resource id that each subclass supplies. OnCreate reads it before the toolbar
		/// lookup, because that lookup searches the inflated layout.
		/// </summary>
		protected abstract int LayoutResource { get; }

		public Toolbar Toolbar { get; set; }

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView(LayoutResource);

			Toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);

			if (Toolbar != null)
			{
				SetSupportActionBar(Toolbar);
				SupportActionBar.SetDisplayHomeAsUpEnabled (true);
				SupportActionBar.SetHomeButtonEnabled (true);
			}
		}

		protected int ActionBarIcon
		{
			// Only usable after OnCreate has found a toolbar; in layouts without one, Toolbar
			// stays null.
			set { Toolbar.SetNavigationIcon(value); }
		}
	}

	#region About Fragment

	public class AboutFragment : Android.Support.V4.App.Fragment
	{
		public AboutFragment()
		{
			// Keeps this fragment instance across configuration changes instead of recreating it.
			RetainInstance = true;
		}

		public override Android.Views.View OnCreateView (Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
		{
			base.OnCreateView (inflater, container, savedInstanceState);
			Activity.Title = Resources.GetString (Resource.String.aboutTitle);
			HasOptionsMenu = true;
			var view = inflater.Inflate(Resource.Layout.AboutView, null);

			var info = Activity.PackageManager.GetPackageInfo(Activity.PackageName, 0);
			var version = info.VersionName;
			var build = info.VersionCode;

			Android.Widget.TextView versionText = view.FindViewById<Android.Widget.TextView>(Resource.Id.labelVersionNumber);

			// With version name 1.2 and code 5, the label reads the aboutVersion string followed
			// by 1.2 (5).
			versionText.Text = Resources.GetString(Resource.String.aboutVersion) + " " +  version + " (" + build + ")";
			var myAppsClick = view.FindViewById<Android.Widget.Button>(Resource.Id.mainmoreappsclick);
			if (myAppsClick != null)
			{
				myAppsClick.Click += (object sender, System.EventArgs e) =>
				{
					var intent = new Android.Content.Intent(Activity, typeof(MoreAppsActivity));
					StartActivity(intent);
					FlurryAgent.LogEvent ("Invoked More Apps");
				};
			}
			return view;
		}

		public override void OnCreateOptionsMenu (Android.Views.IMenu menu, Android.Views.MenuInflater inflater) 
		{
		}

	}
#endregion

}
