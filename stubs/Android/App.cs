// Stand-in for Android.App, Android.Content (with .PM and .Res) and Android.Preferences: the
// activity and fragment life cycle, intents, dialogs, shared preferences and preference screens.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Xml.Linq;
using Android.OS;
using Android.Views;

namespace Android.Content
{
	public abstract class Context : Java.Lang.Object
	{
		public const string ConnectivityService = "connectivity";
		public const string LocationService = "location";

		public Java.Lang.Object GetSystemService(string name)
		{
			// Any name other than the connectivity one gives a new LocationManager here. Android
			// gives null for a name that is not a system service.
			return name == ConnectivityService ? new Android.Net.ConnectivityManager() : (Java.Lang.Object)new Android.Locations.LocationManager();
		}

		public Android.Content.PM.PackageManager PackageManager { get { return new Android.Content.PM.PackageManager(); } }
		public string PackageName { get { return (string)Android.App.ActivityThread.Manifest.Attribute("package"); } }
		public Android.Content.Res.Resources Resources { get { return new Android.Content.Res.Resources(); } }
		public Android.Content.Res.AssetManager Assets { get { return new Android.Content.Res.AssetManager(); } }
		public Java.IO.File FilesDir { get { return new Java.IO.File(Path.Combine(Android.App.ActivityThread.DataDir, "files")); } }
		public Context ApplicationContext { get { return Android.App.ActivityThread.App; } }

		public void StartActivity(Intent intent) { Android.App.ActivityThread.StartActivity(intent); }
		public void StartActivity(Type type) { StartActivity(new Intent(this, type)); }
	}

	public class ContextWrapper : Context { }

	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
		public const string ExtraEmail = "android.intent.extra.EMAIL";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraTitle = "android.intent.extra.TITLE";
		public const string ExtraIntent = "android.intent.extra.INTENT";

		readonly Dictionary<string, object> _extras = new Dictionary<string, object>();
		readonly List<string> _categories = new List<string>();
		string _action, _type;
		Android.Net.Uri _data;
		internal Type Component;

		/// <summary>
		/// The context is ignored here and only the class is kept. Android builds the component
		/// from the context's package name and the class.
		/// </summary>
		public Intent(Context packageContext, Type type) { Component = type; }
		public Intent(string action) { _action = action; }
		public Intent(string action, Android.Net.Uri uri) { _action = action; _data = uri; }

		public Intent PutExtra(string name, string value) { _extras[name] = value; return this; }
		public Intent PutExtra(string name, string[] value) { _extras[name] = value; return this; }
		Intent PutExtra(string name, Intent value) { _extras[name] = value; return this; }
		public string GetStringExtra(string name) { return _extras.TryGetValue(name, out var v) ? v as string : null; }
		public Intent AddCategory(string category) { _categories.Add(category); return this; }
		public Intent SetType(string type) { _type = type; return this; }

		public static Intent CreateChooser(Intent target, string title)
		{
			return new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
		}

