/*
 * Checks the outbox helper by pointing the in-memory explorer at default folders of several stores
 * and asking whether an outbox is selected. The constructor builds one scope of services around
 * this class's OutlookApp and a SystemConfiguration object that tests edit in place; the helper
 * reads that same object through the fixed options monitor. Shows selects a folder and asks the
 * helper. Remembered reads back the folder entries the helper stored in the application state,
 * keeping only the ids a test names. The order of calls matters, because a folder's first answer
 * is stored and reused.
 */
using System.Linq;
using Melvimex.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Outlook.InMemory;
using Xunit;

namespace Melvimex.Tests.Plugin
{
	/// <summary>
	/// Job 10's outbox check (021 OutboxFolderHelper.IsOutboxFolderSelected): whether the explorer shows a store's Outbox,
	/// remembered per folder entry id in the application state; registered as AddOfficePluginCoreServices does, on the
	/// in-memory Outlook.
	/// </summary>
	public class OutboxFolderTests
	{
		/// <summary>
		/// xUnit makes a new instance of the class for each test, so each test starts from a fresh
		/// in-memory Outlook whose default store belongs to this user.
		/// </summary>
		private readonly OutlookApp _app = new OutlookApp("Alice", "alice@example.com");
		/// <summary>
		/// Shared by reference with FixedOptions, so assigning MailboxesWithoutOutboxRights inside
		/// a test changes what the helper reads on its next check, without rebuilding the services.
		/// </summary>
		private readonly SystemConfiguration _configuration = new SystemConfiguration();
		private readonly IApplicationState _state;
		private readonly Melvimex.OfficePlugin.Mail.IOutboxFolderHelper _helper;

		public OutboxFolderTests()
		{
			var services = new ServiceCollection();
			services.AddLogging();
			services.AddSingleton<IApplicationState, ApplicationState>();
			// A hand-made monitor instead of the options system, so CurrentValue is this very
			// object and not a copy bound from configuration.
			services.AddSingleton<Microsoft.Extensions.Options.IOptionsMonitor<SystemConfiguration>>(new FixedOptions(_configuration));
			// Adds the helper's dependencies: the caching services, an address validator, and the
			// Office interop services bound to this test's OutlookApp.
			Melvimex.Extensions.Caching.ServiceCollectionExtensions.AddCachingServices(services);
			services.AddScoped<Melvimex.Mail.IEmailAddressValidator, Melvimex.OfficePlugin.Legacy.EmailAddressValidator>();
			Melvimex.Office.Interop.ServiceCollectionExtensions.AddMelvimexOfficeInteropServices(services, _app);
			services.AddScoped<Melvimex.OfficePlugin.Mail.IOutboxFolderHelper, Melvimex.OfficePlugin.Mail.OutboxFolderHelper>();
			// Resolved inside one created scope, so the scoped helper and its scoped dependencies
			// are a single shared set for the whole test.
			var provider = services.BuildServiceProvider().CreateScope().ServiceProvider;
			_state = provider.GetRequiredService<IApplicationState>();
			_helper = provider.GetRequiredService<Melvimex.OfficePlugin.Mail.IOutboxFolderHelper>();
		}

		private sealed class FixedOptions : Microsoft.Extensions.Options.IOptionsMonitor<SystemConfiguration>
		{
			public FixedOptions(SystemConfiguration value) => CurrentValue = value;
			public SystemConfiguration CurrentValue { get; }
			public SystemConfiguration Get(string name) => CurrentValue;
			/// <summary>
			/// Changes are never announced; the helper sees a change only when it reads
			/// CurrentValue again.
			/// </summary>
			public System.IDisposable OnChange(System.Action<SystemConfiguration, string> listener) => null;
		}

		/// <summary>
		/// The in-memory explorer type, whose CurrentFolder the tests assign directly.
		/// </summary>
		private ExplorerWindow Explorer => (ExplorerWindow)_app.ActiveExplorer();

		/// <summary>
		/// Selects the store's default folder of the given type in the active explorer, then
		/// returns the helper's answer for that explorer. The check also records that folder in the
		/// state.
		/// </summary>
		private bool Shows(MessageStore store, OlDefaultFolders type)
		{
			Explorer.CurrentFolder = store.GetDefaultFolder(type);
			return _helper.IsOutboxFolderSelected(Explorer);
		}

