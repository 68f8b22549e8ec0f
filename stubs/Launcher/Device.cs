// Stand-in device: starts the app as Android does (stubs/Android holds the platform), carries out
// the typed commands of a user and prints what the screen shows.
using System.Globalization;
using System.Net;
using System.Reflection;
using System.Runtime.Loader;
using Android.App;
using Android.Gms.Maps;
using Android.Preferences;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;

namespace Launcher
{
	public class Device
	{
		readonly string _dataDir;
		readonly TextWriter _output;

		/// <param name="proxy">The http_proxy address through which the app reaches its web services.</param>
		public Device(string dataDir, string proxy, TextWriter output)
		{
			_dataDir = dataDir;
			_output = output;
			HttpClient.DefaultProxy = string.IsNullOrEmpty(proxy) ? new WebProxy() : new WebProxy(proxy);
		}

		/// <summary>Starts the app in a fresh load context, as a new process would; returns what it printed.</summary>
		public string Start()
		{
			var app = new AppLoadContext().LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, "NuclearPlants.Android.dll"));
			return Capture(() => ActivityThread.Start(app, _dataDir));
		}

		/// <summary>The app with its own libraries; only the platform is shared with the device.</summary>
		class AppLoadContext : AssemblyLoadContext
		{
			protected override Assembly Load(AssemblyName name)
			{
				var path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
				return name.Name != "Mono.Android" && File.Exists(path) ? LoadFromAssemblyPath(path) : null;
			}
		}

		/// <summary>Carries out one command line and returns what it printed.</summary>
		public string Run(string line)
		{
			var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				return string.Empty;
			var arg = words.Length > 1 ? words[1].Trim() : string.Empty;
			return Capture(() =>
			{
				var error = Current == null ? "the app is closed" : null;
				if (error == null)
					ActivityThread.Run(() => error = Do(words[0], arg));
				if (error != null)
					ActivityThread.Print("cannot: " + error);
				ActivityThread.RunQueue();
			});
		}

		string Capture(Action action)
		{
			var text = new StringWriter();
			ActivityThread.Out = text;
			action();
			_output.Write(text);
			return text.ToString();
		}

		static Activity Current { get { return ActivityThread.Current; } }

		static IEnumerable<View> Views { get { return Current.Content?.Descendants() ?? Enumerable.Empty<View>(); } }

		static GoogleMap Map
		{
			get { return Current.Managers.SelectMany(m => m.AllFragments()).OfType<SupportMapFragment>().Select(f => f.Map).LastOrDefault(); }
		}

		static string IdName(int id) { return ActivityThread.Name("id", id); }

		static T Find<T>(string name) where T : View
		{
			return Views.OfType<T>().FirstOrDefault(v => name == null || IdName(v.Id) == name);
		}

		/// <summary>Carries out one command; returns why it could not, or null.</summary>
		static string Do(string command, string arg)
		{
			var args = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			var map = Map;
			switch (command)
			{
				case "screen":
					Screen();
					return null;
				case "menu":
					var item = arg == "home" && (Current as Android.Support.V7.App.AppCompatActivity)?.SupportActionBar?.HomeAsUp == true
						? new Android.Views.MenuItem { ItemId = Android.Resource.Id.Home }
						: (Current.OptionsMenu as Android.Views.Menu)?.Items.FirstOrDefault(i => IdName(i.ItemId) == arg);
					if (item == null)
						return "no menu item " + arg;
					Current.SelectMenuItem(item);
					return null;
				case "nav":
					var nav = Find<NavigationView>(null);
					var navItem = ((Android.Views.Menu)nav?.Menu)?.Items.FirstOrDefault(i => IdName(i.ItemId) == arg);
					if (navItem == null)
						return "no drawer item " + arg;
					nav.Select(navItem);
					return null;
				case "tap":
					var view = Find<View>(arg);
					if (view == null)
						return "no view " + arg;
					view.PerformClick();
					return null;
				case "row":
					var list = Find<ListView>(null);
					if (list?.Adapter == null || !int.TryParse(arg, out var row) || row < 0 || row >= list.Adapter.Count)
						return "no row " + arg;
					list.PerformItemClick(row);
					return null;
				case "type":
					var edit = args.Length > 0 ? Find<EditText>(args[0]) : null;
					if (edit == null)
						return "no edit text " + arg;
					// Replaces the whole text in one assignment, so TextChanged fires once, not
					// once per typed character as typing on an Android keyboard does.
					edit.Text = arg.Substring(args[0].Length).Trim();
					return null;
				case "pref":
					return Preference(args);
				case "marker":
					var marker = map?.Markers.FirstOrDefault(m => m.Visible && m.Title == arg);
					if (marker == null)
						return "no marker " + arg;
					marker.ShowInfoWindow();
					map.MoveCamera(CameraUpdateFactory.NewLatLng(marker.Position));
					return null;
				case "infowindow":
					if (map?.InfoWindow == null)
						return "no info window is open";
					map.ClickInfoWindow();
					return null;
				case "mylocation":
					if (map == null)
						return "no map";
					map.ClickMyLocationButton();
					return null;
				case "location":
					if (args.Length != 2 || !double.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
						|| !double.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lon))
						return "location takes LAT LON";
					ActivityThread.Fix = new Android.Locations.Location(lat, lon);
					return null;
				case "dialog":
					if (ActivityThread.Dialog == null || !ActivityThread.Dialog.Press(arg))
						return "no dialog button " + arg;
					return null;
				case "back":
					if (ActivityThread.Dialog != null)
						ActivityThread.Dialog = null;
					else
						Current.OnBackPressed();
					return null;
				default:
					return "unknown command " + command;
			}
		}

		static string Preference(string[] args)
		{
			var screen = Current.Managers.SelectMany(m => m.AllFragments()).OfType<PreferenceFragment>().FirstOrDefault()?.PreferenceScreen;
			var pref = args.Length == 0 ? null : screen?.Items.FirstOrDefault(p => p.Key == args[0]);
			if (pref == null)
				return "no preference " + string.Join(" ", args);
			if (args.Length == 1)
			{
				pref.Click();
				return null;
			}
			var editor = PreferenceManager.GetDefaultSharedPreferences(ActivityThread.App).Edit();
			// Writes the value straight into the shared preferences; a tap on Android would first
			// ask the preference's change listener, which is skipped here.
			if (pref is CheckBoxPreference && bool.TryParse(args[1], out var check))
				editor.PutBoolean(pref.Key, check);
			else if (pref is ListPreference listPref && listPref.EntryValues.Contains(args[1]))
				editor.PutString(pref.Key, args[1]);
			else
				return "cannot set " + pref.Key + " to " + args[1];
			editor.Commit();
			return null;
		}

		static void Screen()
		{
			var a = Current;
			ActivityThread.Print("activity: " + a.GetType().Name);
			ActivityThread.Print("title: " + a.Title);
			var menu = (a.OptionsMenu as Android.Views.Menu)?.Items.Select(i => IdName(i.ItemId) + " \"" + i.Title + "\"") ?? Enumerable.Empty<string>();
			if ((a as Android.Support.V7.App.AppCompatActivity)?.SupportActionBar?.HomeAsUp == true)
				menu = new[] { "home" }.Concat(menu);
			ActivityThread.Print("menu: " + string.Join(", ", menu));
			Print(a.Content, "");
			var map = Map;
			if (map != null)
			{
				var c = map.CameraPosition;
				// Google Maps numbers map types 1 normal, 2 satellite, 3 terrain and 4 hybrid;
				// this print shows terrain and any other value as normal.
				ActivityThread.Print(FormattableString.Invariant($"map: camera {c.Target.Latitude:0.####},{c.Target.Longitude:0.####} zoom {c.Zoom} type {map.MapType switch { 2 => "satellite", 4 => "hybrid", _ => "normal" }}"));
				foreach (var m in map.Markers)
					ActivityThread.Print($"  marker \"{m.Title}\" snippet \"{Flat(m.Snippet)}\" icon {ActivityThread.Name("drawable", m.Icon?.ResourceId ?? 0)}{(m.Visible ? "" : " hidden")}");
				foreach (var circle in map.Circles)
					ActivityThread.Print(FormattableString.Invariant($"  circle {circle.Options.Center.Latitude},{circle.Options.Center.Longitude} radius {circle.Options.Radius} m stroke #{circle.Options.StrokeColor:X8}"));
				foreach (var line in map.Polylines)
					ActivityThread.Print($"  polyline #{line.Color:X8} {line.Points.Count} points");
				var info = map.InfoWindowView?.Descendants().OfType<TextView>().Select(t => Flat(t.Text));
				if (info != null)
					ActivityThread.Print("  info window: " + string.Join(" | ", info));
			}
			var d = ActivityThread.Dialog;
			if (d != null)
				ActivityThread.Print($"dialog: \"{d.Title}\" \"{Flat(d.Message)}\" buttons: {string.Join(", ", d.Buttons.Select(b => b.Key + " \"" + b.Value.Text + "\""))}");
		}

		static string Flat(string text) { return text?.Replace("\n", " / "); }

		static void Print(View v, string indent)
		{
			// Invisible views are still printed, although an Android screen draws nothing for
			// them; only Gone hides a view together with all its children.
			if (v == null || v.Visibility == ViewStates.Gone)
				return;
			var name = IdName(v.Id);
			var line = v switch
			{
				Android.Gms.Ads.AdView => "[ad]",
				TextView t => $"{v.GetType().Name} {name} \"{Flat(t.Text)}\"",
				Android.Webkit.WebView w => $"WebView {name} {w.Url}",
				ListView l => $"ListView {name} {l.Adapter?.Count ?? 0} rows",
				DrawerLayout dl => $"DrawerLayout {name} {(dl.IsOpen ? "open" : "closed")}",
				NavigationView n => $"NavigationView {name}" + (Find<DrawerLayout>(null)?.IsOpen == true
					? ": " + string.Join(", ", ((Android.Views.Menu)n.Menu).Items.Select(i => IdName(i.ItemId) + " \"" + i.Title + "\"")) : " (closed)"),
				MapView => "[map]",
				PreferenceListView p => "preferences:" + string.Concat(p.Screen.Items.Select(i => $"\n{indent}  {i.Key} \"{i.Title}\"{(i.Summary != null ? " (" + i.Summary + ")" : "")}"
					+ (i is CheckBoxPreference || i is ListPreference ? " = " + PreferenceManager.GetDefaultSharedPreferences(ActivityThread.App).GetString(i.Key, "") : ""))),
				_ => name == null ? null : v.GetType().Name + " " + name
			};
			if (line != null)
				ActivityThread.Print(indent + line);
			if (v is ListView list && list.Adapter is BaseAdapter rows)
				for (int i = 0; i < rows.Count; i++)
					ActivityThread.Print($"{indent}  row {i}: {Flat(rows.RowText(i))}");
			foreach (var child in v.Children)
				Print(child, line == null ? indent : indent + "  ");
		}
	}
}