		/// <summary>What the device prints for an intent that another app would take.</summary>
		internal string Describe()
		{
			var text = "intent: " + _action;
			if (_data != null) text += " data=" + _data;
			if (_type != null) text += " type=" + _type;
			foreach (var c in _categories) text += " category=" + c;
			foreach (var e in _extras)
				text += "\n  extra " + e.Key + "=" + (e.Value is string[] a ? string.Join(",", a) : e.Value is Intent i ? i.Describe().Replace("\n", "\n  ") : e.Value.ToString().Replace("\n", "\\n"));
			return text;
		}
	}

	public class DialogClickEventArgs : EventArgs { }

	public interface ISharedPreferencesOnSharedPreferenceChangeListener
	{
		void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key);
	}

	public interface ISharedPreferences
	{
		string GetString(string key, string defValue);
		bool GetBoolean(string key, bool defValue);
		ISharedPreferencesEditor Edit();
		void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
		void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		ISharedPreferencesEditor Remove(string key);
		bool Commit();
	}

	/// <summary>Preferences kept in one JSON file under the device's data folder.</summary>
	internal class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
	{
		readonly string _file = Path.Combine(Android.App.ActivityThread.DataDir, "shared_prefs.json");
		readonly Dictionary<string, string> _values;
		readonly Dictionary<string, string> _edits = new Dictionary<string, string>();
		readonly List<ISharedPreferencesOnSharedPreferenceChangeListener> _listeners = new List<ISharedPreferencesOnSharedPreferenceChangeListener>();

		internal SharedPreferences()
		{
			_values = File.Exists(_file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_file)) : new Dictionary<string, string>();
		}

		public string GetString(string key, string defValue) { lock (_values) return _values.TryGetValue(key, out var v) ? v : defValue; }
		/// <summary>
		/// A value stored with PutString reads as a boolean here if it parses as one. Android
		/// throws ClassCastException for a key that holds a string.
		/// </summary>
		public bool GetBoolean(string key, bool defValue) { return bool.TryParse(GetString(key, null), out var v) ? v : defValue; }
		/// <summary>
		/// Every call returns this same object, so edits from separate Edit calls share one pending
		/// batch. Android gives a new editor each time.
		/// </summary>
		public ISharedPreferencesEditor Edit() { return this; }
		/// <summary>
		/// Listeners are held strongly here. Android keeps only weak references, so there a
		/// listener with no other reference can stop being called.
		/// </summary>
		public void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener) { _listeners.Add(listener); }
		public void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener) { _listeners.Remove(listener); }
		public ISharedPreferencesEditor PutString(string key, string value) { _edits[key] = value; return this; }
		public ISharedPreferencesEditor PutBoolean(string key, bool value) { return PutString(key, value.ToString()); }
		public ISharedPreferencesEditor Remove(string key) { _edits[key] = null; return this; }

		public bool Commit()
		{
			var changed = new List<string>();
			lock (_values)
			{
				foreach (var e in _edits)
				{
					if (GetString(e.Key, null) != e.Value)
						changed.Add(e.Key);
					if (e.Value == null) _values.Remove(e.Key); else _values[e.Key] = e.Value;
				}
				_edits.Clear();
				File.WriteAllText(_file, JsonSerializer.Serialize(_values));
			}
			foreach (var key in changed.Distinct())
				foreach (var l in _listeners.ToList())
					l.OnSharedPreferenceChanged(this, key);
			// Always true here: a failed write throws from File.WriteAllText, where Android's
			// Commit returns false instead.
			return true;
		}
	}
}

namespace Android.Content.PM
{
	public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

	public enum PackageInfoFlags { }

	public class PackageInfo : Java.Lang.Object
	{
		public string VersionName { get; internal set; }
		public int VersionCode { get; internal set; }
	}

	/// <summary>Reads the app's manifest.</summary>
	public class PackageManager : Java.Lang.Object
	{
		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			var m = Android.App.ActivityThread.Manifest;
			string Attr(string name) => m.Attributes().First(a => a.Name.LocalName == name).Value;
			// Both arguments are ignored and this app's manifest is read. Android throws
			// NameNotFoundException for a package that is not installed.
			return new PackageInfo { VersionName = Attr("versionName"), VersionCode = int.Parse(Attr("versionCode")) };
		}
	}
}

namespace Android.Content.Res
{
	public class Resources : Java.Lang.Object
	{
		public string GetString(int id) { return Android.App.ActivityThread.GetString(id); }
	}

	public class AssetManager : Java.Lang.Object
	{
		public Stream Open(string fileName)
		{
			return File.OpenRead(Path.Combine(Path.GetDirectoryName(Android.App.ActivityThread.AppAssembly.Location), "Assets", fileName));
		}
	}
}

namespace Android
{
	/// <summary>The platform's own resource ids, with Android's values.</summary>
	public static class Resource
	{
		public static class Id
		{
			public const int Home = 16908332;
		}

		public static class Layout
		{
			public const int SimpleListItem1 = 17367043;
		}
	}
}

namespace Android.App
{
	public enum Result { Canceled = 0, Ok = -1 }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ApplicationAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool NoHistory { get; set; }
		public Android.Content.PM.LaunchMode LaunchMode { get; set; }
		public Type ParentActivity { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class MetaDataAttribute : Attribute
	{
		public MetaDataAttribute(string name) { Name = name; }
		public string Name { get; }
		public string Value { get; set; }
	}

	public class Application : Android.Content.ContextWrapper
	{
		public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }
		public static Android.Content.Context Context { get { return ActivityThread.App; } }
		public virtual void OnCreate() { }
	}

