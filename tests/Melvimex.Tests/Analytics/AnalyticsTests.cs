/*
 * Checks the analytics tracker end to end, and the hashing of values. The first test points the
 * tracker at an HttpListener on a free loopback port and tracks a sync-ran event that carries an
 * instance context. It then parses the single POST the tracker sends and checks the event type,
 * app id, self-describing payload and context. The second test checks that hashing ignores letter
 * case and surrounding spaces, yields twelve lowercase hex characters, and returns null for a null
 * input.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Melvimex.Analytics;
using Melvimex.Analytics.Models.Com.Melvimex.Client;
using Newtonsoft.Json.Linq;
using Snowplow.Tracker.Models.Contexts;
using Xunit;

namespace Melvimex.Tests.Analytics
{
	public class AnalyticsTests
	{
		[Fact]
		public async Task TrackedEventReachesTheCollectorWithSchemaDataAndContexts()
		{
			// FreePort binds a TcpListener to port 0 on loopback, reads the port the OS assigned
			// and releases it, so the collector can claim that port next.
			var port = Melvimex.Tests.Api.LocalBackend.FreePort();
			var collector = new HttpListener();
			collector.Prefixes.Add($"http://localhost:{port}/");
			collector.Start();
			var dir = Path.Combine(Path.GetTempPath(), "analytics-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			// The second argument becomes the app id, which comes back below as the event's "aid"
			// field.
			var tracker = new AnalyticsTracker(Path.Combine(dir, "events.db"), "synctool-test");
			try
			{
				// Points the tracker at the collector by host and port; this must happen before
				// TrackAnalyticsEvent, which needs somewhere to send.
				tracker.SetupTracker("localhost", "en", port, false, false, "test-agent", Path.Combine(dir, "session.xml"), "melvimex-synctool");
				// The wait for the first request starts before anything is tracked; it is awaited
				// below under a timeout.
				var request = collector.GetContextAsync();
				var sync = new SynctoolSyncRan { IsSuccessful = true, SuccessfulSyncActions = 3 };
				// GetSchema supplies the Iglu URI checked below; the context list adds the
				// instance context that must come back under "co".
				tracker.TrackAnalyticsEvent(sync, sync.GetSchema(), new List<IContext> { new SynctoolInstanceContext { SynctoolInstanceId = "inst-1" } });

				// WhenAny completes with whichever task ends first; if the 20-second delay wins,
				// Assert.Same fails instead of the test waiting forever for a send.
				Assert.Same(request, await Task.WhenAny(request, Task.Delay(TimeSpan.FromSeconds(20))));
				var context = await request;
				string body;
				using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
					body = reader.ReadToEnd();
				// Answering 200 and closing the response lets the tracker's POST complete.
				context.Response.StatusCode = 200;
				context.Response.Close();

				Assert.Equal("POST", context.Request.HttpMethod);
				Assert.Equal("/com.snowplowanalytics.snowplow/tp2", context.Request.Url.AbsolutePath);
				// A tp2 POST body holds its events in a "data" array; only one event was tracked,
				// so it is the first entry.
				var ev = (JObject)JObject.Parse(body)["data"][0];
				Assert.Equal("ue", (string)ev["e"]);
				Assert.Equal("synctool-test", (string)ev["aid"]);
				// ue_pr and co arrive as JSON strings inside the event, so each is parsed a second
				// time; ue_pr wraps the event under "data" with its own schema and fields.
				var data = JObject.Parse((string)ev["ue_pr"])["data"];
				Assert.Equal("iglu:com.melvimex.client/synctool_sync_ran/jsonschema/1-0-0", (string)data["schema"]);
				Assert.True((bool)data["data"]["is_successful"]);
				Assert.Equal(3, (int)data["data"]["successful_sync_actions"]);
				var contexts = JObject.Parse((string)ev["co"])["data"];
				// Single also fails if the instance context is missing or sent twice.
				var instance = contexts.Single(c => (string)c["schema"] == "iglu:com.melvimex.client/synctool_instance_context/jsonschema/1-0-0");
				Assert.Equal("inst-1", (string)instance["data"]["synctool_instance_id"]);
			}
			finally
			{
				// Stopping runs in finally, so the tracker stops and the listener closes even when
				// an assertion fails.
				tracker.StopTracker();
				collector.Close();
			}
		}

		[Fact]
		public void HashIgnoresCaseAndSpacesAndKeepsTwelveHexCharacters()
		{
			var hashing = new AnalyticsHashing();

			// The input has capitals and spaces at both ends; the next assertion expects the same
			// hash as its trimmed, lowercase form.
			var hash = hashing.HashValuesAsNeeded(new HashableValue(" John.Doe@Example.com "));

			Assert.Matches("^[0-9a-f]{12}$", hash);
			Assert.Equal(hash, hashing.HashValuesAsNeeded(new HashableValue("john.doe@example.com")));
			Assert.NotEqual(hash, hashing.HashValuesAsNeeded(new HashableValue("jane.doe@example.com")));
			// A null argument gives null, not a hash.
			Assert.Null(hashing.HashValuesAsNeeded(null));
		}
	}
}
