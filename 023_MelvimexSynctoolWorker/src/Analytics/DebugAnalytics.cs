/*
 * Implements the analytics tracker contract by writing each event and its context list to the
 * debug output, both serialized as JSON between banner lines. Setting up and stopping the tracker
 * do nothing here.
 */
#region

using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json;
using Snowplow.Tracker.Models.Contexts;
using Melvimex.Analytics;

#endregion

namespace Melvimex.Synctool.Worker.Analytics
{
	internal class DebugAnalytics : IAnalyticsTracker
	{
		public bool AnalyticsTrackingEnabled { get; set; } = true;

		public void TrackAnalyticsEvent(object preEventData, string schema, List<IContext> contextData)
		{
			var message = "\n********** Analytics Event *************\n" + JsonConvert.SerializeObject(preEventData)
				+ "\n------------------ Contexts ------------\n" + JsonConvert.SerializeObject(contextData)
				+ "\n********** THE END *************\n";
			// Debug.WriteLine is conditional on the DEBUG symbol, so builds without it drop the
			// write, although the message above is still built.
			Debug.WriteLine(message);
		}

		public void SetupTracker(string apiUrl, string language, int port, bool isHttps, bool encodeBase64, string userAgent, string clientSessionLocation,
			string nameSpace)
		{
		}

		public void StopTracker()
		{
		}
	}
}