	public class Activity : Android.Content.ContextWrapper
	{
		View _content;
		internal readonly FragmentManager Platform = new FragmentManager();
		internal IMenu OptionsMenu;
		internal bool Finishing, Resumed;

		public Android.Content.Intent Intent { get; set; }
		public string Title { get; set; }
		public FragmentManager FragmentManager { get { return Platform; } }
		public LayoutInflater LayoutInflater { get { return new LayoutInflater(this, null); } }
		public MenuInflater MenuInflater { get { return new MenuInflater(); } }

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnActivityResult(int requestCode, Result resultCode, Android.Content.Intent data) { }
		public virtual bool OnCreateOptionsMenu(IMenu menu) { return true; }
		public virtual bool OnPrepareOptionsMenu(IMenu menu) { return true; }
		public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }
		public virtual void OnBackPressed() { Finish(); }

		public void SetContentView(int layoutResID) { _content = LayoutInflater.Inflate(layoutResID, null); }
		public View FindViewById(int id) { return _content?.FindViewById(id); }
		public T FindViewById<T>(int id) where T : View { return FindViewById(id) as T; }
		public void Finish() { ActivityThread.Finish(this); }
		/// <summary>
		/// Does nothing here. Android sets the progress bars in the window's title.
		/// </summary>
		public void SetProgress(int progress) { }

		public void RunOnUiThread(Action action)
		{
			if (ActivityThread.IsUiThread) action(); else ActivityThread.Post(action);
		}

		internal View Content { get { return _content; } }
		internal virtual IEnumerable<FragmentHost> Managers { get { yield return Platform.Host; } }
		internal void DispatchActivityResult(int requestCode, Result resultCode, Android.Content.Intent data) { OnActivityResult(requestCode, resultCode, data); }

		internal void PerformCreate()
		{
			OnCreate(null);
			ExecutePendingTransactions();
		}

		internal void ExecutePendingTransactions()
		{
			foreach (var m in Managers)
				if (m.Execute(this))
					InvalidateMenu();
		}

		internal void PerformResume()
		{
			Resumed = true;
			OnResume();
			foreach (var f in Managers.SelectMany(m => m.AllFragments()))
				f.Resume();
			InvalidateMenu();
		}

		internal void PerformPause()
		{
			foreach (var f in Managers.SelectMany(m => m.AllFragments()))
				f.Pause();
			Resumed = false;
			OnPause();
		}

		internal void PerformDestroy()
		{
			foreach (var f in Managers.SelectMany(m => m.AllFragments()))
				f.Destroy();
			OnDestroy();
		}

		internal void InvalidateMenu()
		{
			if (!Resumed)
				return;
			var menu = new Menu();
			OnCreateOptionsMenu(menu);
			foreach (var f in Managers.SelectMany(m => m.AllFragments()).Where(f => f.HasMenu))
				f.CreateMenu(menu);
			OnPrepareOptionsMenu(menu);
			OptionsMenu = menu;
		}

