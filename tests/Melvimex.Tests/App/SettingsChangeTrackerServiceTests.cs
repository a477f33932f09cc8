using Melvimex.Synctool.App.Services;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Loggers;
using Melvimex.Synctool.Worker.Settings.Current;
using Prism.Events;
using Xunit;

namespace Melvimex.Tests.App
{
	/// <summary>
	/// The window's tracking of edits to the current profile (SettingsChangeTrackerService, set up with the setting
	/// service as the App sets them up).
	/// </summary>
	public class SettingsChangeTrackerServiceTests
	{
		[Fact]
		public void SettingEditedSinceTheLastCheckIsListedAsChanged()
		{
			var events = new EventAggregator();
			var settingService = new SyncSettingService();
			var tracker = new SettingsChangeTrackerService();
			settingService.Initialize(new WorkerService(), events, null, new DebugLogger(ESyncLogLevel.Error), tracker);
			tracker.Initialize(events, settingService);
			var settings = new SyncSettings { ProfileName = "profile" };
			settingService.SetCurrent(settings);

			settings.ProfileName = "edited";

			Assert.Contains("SyncSettings.ProfileName", tracker.ChangesSinceLastCheck());
		}
	}
}
