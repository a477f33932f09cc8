/*
 * Round-trips sync profiles through the worker's save and load calls, using a fresh temporary
 * folder per test. A profile without a custom password keeps the API key out of the file yet loads
 * with it readable. A profile with one keeps the key unreadable until DecryptSettings gets the
 * right password. Further tests check that a template keeps non-ASCII text, that a removed
 * reporting event stays removed, and that a flat version-0 profile is migrated.
 */
using System;
using System.IO;
using Melvimex.Synctool.Worker;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Loggers;
using Melvimex.Synctool.Worker.Settings.Current;
using Xunit;

namespace Melvimex.Tests.Synctool
{
	/// <summary>
	/// Sync profiles: saved, encrypted, loaded, decrypted, and migrated from the version-0 layout.
	/// </summary>
	public class SettingsTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own folder, and Dispose
		/// removes it.
		/// </summary>
		private readonly string _dir = Path.Combine(Path.GetTempPath(), "synctool-" + Guid.NewGuid().ToString("N"));
		private readonly SyncWorker _worker = new SyncWorker();

		public SettingsTests()
		{
			Directory.CreateDirectory(_dir);
			_worker.Initialize(new DebugLogger(ESyncLogLevel.Error), null, new ApplicationSettings { IgnoreVersionChecker = true });
		}

		public void Dispose() => Directory.Delete(_dir, true);

		[Fact]
		public void ProfileSavedWithoutPasswordLoadsInPlainForm()
		{
			var path = Path.Combine(_dir, "plain.xml");
			var settings = _worker.CreateNewSettings(path);
			settings.ApiSettings.ApiURI = "http://localhost:18080/api/";
			settings.ApiSettings.ApiKey = "secret-key-1";

			_worker.SaveSettings(settings, path);
			var loaded = _worker.LoadSettings(path);

			// The key must not appear verbatim in the file. Still, saving leaves the in-memory key
			// unchanged, and loading returns it readable with no password.
			Assert.DoesNotContain("secret-key-1", File.ReadAllText(path));
			Assert.Equal("secret-key-1", settings.ApiSettings.ApiKey);
			Assert.Equal("secret-key-1", loaded.ApiSettings.ApiKey);
			Assert.Equal("http://localhost:18080/api/", loaded.ApiSettings.ApiURI);
		}

		[Fact]
		public void ProfileWithPasswordNeedsTheRightPassword()
		{
			var path = Path.Combine(_dir, "locked.xml");
			var settings = _worker.CreateNewSettings(path);
			settings.ApiSettings.ApiKey = "secret-key-2";
			// With a custom password set, loading alone leaves the key unreadable.
			settings.EncryptWithCustomPassword = true;
			settings.Password = "correct horse";

			_worker.SaveSettings(settings, path);
			var loaded = _worker.LoadSettings(path);

			Assert.DoesNotContain("secret-key-2", File.ReadAllText(path));
			Assert.NotEqual("secret-key-2", loaded.ApiSettings.ApiKey);
			// A wrong password returns false and leaves the key untouched, so the right password
			// still works on the same object afterwards.
			Assert.False(_worker.DecryptSettings(loaded, "wrong"));
			Assert.NotEqual("secret-key-2", loaded.ApiSettings.ApiKey);
			Assert.True(_worker.DecryptSettings(loaded, "correct horse"));
			Assert.Equal("secret-key-2", loaded.ApiSettings.ApiKey);
		}

		[Fact]
		public void TemplateKeepsNonAsciiText()
		{
			var path = Path.Combine(_dir, "template.xml");
			var settings = _worker.CreateNewSettings(Path.Combine(_dir, "profile.xml"));
			settings.ProfileName = "Zürich – Süd";

			// The extra true argument saves a template to a path other than the profile's own. The
			// umlauts and the en dash must survive the write and the read.
			_worker.SaveSettings(settings, path, true);
			var loaded = _worker.LoadSettings(path);

			Assert.Equal("Zürich – Süd", loaded.ProfileName);
		}

		[Fact]
		public void EventRemovedFromReportingStaysRemoved()
		{
			var path = Path.Combine(_dir, "events.xml");
			var settings = _worker.CreateNewSettings(path);
			// Only this event is removed. The check on SCIMUpdateDeleted shows the rest of the
			// list survives the save and load.
			settings.ReportingSettings.EventsToReport.Remove(EEventId.SCIMUpdateSuccess);

			_worker.SaveSettings(settings, path);
			var loaded = _worker.LoadSettings(path);

			Assert.DoesNotContain(EEventId.SCIMUpdateSuccess, loaded.ReportingSettings.EventsToReport);
			Assert.Contains(EEventId.SCIMUpdateDeleted, loaded.ReportingSettings.EventsToReport);
		}

		[Fact]
		public void VersionZeroProfileIsMigrated()
		{
			var path = Path.Combine(_dir, "old.xml");
			// A version-0 profile has flat flags at the root, the key under ApiKeyUnencrypted, and
			// its one Excel source described by SettingsType and ExcelSyncSettings.
			File.WriteAllText(path, string.Join("\n",
				"<?xml version=\"1.0\" encoding=\"utf-8\"?>",
				"<MelvimexSyncSettings xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">",
				"  <AddNewUsers>true</AddNewUsers>",
				"  <AddOrUpdateGroups>true</AddOrUpdateGroups>",
				"  <ApiSettings><ApiKeyUnencrypted>old-key</ApiKeyUnencrypted><ApiURI>http://localhost:18080/api/</ApiURI></ApiSettings>",
				"  <ExcelSyncSettings><ExcelFilePath>people.xlsx</ExcelFilePath></ExcelSyncSettings>",
				"  <MailSettings />",
				"  <ProfileName>Old profile</ProfileName>",
				"  <SettingsType>Excel</SettingsType>",
				"  <UpdateMissingUsers>true</UpdateMissingUsers>",
				"</MelvimexSyncSettings>"));

			var loaded = _worker.LoadSettings(path);

			Assert.Equal("Old profile", loaded.ProfileName);
			Assert.Equal("old-key", loaded.ApiSettings.ApiKey);
			Assert.Equal("http://localhost:18080/api/", loaded.ApiSettings.ApiURI);
			// Each old flag maps to a new update setting: AddNewUsers to AddUsers,
			// AddOrUpdateGroups to AddGroups, and UpdateMissingUsers to DisableUsers.
			// DeleteDisabledUsers stays off.
			Assert.True(loaded.UpdateSettings.AddUsers);
			Assert.True(loaded.UpdateSettings.AddGroups);
			Assert.True(loaded.UpdateSettings.DisableUsers);
			Assert.False(loaded.UpdateSettings.DeleteDisabledUsers);
			// The single old source becomes the one entry in Sources, keeping its type and file
			// path.
			var source = Assert.Single(loaded.Sources);
			Assert.Equal(EMelvimexLocalSyncSettingsType.Excel, source.SettingsType);
			Assert.Equal("people.xlsx", source.ExcelSyncSettings.ExcelFilePath);
		}
	}
}