		/// <summary>The activity first, then its fragments, then Up to the parent for home.</summary>
		internal void SelectMenuItem(IMenuItem item)
		{
			if (OnOptionsItemSelected(item) || Managers.SelectMany(m => m.AllFragments()).Any(f => f.HasMenu && f.ItemSelected(item)))
				return;
			if (item.ItemId == Android.Resource.Id.Home && GetType().GetCustomAttribute<ActivityAttribute>()?.ParentActivity != null)
				ActivityThread.NavigateUp(this);
		}
	}

	/// <summary>The life cycle that both kinds of fragment share.</summary>
	internal interface IFragment
	{
		void Attach(Activity activity, int containerId);
		View CreateView(ViewGroup container);
		void Resume();
		void Pause();
		void Destroy();
		int ContainerId { get; }
		bool HasMenu { get; }
		void CreateMenu(IMenu menu);
		bool ItemSelected(IMenuItem item);
		FragmentHost Children { get; }
	}

	/// <summary>
	/// Holds the added fragments and the queued replacements of one fragment manager; the platform
	/// and the support managers both run through it.
	/// </summary>
	internal class FragmentHost
	{
		internal readonly List<IFragment> Added = new List<IFragment>();
		readonly List<(int Container, IFragment Fragment)> _pending = new List<(int, IFragment)>();

		internal IEnumerable<IFragment> AllFragments()
		{
			return Added.SelectMany(f => new[] { f }.Concat(f.Children.AllFragments())).ToList();
		}

		internal void Queue(int container, IFragment fragment) { _pending.Add((container, fragment)); }

		/// <summary>Replaces the fragments in each queued container; true when anything ran.</summary>
		internal bool Execute(Activity activity)
		{
			bool ran = false;
			while (_pending.Count > 0)
			{
				var (container, fragment) = _pending[0];
				_pending.RemoveAt(0);
				var group = (ViewGroup)activity.FindViewById(container);
				foreach (var old in Added.Where(f => f.ContainerId == container).ToList())
				{
					old.Pause();
					old.Destroy();
					Added.Remove(old);
				}
				group.RemoveAllViews();
				Added.Add(fragment);
				fragment.Attach(activity, container);
				var view = fragment.CreateView(group);
				if (view != null)
					group.AddView(view);
				if (activity.Resumed)
					fragment.Resume();
				ran = true;
			}
			return ran;
		}

		/// <summary>A fragment from a layout's &lt;fragment&gt; element joins at once.</summary>
		internal View AddFromLayout(IFragment fragment, int id, Activity activity)
		{
			Added.Add(fragment);
			fragment.Attach(activity, id);
			return fragment.CreateView(null);
		}

		internal IFragment FindById(int id) { return Added.FirstOrDefault(f => f.ContainerId == id); }
	}

	public class FragmentManager : Java.Lang.Object
	{
		internal readonly FragmentHost Host = new FragmentHost();
		public FragmentTransaction BeginTransaction() { return new FragmentTransaction(Host); }
	}

	public class FragmentTransaction : Java.Lang.Object
	{
		readonly FragmentHost _host;
		internal FragmentTransaction(FragmentHost host) { _host = host; }

		public FragmentTransaction Replace(int containerViewId, Fragment fragment)
		{
			_host.Queue(containerViewId, fragment);
			return this;
		}

		/// <summary>
		/// Returns 0 and runs nothing here. Queued replacements wait until the activity executes
		/// its pending transactions. Android schedules the transaction itself and returns a
		/// negative number unless it was added to the back stack.
		/// </summary>
		public int Commit() { return 0; }
	}

	public class Fragment : Java.Lang.Object, IFragment
	{
		Activity _activity;
		bool _resumed;
		int _container;
		readonly FragmentHost _children = new FragmentHost();

		public Activity Activity { get { return _activity; } }
		public Android.Content.Res.Resources Resources { get { return _activity.Resources; } }
		public Bundle Arguments { get; set; }

		public virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) { return null; }
		public virtual void OnResume() { }
		public virtual void OnPause() { }
		public virtual void OnDestroy() { }
		public virtual void OnActivityResult(int requestCode, Result resultCode, Android.Content.Intent data) { }
		public void StartActivity(Android.Content.Intent intent) { _activity.StartActivity(intent); }

		void IFragment.Attach(Activity activity, int containerId) { _activity = activity; _container = containerId; OnCreate(null); }
		View IFragment.CreateView(ViewGroup container) { return OnCreateView(new LayoutInflater(_activity, _children), container, null); }
		void IFragment.Resume() { if (!_resumed) { _resumed = true; OnResume(); } }
		void IFragment.Pause() { if (_resumed) { _resumed = false; OnPause(); } }
		void IFragment.Destroy() { OnDestroy(); }
		int IFragment.ContainerId { get { return _container; } }
		/// <summary>
		/// Platform fragments never add menu items here. Android lets any fragment add them after
		/// SetHasOptionsMenu(true).
		/// </summary>
		bool IFragment.HasMenu { get { return false; } }
		void IFragment.CreateMenu(IMenu menu) { }
		bool IFragment.ItemSelected(IMenuItem item) { return false; }
		FragmentHost IFragment.Children { get { return _children; } }
	}

	public class AlertDialog : Java.Lang.Object
	{
		internal string Title, Message;
		internal readonly Dictionary<string, (string Text, EventHandler<Android.Content.DialogClickEventArgs> Handler)> Buttons = new Dictionary<string, (string, EventHandler<Android.Content.DialogClickEventArgs>)>();

		/// <summary>Presses a button ("ok" is the positive one, "cancel" the negative one) and closes.</summary>
		internal bool Press(string button)
		{
			if (!Buttons.TryGetValue(button, out var b))
				return false;
			ActivityThread.Dialog = null;
			b.Handler?.Invoke(this, new Android.Content.DialogClickEventArgs());
			return true;
		}

		public class Builder : Java.Lang.Object
		{
			readonly AlertDialog _dialog = new AlertDialog();
			public Builder(Android.Content.Context context) { }
			public Builder SetTitle(string title) { _dialog.Title = title; return this; }
			public Builder SetMessage(string message) { _dialog.Message = message; return this; }
			public Builder SetPositiveButton(string text, EventHandler<Android.Content.DialogClickEventArgs> handler) { _dialog.Buttons["ok"] = (text, handler); return this; }
			public Builder SetNegativeButton(string text, EventHandler<Android.Content.DialogClickEventArgs> handler) { _dialog.Buttons["cancel"] = (text, handler); return this; }
			public AlertDialog Show() { ActivityThread.Dialog = _dialog; return _dialog; }
		}
	}
}

