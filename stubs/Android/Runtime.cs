// Stand-in for the Android runtime pieces that the app uses (Android.Runtime, Java.Lang, Java.IO,
// Android.OS, Android.Util, Android.Net, Android.Locations) and for the Flurry analytics binding.
// It also holds ActivityThread, the part of the stand-in device that runs the UI queue and the
// activities, as Android's own ActivityThread does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;

namespace Android.Runtime
{
	/// <summary>
	/// Gives the runtime, OS, network, location and analytics types fixed or printed answers.
	/// ActivityThread drives the app: Start resets its shared static state, creates the application
	/// and the launcher activity, then RunQueue runs the posted actions one at a time, each
	/// followed by pending fragment transactions. Activities are pushed, paused, resumed and closed
	/// on that queue, and resource ids map to names by reflection over the app's Resource class.
	/// </summary>
	public enum JniHandleOwnership { DoNotTransfer = 0 }

	[AttributeUsage(AttributeTargets.Assembly)]
	public sealed class ResourceDesignerAttribute : Attribute
	{
		public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
		public string FullName { get; }
		public bool IsApplication { get; set; }
	}
}

namespace Java.Lang
{
	public class Object : IDisposable
	{
		/// <summary>
		/// Does nothing in this stub; the real Dispose releases the Java peer.
		/// </summary>
		public void Dispose() { }
	}
}

namespace Java.Interop
{
	// The app names this namespace in a using without calling anything in it; a namespace only
	// crosses an assembly boundary when it holds a type.
	internal static class NamespaceMarker { }
}

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		/// <summary>
		/// Creates the directory in this stub; constructing a real Java.IO.File touches no file.
		/// </summary>
		internal File(string path) { AbsolutePath = path; Directory.CreateDirectory(path); }
		public string AbsolutePath { get; }
	}
}

namespace Android.OS
{
	public class Bundle : Java.Lang.Object { }

	public static class Build
	{
		/// <summary>
		/// These are fixed answers here; the real values come from the device.
		/// </summary>
		public static string Model { get { return "Stand-in device"; } }
		public static class VERSION
		{
			public static string Release { get { return "9"; } }
		}
	}
}

namespace Android.Util
{
	public static class Log
	{
		/// <summary>
		/// Drops the message and returns 0; the real Log.Info writes to logcat.
		/// </summary>
		public static int Info(string tag, string msg) { return 0; }
	}
}

namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		readonly string _text;
		Uri(string text) { _text = text; }
		public static Uri Parse(string uriString) { return new Uri(uriString); }
		public string Scheme
		{
			get { int i = _text.IndexOf(':'); return i > 0 ? _text.Substring(0, i) : null; }
		}
		public override string ToString() { return _text; }
	}

	public class NetworkInfo : Java.Lang.Object
	{
		/// <summary>
		/// Always connected in this stub, and ActiveNetworkInfo is never null; on Android it is
		/// null when there is no network.
		/// </summary>
		public bool IsConnected { get { return true; } }
	}

	public class ConnectivityManager : Java.Lang.Object
	{
		public NetworkInfo ActiveNetworkInfo { get { return new NetworkInfo(); } }
	}
}

namespace Android.Locations
{
	public class Criteria : Java.Lang.Object { }

	public class Location : Java.Lang.Object
	{
		internal Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
		public double Latitude { get; }
		public double Longitude { get; }
	}

	/// <summary>Both providers are on; there is no fix until the device is given one.</summary>
	public class LocationManager : Java.Lang.Object
	{
		public const string GpsProvider = "gps";
		public const string NetworkProvider = "network";
		public bool IsProviderEnabled(string provider) { return provider == GpsProvider || provider == NetworkProvider; }
		/// <summary>
		/// Returns gps whatever the criteria, and GetLastKnownLocation gives the same device fix
		/// for any provider; the real manager chooses by criteria and keeps a fix per provider.
		/// </summary>
		public string GetBestProvider(Criteria criteria, bool enabledOnly) { return GpsProvider; }
		public Location GetLastKnownLocation(string provider) { return Android.App.ActivityThread.Fix; }
	}
}

