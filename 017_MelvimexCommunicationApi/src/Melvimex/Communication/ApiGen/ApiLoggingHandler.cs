/*
 * Counts outgoing HTTP requests as they pass through this delegating handler, and once per timer
 * interval logs a summary of the busiest request lines. SendAsync records each request as a
 * method-plus-URI string in a static dictionary. That dictionary is shared by every handler
 * instance and guarded by one static lock, and the request is then passed on unchanged. A single
 * static timer, created by the first instance constructed, fires every 60 seconds. Its handler
 * copies and clears the counts, so each summary covers one interval only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;

namespace Melvimex.Communication.ApiGen
{
	public class ApiLoggingHandler : DelegatingHandler
	{
		private const int _timerDurationinSecs = 60;
		/// <summary>
		/// A summary is logged only when the interval's total is greater than this value. With 10
		/// calls only the Info line is written; with 11 the ranked list is written.
		/// </summary>
		private const int _thresHoldToReportApiCalls = 10;
		private const int _topXApiCallsToReport = 5;
		private static readonly object _locker = new object();
		/// <summary>
		/// Static, so all handler instances share one timer and one set of counts, whichever
		/// constructor built them.
		/// </summary>
		private static System.Timers.Timer _eventQueueTimer;
		private static Dictionary<string, int> _apiCallsMinuteList = new Dictionary<string, int>();

		public ApiLoggingHandler(HttpMessageHandler innerHandler)
			: base(innerHandler)
		{
			this.InitializeTimer();
		}

		/// <summary>
		/// For a handler chain built by the HTTP client factory, which sets the inner handler itself.
		/// </summary>
		public ApiLoggingHandler()
		{
			this.InitializeTimer();
		}

		private void InitializeTimer()
		{
			// The first instance creates and starts the timer, and later instances find it set and
			// reuse it.
			if (_eventQueueTimer == null)
			{
				_eventQueueTimer = new System.Timers.Timer(_timerDurationinSecs * 1000);
				_eventQueueTimer.Elapsed += EventTimer_Elapsed;
				_eventQueueTimer.Start();
			}
		}
		protected async override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			try
			{
				// The key holds the full request URI with its query string, so the same endpoint
				// called with different query values counts as separate entries.
				var apiCall = string.Format("Method: {0}, RequestURI: {1}", request.Method, request.RequestUri);
				this.AddApiCallEvent(apiCall);
			}
			catch (Exception ex)
			{
				// A failure while counting is only logged, and the request below is still sent.
				MelvimexCore.Get<ILogger>()?.LogException(ex);
			}

			// Counting happens before the send, so requests that later fail or are cancelled are
			// still included in the totals.
			var result = await base.SendAsync(request, cancellationToken);

			return result;
		}
		private void AddApiCallEvent(string apicall)
		{
			lock (_locker)
			{
				if (_apiCallsMinuteList.ContainsKey(apicall))
				{
					_apiCallsMinuteList[apicall]++;
					return;
				}
				_apiCallsMinuteList.Add(apicall, 1);
			}
		}
		private void EventTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			lock (_locker)
			{
				try
				{
					// Copying and then clearing under the lock closes the window, so calls that
					// arrive after this point count toward the next interval.
					var apiCallDict = new Dictionary<string, int>(_apiCallsMinuteList);
					_apiCallsMinuteList.Clear();
					var totalMinuteApiCalls = apiCallDict.Sum(x => x.Value);
					if (totalMinuteApiCalls > _thresHoldToReportApiCalls)
					{
						// Ranks the request lines by call count, highest first, for the listing
						// below.
						Dictionary<string, int> sorted = apiCallDict
							.OrderByDescending(entry => entry.Value)
							.ToDictionary(pair => pair.Key, pair => pair.Value);
						StringBuilder sb = new StringBuilder();
						sb.AppendLine($"Total of {totalMinuteApiCalls} API calls last {_timerDurationinSecs} seconds with the top {_topXApiCallsToReport}:");
						// Lists at most five entries: with 3 distinct request lines the loop runs
						// 3 times, and with 8 it runs 5.
						for (int i = 0; i < (apiCallDict.Count > _topXApiCallsToReport ? _topXApiCallsToReport : apiCallDict.Count); i++)
						{
							sb.AppendLine($"{sorted.ElementAt(i).Value} call: {sorted.ElementAt(i).Key}");
						}
						MelvimexCore.Get<ILogger>()?.LogMessage(sb.ToString(), ELogLevel.Debug);
					}
					else
					{
						MelvimexCore.Get<ILogger>()?.LogMessage($"Not reporting on APIcalls as only {totalMinuteApiCalls} last {_timerDurationinSecs} seconds", ELogLevel.Info);
					}
				}
				catch (Exception ex)
				{
					MelvimexCore.Get<ILogger>()?.LogException(ex);
				}
			}
		}
	}
}
