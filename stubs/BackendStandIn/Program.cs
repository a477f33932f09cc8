// Stand-in for the product's backend, which can't be had here: a small in-memory server that listens on
// this machine only (http://localhost:PORT/) and serves what the add-in and the Synctool call.
// Start: BackendStandIn.exe [--port 18080] [--collector-port 9090] --user alice@example.com:secret [--api-key KEY]
using System;
using System.Collections.Generic;
using System.Linq;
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
					case "--user": options.AddUser(next()); break;
					case "--api-key": options.ApiKeys.Add(next()); break;
					case "--country": options.Country = next(); break;
					case "--rate-limit": options.RateLimitedWrites = int.Parse(next()); break;
					default:
						Console.Error.WriteLine("usage: BackendStandIn [--port N] [--collector-port N] --user EMAIL[,WHAT...]:PASSWORD [--api-key KEY] [--country CC] [--rate-limit N]");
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
		/// <summary>
		/// What a user has besides a password, by e-mail address: "mfa=email" or "mfa=PHONE" (a second factor, the code
		/// sent by mail or SMS), "mfa=setup" (must still set one up), "sso" or "sso=forced", "delegate=EMAIL" (EMAIL may
		/// act for the user), "alias=EMAIL".
		/// </summary>
		public Dictionary<string, List<string>> Has { get; } = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
		public List<string> ApiKeys { get; } = new List<string>();
		public string Country { get; set; } = "NL";
		/// <summary>This many SCIM writes are answered 429 with Retry-After: 1 before any is done.</summary>
		public int RateLimitedWrites { get; set; }

		/// <summary>A --user value: EMAIL:PASSWORD, with what the user has after the address, e.g. bob@example.com,mfa=email,sso:secret.</summary>
		public void AddUser(string user)
		{
			var colon = user.IndexOf(':');
			if (colon <= 0) throw new ArgumentException("--user takes EMAIL[,WHAT...]:PASSWORD");
			var head = user.Substring(0, colon).Split(',');
			Users[head[0]] = user.Substring(colon + 1);
			Has[head[0]] = head.Skip(1).ToList();
		}
	}
}
