// Stand-in device, the console program: `Launcher [--data DIR]`, then one command a line on
// standard input (see README). The app reaches its web services through the http_proxy setting.
namespace Launcher
{
	static class Program
	{
		static void Main(string[] args)
		{
			var i = Array.IndexOf(args, "--data");
			var data = i >= 0 && i + 1 < args.Length ? args[i + 1] : Path.Combine(Path.GetTempPath(), "nuclearplants-device");
			var device = new Device(data, Environment.GetEnvironmentVariable("http_proxy"), Console.Out);
			device.Start();
			string line;
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
				device.Run(line);
		}
	}
}
