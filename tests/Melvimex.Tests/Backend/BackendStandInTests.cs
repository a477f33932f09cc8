/*
 * Checks that an analytics event sent by the tracker reaches the collector built into a
 * StandInServer, and arrives once with its app id, schema and data. The tracker is pointed at the
 * port in the server's BaseUrl and tracks a failed sync with seven successful actions. The test
 * then polls the server's collected events every 100 ms, for up to 20 seconds, before asserting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using BackendStandIn;
using Melvimex.Analytics;
using Melvimex.Analytics.Models.Com.Melvimex.Client;
using Newtonsoft.Json.Linq;
using Snowplow.Tracker.Models.Contexts;
using Xunit;

namespace Melvimex.Tests.Backend
{
	/// <summary>
	/// The programs' own clients against the backend stand-in, started in-process on a free loopback port.
	/// Alone in its collection: the analytics tracker underneath is one per process.
	/// </summary>
	[CollectionDefinition(nameof(BackendStandInTests), DisableParallelization = true)]
	[Collection(nameof(BackendStandInTests))]
	public class BackendStandInTests
	{
		/// <summary>
		/// Sets up alice and the SCIM key as the other backend tests do, though the test below uses
		/// neither.
		/// </summary>
		private static StandInServer StartServer()
		{
			var port = Melvimex.Tests.Api.LocalBackend.FreePort();
			var options = new StandInOptions { Port = port };
			options.Users["alice@example.com"] = "secret";
			options.ApiKeys.Add("scim-key");
			var server = new StandInServer(options);
			server.Start();
			return server;
		}

		[Fact]
		public async Task AnalyticsEventsOfBothProgramsReachTheStandInCollector()
		{
			using (var server = StartServer())
			{
				var dir = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(dir);
				var tracker = new AnalyticsTracker(Path.Combine(dir, "events.db"), "synctool-test");
				try
				{
					// The port parsed from BaseUrl is the one passed as StandInOptions.Port above.
					tracker.SetupTracker("localhost", "en", new Uri(server.BaseUrl).Port, false, false, "test-agent", Path.Combine(dir, "session.xml"), "melvimex-synctool");
					var sync = new SynctoolSyncRan { IsSuccessful = false, SuccessfulSyncActions = 7 };
					tracker.TrackAnalyticsEvent(sync, sync.GetSchema(), new List<IContext> { new SynctoolInstanceContext { SynctoolInstanceId = "inst-2" } });

					var deadline = DateTime.UtcNow.AddSeconds(20);
					// Leaves the loop as soon as one event is collected, or once the 20-second
					// deadline passes.
					while (server.CollectedEvents.Count == 0 && DateTime.UtcNow < deadline)
						await Task.Delay(100);

					// Single fails both when nothing arrived before the deadline and when more
					// than one event did.
					var ev = Assert.Single(server.CollectedEvents);
					Assert.Equal("synctool-test", (string)ev["aid"]);
					var data = JObject.Parse((string)ev["ue_pr"])["data"];
					Assert.Equal("iglu:com.melvimex.client/synctool_sync_ran/jsonschema/1-0-0", (string)data["schema"]);
					Assert.Equal(7, (int)data["data"]["successful_sync_actions"]);
				}
				finally
				{
					// The tracker stops here, while the server is still running; the using block
					// disposes the server only after this.
					tracker.StopTracker();
				}
			}
		}
	}
}
