// Runs the app's jobs on the stand-in device, as a user types them.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using Launcher;
using Xamarin.InAppBilling;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit makes a new instance for each test, so each test gets its own data folder and service;
/// ActivityThread and Store keep static state, which is why the assembly runs tests one at a time
/// and Dispose resets the store.
/// </summary>
public class AppTests : IDisposable
{
	const string AppId = "YOUR_NAG_MESSAGE_APPLICATION_ID";
	const string AdFree = "com.brilavan.nuclearplants.adfree";
	/// <summary>
	/// Every Start within one test passes this same folder, so a later Start sees the settings and
	/// saved camera that an earlier one left behind.
	/// </summary>
	readonly string _data = Path.Combine(Path.GetTempPath(), "nuclearplants-test-" + Guid.NewGuid().ToString("N"));
	WebService.Server _service;

	/// <summary>
	/// Stops the service before the next test and clears any price or ownership set through Store.
	/// </summary>
	public void Dispose()
	{
		_service?.Dispose();
		Store.Reset();
	}

	/// <summary>
	/// Device output goes to TextWriter.Null; the start-up text is still returned by Start and must
	/// not contain FATAL.
	/// </summary>
	Device Start(string proxy = null)
	{
		var device = new Device(_data, proxy, TextWriter.Null);
		Assert.DoesNotContain("FATAL", device.Start());
		return device;
	}

	/// <summary>
	/// The data is written next to the data folder as that path plus .json; the returned address is
	/// given to Start as the proxy, and the server rereads the file on each request and answers by
	/// path alone.
	/// </summary>
	string Serve(object data)
	{
		var file = _data + ".json";
		File.WriteAllText(file, JsonSerializer.Serialize(data));
		_service = new WebService.Server(file);
		return "http://127.0.0.1:" + _service.Port;
	}

	/// <summary>
	/// Commands run in the given order as string.Concat walks the sequence, and their printed text
	/// is joined into one string.
	/// </summary>
	static string Run(Device device, params string[] commands)
	{
		var output = string.Concat(commands.Select(device.Run));
		Assert.DoesNotContain("FATAL", output);
		return output;
	}

	/// <summary>
	/// Dated five seconds ago in local time with no offset, which the service's ParseLocal reads
	/// back as local time; url may be null or any scheme.
	/// </summary>
	static object Message(string url) => new { appId = AppId, date = DateTime.Now.AddSeconds(-5).ToString("s"), message = "New plants", url };

	[Fact]
	public void StartShowsTheMapThenTheDrawerAndAbout()
	{
		var device = Start();
		var home = Run(device, "screen");
		Assert.Contains("activity: HomeView", home);
		Assert.Contains("menu: home, menu_settings", home);
		Assert.Contains("[map]", home);
		// "menu home" opens the drawer, and the navigation items are printed only while the drawer
		// is open.
		Assert.Contains("navigationView: nav_map \"Map\", nav_search \"Search\", nav_about \"About\"", Run(device, "menu home", "screen"));
		var about = Run(device, "nav nav_about", "screen");
		Assert.Contains("title: About", about);
		Assert.Contains("labelVersionNumber \"Version 1.2 (12)\"", about);
		Assert.Contains("[map]", Run(device, "nav nav_map", "screen"));
		Assert.Contains("cannot: unknown command fly", Run(device, "fly"));
		// Back on the home activity ends the app.
		Assert.Contains("app closed", Run(device, "back"));
	}

	[Fact]
	public void MapShowsEachPlantWithItsIconSnippetAndTwoCircles()
	{
		var device = Start();
		var map = Run(device, "screen");
		Assert.Contains("marker \"Diablo Canyon\" snippet \"Reactors: 2 / Power: 2256 MW / Tap for more info\" icon location_1", map);
		Assert.Contains("marker \"Rancho Seco\" snippet \"Reactors: 1 / Power: 913 MW\" icon location_2", map);
		Assert.Contains("circle 35.21,-120.86 radius 16000 m", map);
		Assert.Contains("circle 35.21,-120.86 radius 80000 m", map);
		foreach (var shown in new[] { map, Run(device, "menu menu_settings", "back", "screen") })
		{
			// Splitting on the marker prefix gives one more piece than there are markers, so 12
			// markers give 13 pieces; two circles per plant (16 km and 80 km) give 24, and neither
			// count may grow after a visit to the settings.
			Assert.Equal(12, shown.Split("  marker ").Length - 1);
			Assert.Equal(24, shown.Split("  circle ").Length - 1);
		}
	}

