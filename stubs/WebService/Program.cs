// Stand-in for the app's web services (nag messages, more apps, earthquake feed), served over plain HTTP.
// Data file: {"nagMessages":[{appId,date,message,url}], "apps":[{appId,name,description,url}], "quakes":[{place,mag,lat,lon,depth,time}]}
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace WebService
{
	public class Server : IDisposable
	{
		readonly string dataFile;
		readonly TcpListener listener;

		public int Port { get; }

		// Starts listening on 127.0.0.1 at once; port 0 picks any free port.
		public Server(string dataFile, int port = 0)
		{
			this.dataFile = dataFile;
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			new Thread(AcceptLoop) { IsBackground = true }.Start();
		}

		public void Dispose() => listener.Stop();

		void AcceptLoop()
		{
			try
			{
				while (true)
				{
					var client = listener.AcceptTcpClient();
					Task.Run(() => Serve(client));
				}
			}
			catch (Exception) { } // listener stopped
		}

		void Serve(TcpClient client)
		{
			using (client)
			{
				try
				{
					var stream = client.GetStream();
					var reader = new StreamReader(stream, Encoding.ASCII);
					var requestLine = reader.ReadLine();
					if (requestLine == null)
						return;
					while (!string.IsNullOrEmpty(reader.ReadLine())) { } // skip headers
					var parts = requestLine.Split(' ');
					int status = 200;
					string body;
					try
					{
						// Proxy requests carry an absolute URI; origin-form paths resolve against a dummy host.
						body = parts.Length < 2 ? null : Handle(new Uri(new Uri("http://localhost"), parts[1]));
						if (body == null) { status = 404; body = ""; }
					}
					catch (Exception e)
					{
						Console.Error.WriteLine("web service: " + e.Message);
						status = 500; body = "";
					}
					var bytes = Encoding.UTF8.GetBytes(body);
					var reason = status == 200 ? "OK" : status == 404 ? "Not Found" : "Internal Server Error";
					// Every reply closes the connection and is labelled application/json, even the
					// empty 404 and 500 bodies, and the request headers are read only to be
					// skipped.
					var head = $"HTTP/1.1 {status} {reason}\r\nContent-Type: application/json\r\nContent-Length: {bytes.Length}\r\nConnection: close\r\n\r\n";
					stream.Write(Encoding.ASCII.GetBytes(head));
					stream.Write(bytes);
					stream.Flush();
				}
				catch (IOException) { }
			}
		}

		// Returns the response body, or null for an unknown path.
		string Handle(Uri uri)
		{
			var path = uri.AbsolutePath;
			var data = JsonNode.Parse(File.ReadAllText(dataFile));
			if (path.StartsWith("/api/nagmessage/", StringComparison.OrdinalIgnoreCase))
			{
				var appId = Uri.UnescapeDataString(path.Substring("/api/nagmessage/".Length));
				var lastText = Query(uri, "lastDisplayedDate");
				var last = lastText == null ? DateTime.MinValue : ParseLocal(lastText);
				var newest = data["nagMessages"].AsArray()
					.Where(m => (string)m["appId"] == appId && ParseLocal((string)m["date"]) > last)
					.OrderByDescending(m => ParseLocal((string)m["date"]))
					.FirstOrDefault();
				return newest == null ? "" : JsonSerializer.Serialize(new { Message = (string)newest["message"], Url = (string)newest["url"] });
			}
			if (path.StartsWith("/api/moreapps/", StringComparison.OrdinalIgnoreCase))
			{
				var appId = Uri.UnescapeDataString(path.Substring("/api/moreapps/".Length));
				var apps = data["apps"].AsArray()
					.Where(a => (string)a["appId"] != appId)
					.Select(a => new { AppId = (string)a["appId"], Name = (string)a["name"], Description = (string)a["description"], Url = (string)a["url"] });
				return JsonSerializer.Serialize(apps);
			}
			// Any path ending in .geojson gets the same features whatever feed it names, each
			// carrying only mag, place, time in Unix milliseconds and a [longitude, latitude,
			// depth] point.
			if (path.EndsWith(".geojson", StringComparison.OrdinalIgnoreCase))
			{
				var features = data["quakes"].AsArray().Select(q => new
				{
					type = "Feature",
					properties = new
					{
						mag = (double)q["mag"],
						place = (string)q["place"],
						time = DateTimeOffset.Parse((string)q["time"], CultureInfo.InvariantCulture).ToUnixTimeMilliseconds(),
					},
					geometry = new { type = "Point", coordinates = new[] { (double)q["lon"], (double)q["lat"], (double)q["depth"] } },
				});
				return JsonSerializer.Serialize(new { type = "FeatureCollection", features });
			}
			return null;
		}

		static DateTime ParseLocal(string text) => DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);

		static string Query(Uri uri, string name)
		{
			foreach (var pair in uri.Query.TrimStart('?').Split('&'))
			{
				var kv = pair.Split('=', 2);
				if (kv.Length == 2 && Uri.UnescapeDataString(kv[0]) == name)
					return Uri.UnescapeDataString(kv[1].Replace('+', ' '));
			}
			return null;
		}
	}

	static class Program
	{
		// Usage: WebService DATAFILE [--port N]; runs until killed and never reads stdin.
		static void Main(string[] args)
		{
			if (args.Length < 1) { Console.Error.WriteLine("usage: WebService DATAFILE [--port N]"); Environment.Exit(2); }
			int port = 0;
			int i = Array.IndexOf(args, "--port");
			if (i >= 0 && i + 1 < args.Length)
				port = int.Parse(args[i + 1], CultureInfo.InvariantCulture);
			var server = new Server(args[0], port);
			Console.WriteLine($"web service on http://127.0.0.1:{server.Port}");
			Console.Out.Flush();
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