namespace Android.Preferences
{
	public static class PreferenceManager
	{
		static Android.Content.SharedPreferences _default;
		internal static void Reset() { _default = null; }

		public static Android.Content.ISharedPreferences GetDefaultSharedPreferences(Android.Content.Context context)
		{
			lock (typeof(PreferenceManager))
				return _default ?? (_default = new Android.Content.SharedPreferences());
		}
	}

	public class Preference : Java.Lang.Object
	{
		public string Key { get; internal set; }
		public string Title { get; set; }
		public string Summary { get; set; }
		public event EventHandler<PreferenceClickEventArgs> PreferenceClick;
		internal void Click() { PreferenceClick?.Invoke(this, new PreferenceClickEventArgs()); }

		public class PreferenceClickEventArgs : EventArgs { }
	}

	public class CheckBoxPreference : Preference { }

	public class ListPreference : Preference
	{
		internal string[] EntryValues;
	}

	public class PreferenceScreen : Preference
	{
		internal readonly List<Preference> Items = new List<Preference>();
		public bool RemovePreference(Preference preference) { return Items.Remove(preference); }
	}

	public class PreferenceFragment : Android.App.Fragment
	{
		public PreferenceScreen PreferenceScreen { get; private set; }

		public void AddPreferencesFromResource(int preferencesResId)
		{
			PreferenceScreen = new PreferenceScreen();
			foreach (var e in Android.App.ActivityThread.LoadXml("layout", preferencesResId).Elements())
			{
				string Attr(string name) => e.Attributes().FirstOrDefault(a => a.Name.LocalName == name)?.Value;
				var p = e.Name.LocalName == "ListPreference" ? new ListPreference { EntryValues = Android.App.ActivityThread.GetArray(Attr("entryValues")) }
					: e.Name.LocalName == "CheckBoxPreference" ? new CheckBoxPreference() : new Preference();
				p.Key = Attr("key");
				p.Title = Android.App.ActivityThread.Resolve(Attr("title"));
				p.Summary = Android.App.ActivityThread.Resolve(Attr("summary"));
				PreferenceScreen.Items.Add(p);
			}
		}

		public Preference FindPreference(string key) { return PreferenceScreen.Items.FirstOrDefault(p => p.Key == key); }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return new PreferenceListView { Screen = PreferenceScreen };
		}
	}

	/// <summary>The view that shows a preference screen's entries.</summary>
	internal class PreferenceListView : View
	{
		internal PreferenceScreen Screen;
	}
}