namespace Flurry.Analytics
{
	public static class FlurryAgent
	{
		public static void Init(Android.Content.Context context, string apiKey) { Android.App.ActivityThread.Print("flurry: init"); }
		public static void LogEvent(string eventId) { Android.App.ActivityThread.Print("flurry: " + eventId); }
	}
}

namespace Android.App
{
	/// <summary>
	/// Runs the app as Android does: the application object, the activity stack, the UI queue,
	/// the resources read from the copied Resources/ folder, and what the device prints.
	/// </summary>
	internal static class ActivityThread
	{
		internal static TextWriter Out = Console.Out;
		internal static string DataDir;
		internal static Assembly AppAssembly;
		internal static Application App;
		internal static readonly List<Activity> Stack = new List<Activity>();
		internal static AlertDialog Dialog;
		internal static Android.Locations.Location Fix;
		internal static XElement Manifest;
		static BlockingCollection<Action> _queue = new BlockingCollection<Action>();
		static int _uiThread;
		static Dictionary<string, Dictionary<string, int>> _ids;
		static Dictionary<string, string> _strings;
		static Dictionary<string, string[]> _arrays;

		internal static string ResDir { get { return Path.Combine(Path.GetDirectoryName(AppAssembly.Location), "Resources"); } }

		internal static void Print(string line) { lock (Out) Out.WriteLine(line); }

		internal static Activity Current { get { return Stack.LastOrDefault(); } }

		/// <summary>Creates the [Application] class, then starts the MainLauncher activity.</summary>
		internal static void Start(Assembly app, string dataDir)
		{
			AppAssembly = app;
			DataDir = dataDir;
			Directory.CreateDirectory(dataDir);
			Stack.Clear();
			Dialog = null;
			Fix = null;
			_queue = new BlockingCollection<Action>();
			_uiThread = Environment.CurrentManagedThreadId;
			_ids = null;
			_strings = null;
			Android.Preferences.PreferenceManager.Reset();
			Manifest = XElement.Load(Path.Combine(Path.GetDirectoryName(app.Location), "Properties", "AndroidManifest.xml"));
			var types = app.GetTypes();
			var appType = types.FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
			App = appType == null ? new Application(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer)
				: (Application)Activator.CreateInstance(appType, IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			App.OnCreate();
			var main = types.First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			Run(() => Launch(new Android.Content.Intent(App, main)));
			RunQueue();
		}

		internal static bool IsUiThread { get { return Environment.CurrentManagedThreadId == _uiThread; } }

		internal static void Post(Action action) { _queue.Add(action); }

		/// <summary>
		/// Runs the UI queue until it has stayed empty for a quiet time, so that the app's background
		/// work can post back, or until the limit.
		/// </summary>
		internal static void RunQueue()
		{
			var watch = Stopwatch.StartNew();
			var idleSince = TimeSpan.Zero;
			// Unlike Android's main looper, which runs for the life of the process, this loop
			// returns once nothing has run or waited in the thread pool for 600 ms, or after 20
			// seconds in all.
			while (watch.Elapsed < TimeSpan.FromSeconds(20))
			{
				if (_queue.TryTake(out var action, 20))
				{
					Run(action);
					idleSince = watch.Elapsed;
				}
				else if (ThreadPool.PendingWorkItemCount > 0)
					idleSince = watch.Elapsed;
				else if (watch.Elapsed - idleSince > TimeSpan.FromMilliseconds(600))
					return;
			}
		}

		internal static void Run(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				// Prints and carries on, where an uncaught exception on Android's main thread ends
				// the process.
				Print("FATAL EXCEPTION: " + e);
			}
			foreach (var a in Stack.ToList())
				a.ExecutePendingTransactions();
		}

		internal static void StartActivity(Android.Content.Intent intent)
		{
			Post(() => Launch(intent));
		}