		/// <summary>
		/// Takes a snapshot of the remembered entries with ToArray and turns each into an entry id
		/// and flag pair. It keeps the pairs whose id is among the given ones and removes
		/// duplicates, so a folder checked twice with the same answer shows once.
		/// </summary>
		private (string, bool)[] Remembered(System.Collections.Generic.IEnumerable<string> entryIds)
			=> _state.Value.OutboxFolderEntryIds.ToArray().Select(e => (e.EntryId, e.IsSentFromBackgroundSend)).Where(e => entryIds.Contains(e.EntryId)).Distinct().ToArray();

		[Fact]
		public void The_outbox_of_any_store_is_recognized_and_other_folders_are_not()
		{
			var own = _app.Namespace.DefaultStore;
			var shared = _app.Namespace.AddStore("Team mailbox");

			// Checks the own store's inbox and then its outbox, then the added store's outbox and
			// its sent items. Each check adds its folder to the state.
			Assert.False(Shows(own, OlDefaultFolders.olFolderInbox));
			Assert.True(Shows(own, OlDefaultFolders.olFolderOutbox));
			Assert.True(Shows(shared, OlDefaultFolders.olFolderOutbox));
			Assert.False(Shows(shared, OlDefaultFolders.olFolderSentMail));

			// Each folder seen is remembered by entry id (in the process-wide state): the outboxes as such, the others as not.
			var seen = new[]
			{
				(own.GetDefaultFolder(OlDefaultFolders.olFolderOutbox).EntryID, true),
				(own.GetDefaultFolder(OlDefaultFolders.olFolderInbox).EntryID, false),
				(shared.GetDefaultFolder(OlDefaultFolders.olFolderOutbox).EntryID, true),
				(shared.GetDefaultFolder(OlDefaultFolders.olFolderSentMail).EntryID, false),
			};
			// Both sides are sorted by entry id, so the assertion does not depend on the order in
			// which the state keeps its entries.
			Assert.Equal(seen.OrderBy(e => e.Item1), Remembered(seen.Select(e => e.Item1)).OrderBy(e => e.Item1));
		}

		[Fact]
		public void Public_folder_stores_and_mailboxes_without_outbox_rights_by_name_or_address_have_no_outbox()
		{
			var publicFolders = _app.Namespace.AddStore("Public Folders");
			// Marking the store as a public folder store makes its outbox not count as an outbox.
			publicFolders.ExchangeStoreType = OlExchangeStoreType.olExchangePublicFolder;
			var named = _app.Namespace.AddStore("Board mailbox");
			var own = _app.Namespace.DefaultStore;
			own.DisplayName = "Mailbox - Alice";
			// The list is separated by semicolons. One entry matches a store by display name; the
			// other matches the own mailbox's address written in different letter case, so this
			// match ignores case.
			_configuration.MailboxesWithoutOutboxRights = "Board mailbox;ALICE@example.com";

			Assert.False(Shows(publicFolders, OlDefaultFolders.olFolderOutbox));
			Assert.False(Shows(named, OlDefaultFolders.olFolderOutbox));
			Assert.False(Shows(own, OlDefaultFolders.olFolderOutbox));
			// A store on neither list still has its outbox recognized, so the list blocks only the
			// stores it names.
			Assert.True(Shows(_app.Namespace.AddStore("Other mailbox"), OlDefaultFolders.olFolderOutbox));
		}

		[Fact]
		public void A_folder_once_judged_keeps_its_answer_and_an_explorer_without_folder_shows_no_outbox()
		{
			var board = _app.Namespace.AddStore("Board mailbox");
			_configuration.MailboxesWithoutOutboxRights = "Board mailbox";
			// This first check stores the board outbox with the flag false.
			Assert.False(Shows(board, OlDefaultFolders.olFolderOutbox));

			// The list is not asked again for a folder already remembered.
			_configuration.MailboxesWithoutOutboxRights = null;
			// The answer stays false although the list is now empty, because the stored entry is
			// used.
			Assert.False(Shows(board, OlDefaultFolders.olFolderOutbox));
			var outbox = board.GetDefaultFolder(OlDefaultFolders.olFolderOutbox).EntryID;
			// There is exactly one pair for that folder, so the second check added no entry with a
			// different flag.
			Assert.Equal(new[] { (outbox, false) }, Remembered(new[] { outbox }));

			// With no current folder the helper answers false instead of failing.
			Explorer.CurrentFolder = null;
			Assert.False(_helper.IsOutboxFolderSelected(Explorer));
		}
	}
}
