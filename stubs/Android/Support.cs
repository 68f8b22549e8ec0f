// Stand-in for the Android support library bindings (v4, v7 AppCompat, Design) that the app uses.
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
	using View = Android.Views.View;

	/// <summary>
	/// Imitates support-library fragment hosting: a FragmentActivity adds its own manager's host to
	/// the hosts the activity drives, and each fragment is attached, given a view, resumed and
	/// paused through IFragment. The drawer, toolbar and action bar keep only simple flags.
	/// </summary>
	public class FragmentActivity : Activity
	{
		readonly FragmentManager _support = new FragmentManager();
		public FragmentManager SupportFragmentManager { get { return _support; } }
		internal override IEnumerable<FragmentHost> Managers { get { yield return Platform.Host; yield return _support.Host; } }
	}

	public class FragmentManager : Java.Lang.Object
	{
		internal readonly FragmentHost Host;
		internal FragmentManager(FragmentHost host = null) { Host = host ?? new FragmentHost(); }
		public FragmentTransaction BeginTransaction() { return new FragmentTransaction(Host); }
		public Fragment FindFragmentById(int id) { return Host.FindById(id) as Fragment; }
	}

	public class FragmentTransaction : Java.Lang.Object
	{
		readonly FragmentHost _host;
		internal FragmentTransaction(FragmentHost host) { _host = host; }

		public FragmentTransaction Replace(int containerViewId, Fragment fragment)
		{
			// Replace queues the fragment at once, so here it takes effect when the UI queue next
			// runs pending transactions even if Commit is never called; in the support library
			// nothing happens until Commit.
			_host.Queue(containerViewId, fragment);
			return this;
		}

		public int Commit() { return 0; }
		public int CommitAllowingStateLoss() { return 0; }
	}

	public class Fragment : Java.Lang.Object, IFragment
	{
		FragmentActivity _activity;
		bool _resumed;
		int _container;
		readonly FragmentHost _children = new FragmentHost();

		public FragmentActivity Activity { get { return _activity; } }
		public Android.Content.Res.Resources Resources { get { return _activity.Resources; } }
		public bool RetainInstance { get; set; }
		public bool HasOptionsMenu { get; set; }
		public FragmentManager ChildFragmentManager { get { return new FragmentManager(_children); } }

		public virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) { return null; }
		public virtual void OnResume() { }
		public virtual void OnPause() { }
		public virtual void OnDestroy() { }
		public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
		public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }
		public void StartActivity(Android.Content.Intent intent) { _activity.StartActivity(intent); }

		void IFragment.Attach(Android.App.Activity activity, int containerId) { _activity = (FragmentActivity)activity; _container = containerId; OnCreate(null); }
		View IFragment.CreateView(ViewGroup container) { return OnCreateView(new LayoutInflater(_activity, _children), container, null); }
		void IFragment.Resume() { if (!_resumed) { _resumed = true; OnResume(); } }
		void IFragment.Pause() { if (_resumed) { _resumed = false; OnPause(); } }
		void IFragment.Destroy() { OnDestroy(); _activity = null; }
		int IFragment.ContainerId { get { return _container; } }
		bool IFragment.HasMenu { get { return HasOptionsMenu; } }
		void IFragment.CreateMenu(IMenu menu) { OnCreateOptionsMenu(menu, new MenuInflater()); }
		bool IFragment.ItemSelected(IMenuItem item) { return OnOptionsItemSelected(item); }
		FragmentHost IFragment.Children { get { return _children; } }
	}

	public static class NavUtils
	{
		public static void NavigateUpFromSameTask(Android.App.Activity sourceActivity) { ActivityThread.NavigateUp(sourceActivity); }
	}
}

namespace Android.Support.V4.View
{
	public static class GravityCompat
	{
		public const int Start = 8388611;
	}
}

namespace Android.Support.V4.Widget
{
	public class DrawerLayout : ViewGroup
	{
		internal bool IsOpen;
		public void OpenDrawer(int gravity) { IsOpen = true; }
		public void CloseDrawers() { IsOpen = false; }
	}
}

namespace Android.Support.V7.Widget
{
	public class Toolbar : ViewGroup
	{
		public void SetNavigationIcon(int resId) { }
	}
}

namespace Android.Support.V7.App
{
	public class ActionBar : Java.Lang.Object
	{
		internal bool HomeAsUp;
		public string Title { get; set; }
		public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { HomeAsUp = showHomeAsUp; }
		public void SetHomeButtonEnabled(bool enabled) { }
		public void SetHomeAsUpIndicator(int resId) { }
	}

	public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
	{
		public ActionBar SupportActionBar { get; private set; }
		public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar) { SupportActionBar = new ActionBar(); }
	}
}

namespace Android.Support.Design.Widget
{
	public class NavigationView : ViewGroup
	{
		public IMenu Menu { get; } = new Android.Views.Menu();
		public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;
		internal void Select(IMenuItem item) { NavigationItemSelected?.Invoke(this, new NavigationItemSelectedEventArgs(item)); }

		public class NavigationItemSelectedEventArgs : EventArgs
		{
			internal NavigationItemSelectedEventArgs(IMenuItem menuItem) { MenuItem = menuItem; }
			public IMenuItem MenuItem { get; }
		}
	}
}
