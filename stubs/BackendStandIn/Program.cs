// Stand-in for the product's backend, which can't be had here: a small in-memory server that listens on
// this machine only (http://localhost:PORT/) and serves what the add-in and the Synctool call.
// Start: BackendStandIn.exe [--port 18080] [--collector-port 9090] --user alice@example.com:secret [--api-key KEY]
using System;
using System.Collections.Generic;
using System.Threading;

namespace BackendStandIn
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			var options = new StandInOptions();
			for (int i = 0; i < args.Length; i++)
			{
				string next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException("missing value for " + args[i]);
				switch (args[i])
				{
					case "--port": options.Port = int.Parse(next()); break;
					case "--collector-port": options.CollectorPort = int.Parse(next()); break;
					case "--user":
						var user = next();
						var colon = user.IndexOf(':');
						if (colon <= 0) throw new ArgumentException("--user takes EMAIL:PASSWORD");
						options.Users[user.Substring(0, colon)] = user.Substring(colon + 1);
						break;
					case "--api-key": options.ApiKeys.Add(next()); break;
					case "--country": options.Country = next(); break;
					default:
						Console.Error.WriteLine("usage: BackendStandIn [--port N] [--collector-port N] --user EMAIL:PASSWORD [--api-key KEY] [--country CC]");
						return 2;
				}
			}
			using (var server = new StandInServer(options))
			{
				server.Start();
				Console.WriteLine($"Backend stand-in on {server.BaseUrl} (API {server.BaseUrl}api/, Sign {server.BaseUrl}sign/, SCIM {server.BaseUrl}api/scim/v2/)");
				var stop = new ManualResetEvent(false);
				Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
				stop.WaitOne();
			}
			return 0;
		}
	}

	/// <summary>What the stand-in is started with: its port, the users who may sign in and the SCIM API keys.</summary>
	public class StandInOptions
	{
		public int Port { get; set; } = 18080;
		public int? CollectorPort { get; set; }
		public Dictionary<string, string> Users { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public List<string> ApiKeys { get; } = new List<string>();
		public string Country { get; set; } = "NL";
	}
}