	[Fact]
	public void InfoWindowOpensDetailsOnlyForAPlantWithAPage()
	{
		var device = Start();
		// Only Diablo Canyon's snippet offers more info; its info window opens the plant's page in
		// the browser view, while Rancho Seco's leaves the home activity showing.
		Assert.Contains("info window: Diablo Canyon | Reactors: 2 / Power: 2256 MW / Tap for more info", Run(device, "marker Diablo Canyon", "screen"));
		Assert.Contains("WebView browser https://en.wikipedia.org/wiki/Diablo_Canyon_Power_Plant", Run(device, "infowindow", "screen"));
		// locate_button on the details page sends the page address out as a VIEW intent.
		Assert.Contains("intent: android.intent.action.VIEW data=https://en.wikipedia.org/wiki/Diablo_Canyon_Power_Plant", Run(device, "menu locate_button"));
		Assert.Contains("activity: HomeView", Run(device, "back", "marker Rancho Seco", "infowindow", "screen"));
	}

	[Fact]
	public void PlateBoundariesFollowTheSetting()
	{
		var device = Start();
		var shown = Run(device, "menu menu_settings", "pref show_boundaries true", "back", "screen");
		Assert.Contains("polyline #FFA52A2A 5 points", shown);
		Assert.Contains("polyline #FF0000FF 4 points", shown);
		Assert.DoesNotContain("polyline", Run(device, "menu menu_settings", "pref show_boundaries false", "back", "screen"));
	}

	[Fact]
	public void MyLocationMovesTheCameraWhichIsKeptForTheNextStart()
	{
		var device = Start();
		Assert.Contains("camera 40.5,-100.25 zoom 6", Run(device, "location 40.5 -100.25", "mylocation", "screen"));
		// A second Start on the same data folder restores the camera left by the first.
		Assert.Contains("camera 40.5,-100.25 zoom 6", Run(Start(), "screen"));
	}

	[Fact]
	public void RecentQuakesFollowTheSetting()
	{
		// The feed time is fixed in UTC and the app shows it in local time, so the expected text
		// converts it the same way.
		var time = new DateTime(2026, 12, 13, 8, 30, 0, DateTimeKind.Utc);
		var quake = new { place = "Near Sendai", mag = 5.1, lat = 38.3, lon = 142.4, depth = 10, time };
		var device = Start(Serve(new { quakes = new[] { quake, quake with { place = "Off Chile" }, quake with { place = "Fiji" } } }));
		var shown = Run(device, "menu menu_settings", "pref show_earthquakes true", "back", "screen");
		Assert.Contains("marker \"Near Sendai\" snippet \"Recent earthquake / Magnitude: 5.1 / Time: " + time.ToLocalTime().ToString("dd MMM yyyy HH:mm") + "\" icon qtable", shown);
		// A hidden marker's line ends in " hidden", so only visible quake markers match text
		// ending at the newline; turning the setting off hides the three markers instead of
		// removing them, and turning it on again shows three, not six.
		Assert.Equal(3, shown.Split("icon qtable\n").Length - 1);
		Assert.Equal(3, Run(device, "menu menu_settings", "pref show_earthquakes false", "back", "screen").Split("icon qtable hidden").Length - 1);
		Assert.Equal(3, Run(device, "menu menu_settings", "pref show_earthquakes true", "back", "screen").Split("icon qtable\n").Length - 1);
	}

