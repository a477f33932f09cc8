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
		private readonly string _root = Path.Combine(Path.GetTempPath(), "melvimex-userconfig-" + Guid.NewGuid());
		private readonly List<string> _mailboxes = new List<string>();
		private readonly IServiceProvider _services;

		public ConfigurationUserConfigurationTests()
		{
			var services = new ServiceCollection();
			services.AddLogging();
			services.AddMelvimexServices();
			services.AddScoped<IPathProvider>(_ => new TempPaths(_root));
			services.AddScoped<IAccountUtilsFacade>(_ => new Mailboxes(_mailboxes));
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

		private IUserConfigurationManager Manager => _services.GetRequiredService<IUserConfigurationManager>();

		private void WriteFile(string accountId, string content)
		{
			var dir = Path.Combine(_root, accountId);
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, "user.config"), content);
		}

		private void Write(UserConfiguration configuration)
		{
			// The writer queue is internal to the add-in: reach it as the container hands it out.
			var queueType = typeof(UserConfiguration).Assembly.GetType("Melvimex.Configuration.UserConfiguration.IUserConfigurationFileWriterQueue");
			var queue = _services.GetRequiredService(queueType);
			queueType.GetMethod("Write").Invoke(queue, new object[] { configuration });
		}

		private List<UserConfiguration> LoadUntil(Func<List<UserConfiguration>, bool> done)
		{
			// The queue writes on its own thread: poll for up to five seconds.
			var loaded = Manager.Load().ToList();
			for (int i = 0; i < 100 && !done(loaded); i++)
			{
				Thread.Sleep(50);
				loaded = Manager.Load().ToList();
			}

			return loaded;
		}

		[Fact]
		public void LoadReadsSavedAccountsAndAddsUnknownMailboxes()
		{
			Write(new UserConfiguration { AccountId = "acc1", EmailAddress = "Jane@Example.com", RootStoreID = "store-1" });
			_mailboxes.Add("jane@example.com");
			_mailboxes.Add("new@example.com");

			var loaded = LoadUntil(list => list.Any(c => c.AccountId == "acc1"));

			Assert.Equal(2, loaded.Count);
			var saved = loaded.Single(c => c.AccountId == "acc1");
			Assert.Equal("store-1", saved.RootStoreID);
			Assert.Null(loaded.Single(c => c.EmailAddress == "new@example.com").AccountId);
		}

		[Fact]
		public void ShorterRewriteReplacesTheWholeFile()
		{
			Write(new UserConfiguration { AccountId = "acc2", EmailAddress = "a@example.com", SentTestMailSubject = new string('x', 2000) });
			Write(new UserConfiguration { AccountId = "acc2", EmailAddress = "a@example.com" });
			var loaded = LoadUntil(list => list.Count == 1 && list[0].SentTestMailSubject == null).SingleOrDefault();

			Assert.NotNull(loaded);
			Assert.Null(loaded.SentTestMailSubject);
		}

		[Fact]
		public void EmptyOrBrokenFilesAreSkippedAndRemoveDeletesTheAccountFolder()
		{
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

			public List<string> GetMailboxAddresses() => _addresses.ToList();
		}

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