		static void Launch(Android.Content.Intent intent)
		{
			// An intent with no component class is only printed here; Android would resolve it to
			// a matching activity.
			if (intent.Component == null)
			{
				Print(intent.Describe());
				return;
			}
			var below = Current;
			var attr = intent.Component.GetCustomAttribute<ActivityAttribute>();
			if (below != null && !below.Finishing)
				below.PerformPause();
			var activity = (Activity)Activator.CreateInstance(intent.Component);
			activity.Intent = intent;
			activity.Title = attr?.Label != null ? Resolve(attr.Label) : Resolve(Manifest.Descendants("application").First().Attributes().First(a => a.Name.LocalName == "label").Value);
			Stack.Add(activity);
			activity.PerformCreate();
			activity.PerformResume();
			if (below != null && below.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
				Close(below);
		}

		internal static void Finish(Activity activity)
		{
			if (activity.Finishing)
				return;
			activity.Finishing = true;
			Post(() => Close(activity));
		}

		static void Close(Activity activity)
		{
			bool top = activity == Current;
			if (top)
				activity.PerformPause();
			Stack.Remove(activity);
			activity.PerformDestroy();
			if (top && Current != null)
				Current.PerformResume();
			if (Stack.Count == 0)
				Print("app closed");
		}

		/// <summary>Closes the activities above the parent; a parent not in the stack is started.</summary>
		internal static void NavigateUp(Activity activity)
		{
			var parentType = activity.GetType().GetCustomAttribute<ActivityAttribute>()?.ParentActivity;
			var parent = Stack.LastOrDefault(a => a.GetType() == parentType);
			if (parent == null)
				StartActivity(new Android.Content.Intent(activity, parentType));
			foreach (var a in Stack.Skip(parent == null ? Stack.IndexOf(activity) : Stack.IndexOf(parent) + 1).Reverse().ToList())
				Finish(a);
		}

		// Resources: ids resolve to names through the Resource class that ResourceDesigner names.

		static void LoadIds()
		{
			if (_ids != null)
				return;
			_ids = new Dictionary<string, Dictionary<string, int>>();
			var designer = AppAssembly.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>();
			foreach (var root in new[] { AppAssembly.GetType(designer.FullName), typeof(Android.Resource) })
				foreach (var kind in root.GetNestedTypes())
				{
					var key = kind.Name.ToLowerInvariant();
					if (!_ids.ContainsKey(key))
						_ids[key] = new Dictionary<string, int>();
					foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
						_ids[key][f.Name] = (int)f.GetValue(null);
				}
			_strings = new Dictionary<string, string>();
			_arrays = new Dictionary<string, string[]>();
			foreach (var file in Directory.GetFiles(Path.Combine(ResDir, "values"), "*.xml"))
				foreach (var e in XElement.Load(file).Elements())
				{
					if (e.Name == "string")
						_strings[(string)e.Attribute("name")] = Unescape(e.Value);
					else if (e.Name == "string-array")
						_arrays[(string)e.Attribute("name")] = e.Elements("item").Select(i => Resolve(Unescape(i.Value))).ToArray();
				}
		}

		static string Unescape(string s)
		{
			return s.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"");
		}

		internal static int Id(string kind, string name)
		{
			LoadIds();
			return _ids.TryGetValue(kind, out var names) && names.TryGetValue(name, out var id) ? id : 0;
		}

		internal static string Name(string kind, int id)
		{
			LoadIds();
			return _ids.TryGetValue(kind, out var names) ? names.FirstOrDefault(p => p.Value == id).Key : null;
		}

		/// <summary>Turns "@string/x", "@+id/x", "@array/x" references into values; plain text stays.</summary>
		internal static string Resolve(string value)
		{
			LoadIds();
			if (value != null && value.StartsWith("@string/"))
				return _strings[value.Substring(8)];
			return value;
		}

		internal static string GetString(int id)
		{
			return Resolve("@string/" + Name("string", id));
		}

		internal static string[] GetArray(string reference)
		{
			LoadIds();
			return reference == null ? new string[0] : _arrays[reference.Substring(reference.IndexOf('/') + 1)];
		}

		internal static int RefId(string reference)
		{
			return reference == null ? 0 : Id(reference.Substring(reference.IndexOf('@') + 1).TrimStart('+').Split('/')[0], reference.Split('/')[1]);
		}

		internal static XElement LoadXml(string kind, int id)
		{
			return XElement.Load(Path.Combine(ResDir, kind, Name(kind, id) + ".xml"));
		}
	}
}