	[Fact]
	public void QuakesArrivingAfterTheMapIsLeftAreDropped()
	{
		// This listener acts as the proxy itself, so the test decides when and whether each
		// request is answered.
		using var feed = new TcpListener(IPAddress.Loopback, 0);
		feed.Start();
		var device = Start("http://127.0.0.1:" + ((IPEndPoint)feed.LocalEndpoint).Port);
		// The map is left for the search page before any request gets an answer.
		Run(device, "menu menu_settings", "pref show_earthquakes true", "back", "nav nav_search");
		for (int i = 0; i < 2; i++) // the start-up message, then the quake feed
		{
			using var client = feed.AcceptTcpClient();
			// A request that is not for the quake feed is closed without a reply; the feed request
			// gets one Fiji quake, which arrives after the map is gone.
			if (new StreamReader(client.GetStream()).ReadLine().Contains(".geojson"))
				client.GetStream().Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nConnection: close\r\n\r\n" +
					"{\"features\":[{\"properties\":{\"place\":\"Fiji\",\"mag\":5.1,\"time\":0},\"geometry\":{\"coordinates\":[178.0,-18.0,10]}}]}"));
		}
		// The late quake leaves the search list at its 12 plants.
		Assert.Contains("searchList 12 rows", Run(device, "screen"));
	}

	[Fact]
	public void NoQuakesWhenTheFeedCannotBeHad()
	{
		var device = Start(Serve(new { }));
		// Stopping the service at once makes the proxy address refuse connections, so every web
		// request fails.
		_service.Dispose();
		Assert.DoesNotContain("qtable", Run(device, "menu menu_settings", "pref show_earthquakes true", "back", "screen"));
	}

	[Fact]
	public void StartUpMessageNewerThanTheLastCheckOpensItsLink()
	{
		var proxy = Serve(new { nagMessages = new[] { Message("https://example.com/news") } });
		// The first start on a fresh data folder shows no message; the second, on the same folder,
		// shows it.
		Assert.DoesNotContain("dialog:", Run(Start(proxy), "screen"));
		var device = Start(proxy);
		Assert.Contains("dialog: \"\" \"New plants\" buttons: ok \"Ok\", cancel \"Cancel\"", Run(device, "screen"));
		// Pressing ok sends the link out as a VIEW intent in the BROWSABLE category.
		Assert.Contains("intent: android.intent.action.VIEW data=https://example.com/news category=android.intent.category.BROWSABLE", Run(device, "dialog ok"));
	}

	/// <summary>
	/// With no url only ok is shown, the newline proving that nothing follows it; an ftp link adds
	/// cancel, yet in both cases ok opens nothing.
	/// </summary>
	[Theory]
	[InlineData(null, "buttons: ok \"Ok\"\n")]
	[InlineData("ftp://example.com/news", "cancel \"Cancel\"")]
	public void StartUpMessageOpensOnlyAWebLink(string url, string buttons)
	{
		var proxy = Serve(new { nagMessages = new[] { Message(url) } });
		// This first start only sets up the check that lets the second start show the message.
		Start(proxy);
		var device = Start(proxy);
		Assert.Contains(buttons, Run(device, "screen"));
		Assert.DoesNotContain("intent:", Run(device, "dialog ok"));
	}

	[Fact]
	public void MoreAppsListsTheOtherAppsAndOpensTheirLinks()
	{
		var app = new { appId = AppId, name = "Nuclear Plants", description = "", url = "https://example.com/apps/self" };
		var device = Start(Serve(new { apps = new[] { app, app with { appId = "B", name = "Tide Tables" }, app with { appId = "C", name = "Star Finder", url = "https://example.com/apps/star" } } }));
		var list = Run(device, "nav nav_about", "tap mainmoreappsclick", "screen");
		// The service drops the entry with the app's own id, so three apps give two rows.
		Assert.Contains("moreAppsList 2 rows\n  row 0: Tide Tables\n  row 1: Star Finder", list);
		Assert.Contains("intent: android.intent.action.VIEW data=https://example.com/apps/star", Run(device, "row 1"));
		_service.Dispose();
		// With the service gone, the list opens empty instead of failing.
		Assert.Contains("moreAppsList 0 rows", Run(device, "back", "tap mainmoreappsclick", "screen"));
	}

	[Fact]
	public void SearchListsMatchingPlantsAndLocatesOneWithoutAPage()
	{
		var device = Start();
		Assert.Contains("searchList 1 rows\n      row 0: Rancho Seco", Run(device, "nav nav_search", "type searchText rancho", "screen"));
		// "type" with no text empties the search box, which then lists all 12 plants.
		Assert.Contains("searchList 12 rows", Run(device, "type searchText", "screen"));
		Assert.Contains("searchList 0 rows", Run(device, "type searchText zzz", "screen"));
		// Picking a plant without a page offers the Locate menu item.
		Assert.Contains("locate_button \"Locate\"", Run(device, "type searchText Rancho", "row 0", "screen"));
		var map = Run(device, "menu locate_button", "screen");
		// Locate returns to the map centred on the plant at zoom 6 with its info window open.
		Assert.Contains("camera 38.35,-121.12 zoom 6", map);
		Assert.Contains("info window: Rancho Seco", map);
	}

	[Fact]
	public void SatelliteMapTypeShowsTheHybridMap()
	{
		var device = Start();
		// The chosen entry appears as the preference's summary.
		Assert.Contains("map_type \"Map type\" (Satellite)", Run(device, "menu menu_settings", "pref map_type Satellite", "screen"));
		// Satellite in the settings gives map type 4, which the device prints as hybrid.
		Assert.Contains("type hybrid", Run(device, "back", "screen"));
	}

	[Fact]
	public void RemoveAdsPurchaseIsLeftUnpaid()
	{
		Store.SetPrice(AdFree, "0.99");
		var device = Start();
		var settings = Run(device, "menu menu_settings", "pref remove_ads", "screen");
		// The store cancels the purchase, so the entry keeps its price and the ad stays.
		Assert.Contains("billing: purchase of " + AdFree + " canceled", settings);
		Assert.Contains("remove_ads \"Remove ads (for just 0.99)\"", settings);
		Assert.Contains("[ad]", Run(device, "back", "screen"));
	}

	[Fact]
	public void OwnedAdFreeProductHidesTheBannerAndTheEntry()
	{
		Store.Own(AdFree);
		var device = Start();
		Assert.DoesNotContain("[ad]", Run(device, "screen"));
		// With the product owned, the remove_ads entry is gone from the settings too.
		Assert.DoesNotContain("remove_ads", Run(device, "menu menu_settings", "screen"));
	}
}
