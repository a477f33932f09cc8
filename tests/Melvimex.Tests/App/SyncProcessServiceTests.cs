/*
 * Checks that SyncProcessService refuses a phase started while another phase is running. A profile
 * with a three-user Random source points at a StandInServer. Compare is started, and LoadTarget is
 * started before Compare is awaited. LoadTarget yields false and Compare yields true. The server
 * sees exactly one GET of SCIM users, and a later Compare is accepted again.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BackendStandIn;
using Melvimex.Synctool.App.Services;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Loggers;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Tests.Synctool;
using Prism.Events;
using Xunit;

namespace Melvimex.Tests.App
{
	/// <summary>
	/// The window's sync phases as its pages start them (SyncProcessService.StartPhase, built as WorkerService
	/// builds it), against the backend stand-in's SCIM API.
	/// </summary>
	public class SyncProcessServiceTests : IDisposable
	{
		/// <summary>
		/// GetTempFileName creates an empty file at once; it serves as the profile path, and
		/// Dispose deletes it.
		/// </summary>
		private readonly string _path = Path.GetTempFileName();
		private readonly StandInServer _server = SyncTests.StartServer();

		public void Dispose()
		{
			_server.Dispose();
			File.Delete(_path);
		}

		[Fact]
		public async Task PhaseStartedWhileOneRunsIsRefused()
		{
			var logger = new DebugLogger(ESyncLogLevel.Error);
			var events = new EventAggregator();
			var progressService = new ProgressService();
			// The progress service is given the same aggregator that SyncProcessService receives
			// below.
			progressService.Initialize(events, logger, null);
			var worker = new SyncWorker();
			worker.Initialize(logger, null, new ApplicationSettings { IgnoreVersionChecker = true });
			var settings = worker.CreateNewSettings(_path);
			settings.ApiSettings.ApiURI = _server.BaseUrl + "api/";
			settings.ApiSettings.ApiKey = SyncTests.ApiKey;
			var source = SourceSettings.Create(EMelvimexLocalSyncSettingsType.Random);
			source.RandomSourceSettings.Domains = "example.com";
			source.RandomSourceSettings.UserCount = 3;
			settings.Sources.Add(source);
			var service = new SyncProcessService(settings, worker, progressService, events);

			var compare = service.StartPhase(ESyncProcessPhase.Compare);
			// Compare is not awaited first, so it is still running when LoadTarget is requested;
			// the check depends on StartPhase returning before its phase ends.
			var loadTarget = service.StartPhase(ESyncProcessPhase.LoadTarget);

			Assert.False(await loadTarget);
			Assert.True(await compare);
			// Only one GET of users means the refused LoadTarget loaded nothing of its own.
			Assert.Single(_server.Received, r => r == "GET api/scim/v2/Users");
			Assert.True(await service.StartPhase(ESyncProcessPhase.Compare));
		}
	}
}
