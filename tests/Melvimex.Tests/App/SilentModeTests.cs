/*
 * Runs silent-mode sync on saved profile files and checks both the exit code and what reaches a
 * StandInServer. Each test saves a profile with a three-user Random source, lets a delegate change
 * it, and calls the private static DoSync through reflection. DoSync gets an Options shaped like a
 * parsed command line. Success is judged by the users and groups in the server's SCIM store and
 * its recorded writes. A failure is judged by its result code and by the server having received no
 * request.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BackendStandIn;
using Melvimex.Synctool.App.SilentMode;
using Melvimex.Synctool.Worker;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Loggers;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Tests.Synctool;
using Xunit;

namespace Melvimex.Tests.App
{
	/// <summary>
	/// The Synctool's silent mode (-s -p PROFILE [-w PASSWORD]) on the path its Run takes after parsing: DoSync
	/// loads the profile, decrypts and validates it, syncs it to the backend stand-in's SCIM API and returns the exit code.
	/// </summary>
	public class SilentModeTests : IDisposable
	{
		/// <summary>
		/// DoSync is private, so it is looked up once by name; if its name or binding changes, this
		/// field is null and every Run throws.
		/// </summary>
		private static readonly MethodInfo DoSync = typeof(SilentMode).GetMethod("DoSync", BindingFlags.NonPublic | BindingFlags.Static);

		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own directory, which
		/// Dispose deletes with all it holds.
		/// </summary>
		private readonly string _dir = Path.Combine(Path.GetTempPath(), "silentmode-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// SyncTests.StartServer provides the server whose URL and SyncTests.ApiKey SaveProfile
		/// writes into each profile.
		/// </summary>
		private readonly StandInServer _server = SyncTests.StartServer();
		private readonly SyncWorker _worker = new SyncWorker();

		public SilentModeTests()
		{
			Directory.CreateDirectory(_dir);
			// The worker is used here only to create and save profiles; DoSync loads the saved
			// file itself.
			_worker.Initialize(new DebugLogger(ESyncLogLevel.Error), null, new ApplicationSettings { IgnoreVersionChecker = true });
		}

		public void Dispose()
		{
			_server.Dispose();
			Directory.Delete(_dir, true);
		}

		[Fact]
		public void RandomProfileIsSyncedToTheTarget()
		{
			var path = SaveProfile(s => { });

			Assert.Equal(SilentMode.RESULT_OK, Run(path));
			// Three users come from UserCount = 3 in SaveProfile, and each is created with one
			// POST.
			Assert.Equal(3, _server.Scim["Users"].Count);
			Assert.Equal(3, SyncTests.Writes(_server).Count(r => r == "POST Users"));
		}

		[Fact]
		public async Task RandomProfileWithMoreMembersAndDelegatesThanUsersIsSynced()
		{
			var path = SaveProfile(s =>
			{
				s.UpdateSettings.AddGroups = true;
				var random = s.Sources.Single().RandomSourceSettings;
				// Two users with an average of six members and six delegates per group, so each
				// group asks for more people than exist.
				random.UserCount = 2;
				random.GroupCount = 1;
				random.AverageMembers = 6;
				random.AverageDelegates = 6;
			});

			var run = Task.Run(() => Run(path));
			// The sync runs on its own task, so a sync that never ends fails the test after 60
			// seconds instead of hanging it.
			Assert.True(await Task.WhenAny(run, Task.Delay(TimeSpan.FromSeconds(60))) == run, "the sync did not end");
			Assert.Equal(SilentMode.RESULT_OK, await run);
			Assert.Equal(2, _server.Scim["Users"].Count);
			Assert.Single(_server.Scim["Groups"]);
		}

		[Fact]
		public void EncryptedProfileNeedsItsPassword()
		{
			var path = SaveProfile(s =>
			{
				s.EncryptWithCustomPassword = true;
				s.Password = "correct horse";
			});

			// A wrong password and no password both give ERROR_DECRYPTION_FAILED, and the next
			// line checks that neither sent a request.
			Assert.Equal(SilentMode.ERROR_DECRYPTION_FAILED, Run(path, "wrong"));
			Assert.Equal(SilentMode.ERROR_DECRYPTION_FAILED, Run(path));
			Assert.Empty(_server.Received);
			// With the password that the delegate set, the same file decrypts and syncs.
			Assert.Equal(SilentMode.RESULT_OK, Run(path, "correct horse"));
			Assert.Equal(3, _server.Scim["Users"].Count);
		}

		[Fact]
		public void InvalidProfileIsNotSynced()
		{
			// An empty API key fails validation, and the next line checks that nothing was sent.
			var path = SaveProfile(s => s.ApiSettings.ApiKey = "");

			Assert.Equal(SilentMode.ERROR_VALIDATION_FAILED, Run(path));
			Assert.Empty(_server.Received);
		}

		[Fact]
		public void MissingProfileIsReported()
		{
			// Nothing was saved under this name, so the profile file does not exist.
			Assert.Equal(SilentMode.ERROR_SETTINGS_NOT_FOUND, Run(Path.Combine(_dir, "none.xml")));
		}

		private int Run(string profile, string password = null)
		{
			// DoSync returns the exit code boxed as an object, which is cast back to int here.
			return (int)DoSync.Invoke(null, new object[] { new Options { Silent = true, Profile = profile, Password = password } });
		}

		private string SaveProfile(Action<SyncSettings> change)
		{
			var path = Path.Combine(_dir, "profile.xml");
			// The path is the same for every call, so each SaveProfile overwrites the previous
			// profile in the test's directory.
			var settings = _worker.CreateNewSettings(path);
			settings.ProfileName = "silent";
			settings.ApiSettings.ApiURI = _server.BaseUrl + "api/";
			settings.ApiSettings.ApiKey = SyncTests.ApiKey;
			settings.UpdateSettings.AddUsers = true;
			var source = SourceSettings.Create(EMelvimexLocalSyncSettingsType.Random);
			source.Name = "random";
			source.RandomSourceSettings.UserCount = 3;
			source.RandomSourceSettings.Domains = "example.com";
			source.RandomSourceSettings.RandomSeed = 7;
			settings.Sources.Add(source);
			// The test's change runs after all the defaults above, so it can override any of them.
			change(settings);
			_worker.SaveSettings(settings, path);
			return path;
		}
	}
}
