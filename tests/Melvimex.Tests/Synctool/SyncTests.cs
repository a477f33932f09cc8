/*
 * Runs the sync worker end to end against a local SCIM server, started for each test on a free
 * loopback port with the tests' API key. Each test writes source files into its own temp folder,
 * either an XLSX workbook built with NPOI or a semicolon-separated CSV. NewProfile builds a
 * profile that points at the server and turns on adding, updating and disabling users and groups
 * and deleting disabled users. A test then runs RunAll or the single steps in order and checks the
 * server's Scim store and its recorded write requests. Users the target holds beforehand are added
 * through the server's own Route method, not over HTTP. Dispose stops the server and deletes the
 * folder.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using BackendStandIn;
using Melvimex.Synctool.Worker;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Comparer;
using Melvimex.Synctool.Worker.Loggers;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Source;
using Newtonsoft.Json.Linq;
using NPOI.XSSF.UserModel;
using Xunit;

namespace Melvimex.Tests.Synctool
{
	/// <summary>
	/// Syncs from files and random data to the SCIM API of the backend stand-in, through the
	/// worker's own process (load sources, load target, compare, update, report).
	/// </summary>
	public class SyncTests : IDisposable
	{
		/// <summary>
		/// Registered with the server in StartServer and placed in every profile;
		/// WrongApiKeyStopsTheSync replaces it in the profile only.
		/// </summary>
		public const string ApiKey = "test-api-key";
		/// <summary>
		/// Test rows follow this column order: e-mail, full name, account key, mobile phone (left
		/// empty here) and an active flag.
		/// </summary>
		private static readonly string[] UserHeader = { "E-mail", "Full name", "MelvimexAccountKey", "Mobile phone", "Is active" };
		/// <summary>
		/// GroupMembers holds comma-separated e-mail addresses of users.
		/// </summary>
		private static readonly string[] GroupHeader = { "GroupName", "GroupEmailAddress", "GroupMembers" };

		/// <summary>
		/// xUnit creates a new instance for each test, so every test gets its own folder.
		/// </summary>
		private readonly string _dir = Path.Combine(Path.GetTempPath(), "synctool-" + Guid.NewGuid().ToString("N"));
		private readonly StandInServer _server;
		private readonly DebugLogger _logger = new DebugLogger(ESyncLogLevel.Error);
		private readonly SyncWorker _worker = new SyncWorker();

		public SyncTests()
		{
			_server = StartServer();
			Directory.CreateDirectory(_dir);
			_worker.Initialize(_logger, null, new ApplicationSettings { IgnoreVersionChecker = true });
		}

		/// <summary>The backend stand-in on a free loopback port, with the tests' SCIM API key.</summary>
		public static StandInServer StartServer()
		{
			var options = new StandInOptions { Port = Melvimex.Tests.Api.LocalBackend.FreePort() };
			options.ApiKeys.Add(ApiKey);
			var server = new StandInServer(options);
			server.Start();
			return server;
		}

		/// <summary>The SCIM writes the stand-in received, as "METHOD Users" or "METHOD Groups/ID".</summary>
		public static string[] Writes(StandInServer server) => server.Received.Where(r => !r.StartsWith("GET")).Select(r => r.Replace("api/scim/v2/", "")).ToArray();

		/// <summary>
		/// Returns null when no user has that name, which the deletion and filter tests use. It
		/// throws if there is more than one.
		/// </summary>
		private JObject User(string userName) => _server.Scim["Users"].SingleOrDefault(u => (string)u["userName"] == userName);

		private JObject Group(string externalId) => _server.Scim["Groups"].SingleOrDefault(g => (string)g["externalId"] == externalId);

		/// <summary>
		/// Throws when the id is missing, so a user recreated under a new id fails the assert
		/// instead of matching.
		/// </summary>
		private JObject UserById(string id) => _server.Scim["Users"].Single(u => (string)u["id"] == id);

		private string AddUser(string userName, string name, bool active = true) =>
			Add("Users", new JObject { ["userName"] = userName, ["name"] = new JObject { ["formatted"] = name }, ["active"] = active });

		/// <summary>A resource the target holds before the sync, created by the stand-in's own SCIM route, not over the wire.</summary>
		private string Add(string kind, JObject resource)
		{
			// Uses the same Bearer key the worker sends, so the route accepts the seeded resource.
			var created = _server.Route(new Req
			{
				Method = "POST",
				Path = "api/scim/v2/" + kind,
				Headers = new NameValueCollection { ["Authorization"] = "Bearer " + ApiKey },
				Body = Encoding.UTF8.GetBytes(resource.ToString()),
			});
			// The id the server assigned, read from the created resource in the answer.
			return (string)JObject.Parse(Encoding.UTF8.GetString(created.Body))["id"];
		}

		public void Dispose()
		{
			_server.Dispose();
			Directory.Delete(_dir, true);
		}

		[Fact]
		public async Task ExcelSyncCreatesUpdatesDisablesAndRemoves()
		{
			// Alice's name differs from the sheet, so she is updated. Bob is missing from the
			// sheet, so he is disabled. Dave is already inactive and missing, so he is deleted,
			// which needs the DeleteUsers override added below.
			var alice = AddUser("alice@example.com", "Alice Old");
			AddUser("bob@example.com", "Bob");
			AddUser("dave@example.com", "Dave", active: false);
			var path = WriteWorkbook("people.xlsx",
				new[] { new[] { "alice@example.com", "Alice New", "k1", "", "yes" }, new[] { "carol@example.com", "Carol", "k2", "", "yes" } },
				new[] { new[] { "Team", "team@example.com", "alice@example.com,carol@example.com" } });
			var settings = NewProfile(ExcelSource(path));
			((SafetyOverrides)settings.SafetyOverrides).Features.Add(ESafetyFeatures.DeleteUsers);

			var progress = await Sync(settings);

			Assert.False(progress.HasFatalError, Errors(progress));
			// Looked up by the seeded id, which shows Alice was updated in place rather than
			// created again.
			Assert.Equal("Alice New", (string)UserById(alice)["name"]["formatted"]);
			Assert.True((bool)User("carol@example.com")["active"]);
			Assert.False((bool)User("bob@example.com")["active"]);
			Assert.Null(User("dave@example.com"));
			var team = Group("team@example.com");
			Assert.Equal("Team", (string)team["displayName"]);
			Assert.Contains(alice, team["members"].Select(m => (string)m["value"]));
		}

		[Fact]
		public async Task ANewUserWithoutAPhoneNumberIsCreatedAndJoinsItsNewGroupInOneRun()
		{
			var path = WriteWorkbook("people.xlsx", new[] { new[] { "carol@example.com", "Carol", "k2", "", "yes" } },
				new[] { new[] { "Team", "team@example.com", "carol@example.com" } });

			var progress = await Sync(NewProfile(ExcelSource(path)));

			// The updater reads the created user back from the answer; its group is created with it as a member.
			Assert.Empty(progress.ErrorLog);
			// The group's only member value is the id the server gave Carol during the same run.
			Assert.Equal((string)User("carol@example.com")["id"], (string)Group("team@example.com")["members"].Single()["value"]);
		}

		[Fact]
		public async Task DeletingWithoutTheSafetyOverrideIsRefused()
		{
			// Dave is inactive and absent from the source, so deleting him is due. Without the
			// DeleteUsers override the run stops fatally before any write.
			AddUser("dave@example.com", "Dave", active: false);
			var path = WriteWorkbook("people.xlsx", new[] { new[] { "carol@example.com", "Carol", "k2", "", "yes" } }, new string[0][]);

			var progress = await Sync(NewProfile(ExcelSource(path)));

			Assert.True(progress.HasFatalError);
			Assert.Empty(Writes(_server));
			Assert.NotNull(User("dave@example.com"));
		}

		[Fact]
		public async Task CsvSourceIsMergedWithExcelSource()
		{
			var excel = WriteWorkbook("first.xlsx", new[] { new[] { "alice@example.com", "Alice Excel", "k1", "", "yes" } }, new string[0][]);
			// The CSV path also goes through the Excel source settings. With KeepOld, the data
			// loaded earlier wins when both sources name the same user.
			var csvSource = ExcelSource(Path.Combine(_dir, "second.csv"), ESourceMergeStrategy.KeepOld);
			var settings = NewProfile(ExcelSource(excel), csvSource);
			// The CSV starts from the example file the worker gives for users.
			var header = _worker.CreateProcess(settings).CreateExampleSourceFile(csvSource, new SyncProgress(_logger, null), ESourceExampleType.UserCSV);
			// The header is the worker's example user CSV. Each row has nine columns: five values
			// followed by four empty fields.
			File.WriteAllLines(csvSource.ExcelSyncSettings.ExcelFilePath, new[] { Encoding.UTF8.GetString(header), "alice@example.com;Alice Csv;k1;;yes;;;;", "erin@example.com;Erin;k3;;yes;;;;" });

			var progress = await Sync(settings);

			Assert.False(progress.HasFatalError, Errors(progress));
			// Alice keeps the name from the Excel source, which is listed first, while Erin comes
			// only from the CSV.
			Assert.Equal("Alice Excel", (string)User("alice@example.com")["name"]["formatted"]);
			Assert.Equal("Erin", (string)User("erin@example.com")["name"]["formatted"]);
		}

		[Fact]
		public async Task ConflictingSourcesStopTheSync()
		{
			var excel = WriteWorkbook("first.xlsx", new[] { new[] { "alice@example.com", "Alice Excel", "k1", "", "yes" } }, new string[0][]);
			// Both sources name Alice with different names. Under Conflict this is a fatal error,
			// and nothing is written.
			var csv = WriteCsv("second.csv", "alice@example.com;Alice Csv;k1;;yes");
			var settings = NewProfile(ExcelSource(excel), ExcelSource(csv, ESourceMergeStrategy.Conflict));

			var progress = await Sync(settings);

			Assert.True(progress.HasFatalError);
			Assert.Empty(Writes(_server));
		}

		[Fact]
		public async Task RandomDataIsSyncedInTheGivenDomain()
		{
			var source = SourceSettings.Create(EMelvimexLocalSyncSettingsType.Random);
			source.RandomSourceSettings.Domains = "random.example";
			// Four users with a fixed seed, so the generated data repeats from run to run.
			source.RandomSourceSettings.UserCount = 4;
			source.RandomSourceSettings.RandomSeed = 7;
			var settings = NewProfile(source);

			var progress = await Sync(settings);

			Assert.False(progress.HasFatalError, Errors(progress));
			Assert.Equal(4, _server.Scim["Users"].Count);
			Assert.All(_server.Scim["Users"], u => Assert.EndsWith("@random.example", (string)u["userName"]));
		}

		[Fact]
		public async Task TrialRunChangesNothing()
		{
			AddUser("bob@example.com", "Bob");
			var path = WriteWorkbook("people.xlsx", new[] { new[] { "carol@example.com", "Carol", "k2", "", "yes" } }, new string[0][]);
			var process = _worker.CreateProcess(NewProfile(ExcelSource(path)));
			var progress = new SyncProgress(_logger, null);

			await process.LoadSources(progress);
			await process.LoadTarget(progress);
			await process.Compare(progress);
			// The steps are called in order, and UpdateTrialRun takes the place of the writing
			// step. Changes still lists Carol as missing in the target and Bob as missing in the
			// source.
			await process.UpdateTrialRun(progress);

			Assert.False(progress.HasFatalError, Errors(progress));
			Assert.Equal("carol@example.com", process.Changes.MissingUsersInTarget.Single().PrimaryEmailAddress.Canonical);
			Assert.Equal("bob@example.com", process.Changes.MissingUsersInSource.Single().PrimaryEmailAddress.Canonical);
			Assert.Empty(Writes(_server));
			Assert.True((bool)User("bob@example.com")["active"]);
		}

		[Fact]
		public async Task TargetUsersPastTheServersFirstPageAreLoaded()
		{
			// With one resource per page, the two seeded users span two pages.
			_server.ScimPageSize = 1;
			AddUser("alice@example.com", "Alice");
			AddUser("bob@example.com", "Bob");
			var path = WriteWorkbook("people.xlsx", new[] { new[] { "alice@example.com", "Alice", "k1", "", "yes" }, new[] { "bob@example.com", "Bob", "k2", "", "yes" } }, new string[0][]);
			var process = _worker.CreateProcess(NewProfile(ExcelSource(path)));
			var progress = new SyncProgress(_logger, null);

			await process.LoadSources(progress);
			await process.LoadTarget(progress);
			await process.Compare(progress);

			Assert.False(progress.HasFatalError, Errors(progress));
			// Empty only if both target pages were read; otherwise Bob would be listed as missing.
			Assert.Empty(process.Changes.MissingUsersInTarget);
		}

		[Fact]
		public async Task WrongApiKeyStopsTheSync()
		{
			AddUser("bob@example.com", "Bob");
			var path = WriteWorkbook("people.xlsx", new[] { new[] { "carol@example.com", "Carol", "k2", "", "yes" } }, new string[0][]);
			var settings = NewProfile(ExcelSource(path));
			// Only the profile's key changes; the server still accepts just the test key.
			settings.ApiSettings.ApiKey = "wrong-key";

			var progress = await Sync(settings);

			Assert.True(progress.HasFatalError);
			Assert.Contains(progress.ErrorLog, e => e.EventId == EEventId.SCIMLoadUsersAuthorizationError);
			Assert.Empty(Writes(_server));
		}

		[Fact]
		public async Task RateLimitedWritesAreSentAgain()
		{
			// The server refuses the first two writes as rate limited, so three "POST Users" means
			// two refusals and one accepted resend.
			_server.RateLimitedWrites = 2;
			var path = WriteWorkbook("people.xlsx", new[] { new[] { "carol@example.com", "Carol", "k2", "", "yes" } }, new string[0][]);

			var progress = await Sync(NewProfile(ExcelSource(path)));

			Assert.False(progress.HasFatalError, Errors(progress));
			Assert.Equal(3, Writes(_server).Count(r => r == "POST Users"));
			Assert.NotNull(User("carol@example.com"));
		}

		[Fact]
		public async Task DomainFilterLeavesFilteredAccountsAlone()
		{
			AddUser("bob@blocked.example", "Bob");
			var path = WriteWorkbook("people.xlsx",
				new[] { new[] { "carol@example.com", "Carol", "k2", "", "yes" }, new[] { "frank@blocked.example", "Frank", "k4", "", "yes" } },
				new string[0][]);
			var settings = NewProfile(ExcelSource(path));
			settings.ApplyEmailFilter = true;
			// E-mail addresses in blocked.example are left alone. Frank is not created, and Bob is
			// not disabled even though he is missing from the sheet.
			settings.EmailFilterText = "blocked.example";

			await Sync(settings);

			Assert.NotNull(User("carol@example.com"));
			Assert.Null(User("frank@blocked.example"));
			Assert.True((bool)User("bob@blocked.example")["active"]);
		}

		[Fact]
		public async Task DomainFilterKeepsDomainsThatOnlyEndInTheSameText()
		{
			// "unblocked.example" ends in the filter text but is a different domain, so Grace is
			// still synced.
			var path = WriteWorkbook("people.xlsx", new[] { new[] { "grace@unblocked.example", "Grace", "k5", "", "yes" } }, new string[0][]);
			var settings = NewProfile(ExcelSource(path));
			settings.ApplyEmailFilter = true;
			settings.EmailFilterText = "blocked.example";

			var progress = await Sync(settings);

			Assert.False(progress.HasFatalError, Errors(progress));
			Assert.NotNull(User("grace@unblocked.example"));
		}

		[Fact]
		public async Task UpperCaseFileExtensionIsLoaded()
		{
			// The upper-case extension must still be recognized as a workbook.
			var path = WriteWorkbook("PEOPLE.XLSX", new[] { new[] { "carol@example.com", "Carol", "k2", "", "yes" } }, new string[0][]);

			var progress = await Sync(NewProfile(ExcelSource(path)));

			Assert.False(progress.HasFatalError, Errors(progress));
			Assert.NotNull(User("carol@example.com"));
		}

		[Fact]
		public async Task EventLogThatCannotBeWrittenIsReportedAsANonFatalError()
		{
			var path = WriteWorkbook("people.xlsx", new[] { new[] { "carol@example.com", "Carol", "k2", "", "yes" } }, new string[0][]);
			var settings = NewProfile(ExcelSource(path));
			// Windows events reporting is switched on so the run tries to write the event log.
			settings.ReportingSettings.WindowsEventsReport = true;
			// Mono keeps its event log in this folder: with a file in its place no event source can be created.
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + path);
			SyncProgress progress;
			try
			{
				progress = await Sync(settings);
			}
			finally
			{
				// Cleared in finally so later tests in the same process don't inherit the broken
				// event log path.
				Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
			}

			Assert.False(progress.HasFatalError, Errors(progress));
			// The failure is logged as non-fatal, and the run itself still succeeds.
			Assert.Contains(progress.ErrorLog, e => e.EventId == EEventId.WindowsEventsError && !e.Fatal);
		}

		/// <summary>
		/// Joins every error's message and details into the assert's failure text.
		/// </summary>
		private static string Errors(SyncProgress progress) => string.Join("\n", progress.ErrorLog.Select(e => e.Message + " " + e.Details));

		private async Task<SyncProgress> Sync(SyncSettings settings)
		{
			var progress = new SyncProgress(_logger, null);
			await _worker.CreateProcess(settings).RunAll(progress);
			return progress;
		}

		private SyncSettings NewProfile(params SourceSettings[] sources)
		{
			// The profile file goes into the test's own temp folder.
			var settings = _worker.CreateNewSettings(Path.Combine(_dir, "profile.xml"));
			// Writes strips "api/scim/v2/" from recorded requests, so the worker's SCIM calls land
			// below this "api/" base.
			settings.ApiSettings.ApiURI = _server.BaseUrl + "api/";
			settings.ApiSettings.ApiKey = ApiKey;
			var update = settings.UpdateSettings;
			update.AddUsers = update.UpdateUsers = update.DisableUsers = update.DeleteDisabledUsers = true;
			update.AddGroups = update.UpdateGroups = update.DisableGroups = true;
			settings.Sources.AddRange(sources);
			return settings;
		}

		private static SourceSettings ExcelSource(string path, ESourceMergeStrategy strategy = ESourceMergeStrategy.Conflict)
		{
			var source = SourceSettings.Create(EMelvimexLocalSyncSettingsType.Excel);
			source.ExcelSyncSettings.ExcelFilePath = path;
			source.SourceMergeStrategy = strategy;
			return source;
		}

		private string WriteWorkbook(string name, string[][] users, string[][] groups)
		{
			var workbook = new XSSFWorkbook();
			AddSheet(workbook, "Users", UserHeader, users);
			// The Groups sheet is added only when there are group rows, so tests without groups
			// get a workbook with just a Users sheet.
			if (groups.Any())
			{
				AddSheet(workbook, "Groups", GroupHeader, groups);
			}
			var path = Path.Combine(_dir, name);
			using (var file = File.Create(path))
			{
				workbook.Write(file, false);
			}
			return path;
		}

		private static void AddSheet(XSSFWorkbook workbook, string name, string[] header, string[][] rows)
		{
			var sheet = workbook.CreateSheet(name);
			// The header becomes row 0 and the data rows follow from row 1, each cell stored as
			// text.
			foreach (var (cells, index) in new[] { header }.Concat(rows).Select((r, i) => (r, i)))
			{
				var row = sheet.CreateRow(index);
				for (var i = 0; i < cells.Length; i++)
				{
					row.CreateCell(i).SetCellValue(cells[i]);
				}
			}
		}

		private string WriteCsv(string name, params string[] rows)
		{
			var path = Path.Combine(_dir, name);
			// A header joined from UserHeader with ';', followed by the given rows, which must use
			// the same five columns.
			File.WriteAllLines(path, new[] { string.Join(";", UserHeader) }.Concat(rows));
			return path;
		}
	}
}
