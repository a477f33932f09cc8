/*
 * Builds the add-in's services with temp-folder paths, a mailbox list the test fills and a null
 * secure data encryptor, writes user configurations through the writer queue by reflection, and
 * reads them back with the manager's Load. LoadWritten waits for the queue to drain before
 * loading, since the queue writes on its own thread. Tests can also lay files down directly with
 * WriteFile. Dispose deletes the temp root, and xunit makes a new instance per test, so each test
 * has its own root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Melvimex.Configuration.UserConfiguration;
using Melvimex.Legacy;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Melvimex.Tests.Foundation
{
	public class ConfigurationUserConfigurationTests : IDisposable
	{
		/// <summary>
		/// A GUID per instance keeps each test's folder apart from the others.
		/// </summary>
		private readonly string _root = Path.Combine(Path.GetTempPath(), "melvimex-userconfig-" + Guid.NewGuid());
		/// <summary>
		/// Mailboxes reads this list each time it is asked, so addresses added after construction
		/// still count.
		/// </summary>
		private readonly List<string> _mailboxes = new List<string>();
		private readonly IServiceProvider _services;

		public ConfigurationUserConfigurationTests()
		{
			var services = new ServiceCollection();
			services.AddLogging();
			services.AddMelvimexServices();
			services.AddScoped<IPathProvider>(_ => new TempPaths(_root));
			services.AddScoped<IAccountUtilsFacade>(_ => new Mailboxes(_mailboxes));
			// The encryptor facade resolves to null.
			services.AddScoped<ISecureDataEncryptorFacade>(_ => null);
			_services = services.BuildServiceProvider();
		}

		public void Dispose()
		{
			if (Directory.Exists(_root))
			{
				Directory.Delete(_root, true);
			}
		}

		/// <summary>
		/// Resolved from the root provider on every use.
		/// </summary>
		private IUserConfigurationManager Manager => _services.GetRequiredService<IUserConfigurationManager>();

		/// <summary>
		/// Writes content straight to root/accountId/user.config, bypassing the queue, so empty or
		/// malformed files can be set up.
		/// </summary>
		private void WriteFile(string accountId, string content)
		{
			var dir = Path.Combine(_root, accountId);
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, "user.config"), content);
		}

		/// <summary>
		/// Finds Write by name on the queue's runtime type and invokes it with the one
		/// configuration.
		/// </summary>
		private void Write(UserConfiguration configuration) => Queue.GetType().GetMethod("Write").Invoke(Queue, new object[] { configuration });

		// The writer queue is internal to the add-in: reach it as the container hands it out.
		private object Queue => _services.GetRequiredService(typeof(UserConfiguration).Assembly.GetType("Melvimex.Configuration.UserConfiguration.IUserConfigurationFileWriterQueue"));

		private List<UserConfiguration> LoadWritten()
		{
			// The queue writes on its own thread, one configuration after another, and passes over one without an account
			// id: once it has taken such a marker, every write queued before it is done. Loading while it writes would
			// hold the file open, and the write would fail.
			Write(new UserConfiguration());
			// The pending collection is read through its private field on the queue's runtime
			// type.
			var pending = (System.Collections.ICollection)Queue.GetType()
				.GetField("_pendingUserConfigurations", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Queue);
			// SpinUntil polls for up to 5000 ms; the assert fails if the queue has not drained by
			// then.
			Assert.True(SpinWait.SpinUntil(() => pending.Count == 0, 5000));
			return Manager.Load().ToList();
		}

		[Fact]
		public void LoadReadsSavedAccountsAndAddsUnknownMailboxes()
		{
			// The saved address differs from a mailbox only in case; two loaded entries, not
			// three, mean the match ignores case, and the unknown mailbox comes back with no
			// account id.
			Write(new UserConfiguration { AccountId = "acc1", EmailAddress = "Jane@Example.com", RootStoreID = "store-1" });
			_mailboxes.Add("jane@example.com");
			_mailboxes.Add("new@example.com");

			var loaded = LoadWritten();

			Assert.Equal(2, loaded.Count);
			var saved = loaded.Single(c => c.AccountId == "acc1");
			Assert.Equal("store-1", saved.RootStoreID);
			Assert.Null(loaded.Single(c => c.EmailAddress == "new@example.com").AccountId);
		}

		[Fact]
		public void ShorterRewriteReplacesTheWholeFile()
		{
			// A 2000-character subject makes the first file long; the shorter second write must
			// replace it entirely, or leftover bytes would show up in the loaded result.
			Write(new UserConfiguration { AccountId = "acc2", EmailAddress = "a@example.com", SentTestMailSubject = new string('x', 2000) });
			Write(new UserConfiguration { AccountId = "acc2", EmailAddress = "a@example.com" });
			var loaded = LoadWritten().SingleOrDefault();

			Assert.NotNull(loaded);
			Assert.Null(loaded.SentTestMailSubject);
		}

		[Fact]
		public void TutorialsWithSeveralEntriesAreReadBack()
		{
			// Two entries check that more than one tutorial survives the round trip.
			var tutorials = new Melvimex.Collections.SerializableStringDictionary();
			tutorials.Add("compose", "shown");
			tutorials.Add("sign", "later");
			Write(new UserConfiguration { AccountId = "acc3", EmailAddress = "t@example.com", Tutorials = tutorials });

			var loaded = LoadWritten().Single();

			Assert.Equal("shown", loaded.Tutorials["compose"]);
			Assert.Equal("later", loaded.Tutorials["sign"]);
		}

		[Fact]
		public void EmptyOrBrokenFilesAreSkippedAndRemoveDeletesTheAccountFolder()
		{
			// Empty and malformed files are expected to be skipped by Load without an exception,
			// leaving only the good one; Remove then deletes that account's folder and leaves the
			// others.
			WriteFile("empty", "");
			WriteFile("broken", "<MelvimexUserConfig><AccountId>");
			WriteFile("good", "<?xml version=\"1.0\"?><MelvimexUserConfig><AccountId>good</AccountId><EmailAddress>g@example.com</EmailAddress></MelvimexUserConfig>");

			var good = Manager.Load().Single();
			Assert.Equal("good", good.AccountId);

			Manager.Remove(good);
			Assert.False(Directory.Exists(Path.Combine(_root, "good")));
			Assert.True(Directory.Exists(Path.Combine(_root, "empty")));
		}

		private sealed class Mailboxes : IAccountUtilsFacade
		{
			private readonly List<string> _addresses;

			public Mailboxes(List<string> addresses) => _addresses = addresses;

			/// <summary>
			/// Returns a copy of the shared list on each call.
			/// </summary>
			public List<string> GetMailboxAddresses() => _addresses.ToList();
		}

		/// <summary>
		/// Every path sits under the temp root; the user config file is a bare name joined under
		/// each account folder, matching what WriteFile lays down.
		/// </summary>
		private sealed class TempPaths : IPathProvider
		{
			public TempPaths(string root) => UserDataPath = root;

			public string LogFilePath => Path.Combine(UserDataPath, "log");
			public string TroubleshooterLogFilePath => Path.Combine(UserDataPath, "troubleshoot");
			public string UserDataPath { get; }
			public string UserConfigurationFile => "user.config";
			public string SnowPlowClientSessionPath => Path.Combine(UserDataPath, "snowplow");
			public string SignWebViewCachePath => Path.Combine(UserDataPath, "sign");
			public string WebViewCachePath => Path.Combine(UserDataPath, "webview");
		}
	}
}
