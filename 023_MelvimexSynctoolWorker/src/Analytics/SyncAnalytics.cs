/*
 * Holds the current sync settings so that the HTTP clients it hands out use their proxy settings.
 * On disposal it stops its analytics tracker and drops the reference to it.
 */
#region

using System;
using System.Collections.Generic;
using System.Net.Http;
using Melvimex.Analytics;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Proxy;

#endregion

namespace Melvimex.Synctool.Worker.Analytics
{
	public class SyncAnalytics : ISyncAnalytics, IHttpClientProvider, IDisposable
	{
		private IAnalyticsTracker _analyticsLogger;
		private Settings.Current.SyncSettings _currentSettings;
		private string _instanceId;

		/// <summary>
		/// Explicit implementation, so it is reachable only through an IDisposable reference;
		/// nulling the field makes a second Dispose call do nothing.
		/// </summary>
		void IDisposable.Dispose()
		{
			if (_analyticsLogger != null)
			{
				_analyticsLogger.StopTracker();
				_analyticsLogger = null;
			}
		}

		HttpClient IHttpClientProvider.GetClient()
		{
			// If SetCurrentSettings has not been called yet, null proxy settings reach the
			// extension method, so call order decides which proxy the client gets.
			return (_currentSettings?.ProxySettings).GetProxyableHttpClient();
		}

		public void Initialize(ApplicationSettings applicationSettings)
		{
		}

		public void LogEvent(ProgressLogData eventData)
		{
		}

		public void LogPageLeft(string page, List<string> changes)
		{
		}

		public void LogPageView(string page)
		{
		}

		public void LogProfileSave(Settings.Current.SyncSettings settings, List<string> changes)
		{
		}

		public void LogSync(Settings.Current.SyncSettings settings, int successful, int failed, List<string> domains)
		{
		}

		public void SetCurrentSettings(Settings.Current.SyncSettings settings)
		{
			_currentSettings = settings;
		}
	}
}
