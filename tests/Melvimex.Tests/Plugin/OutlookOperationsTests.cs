/*
 * Exercises the add-in's static Outlook helpers and the operations of its OutlookController
 * against the in-memory Outlook. OutlookOperationsTests puts a logger and a configuration into the
 * MelvimexCore service locator when they are missing. It also connects a fresh add-in module to
 * the test's OutlookApp and installs it as OutlookActions.Addin, which the folder and store
 * lookups go through. Dispose restores the earlier module and deletes the temporary folder that
 * holds the attachment files. OutlookControllerOperationsTests builds the full add-in services,
 * takes the controller from the add-in module, and resets both on dispose. Several assertions poll
 * with SpinWait, because the changes they wait for may not be visible when the call returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Melvimex.Accounts;
using Melvimex.Configuration;
using Melvimex.OfficePlugin.Controllers.OutlookUtils;
using Melvimex.OfficePlugin.Utils;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Outlook.InMemory;
using Xunit;

namespace Melvimex.Tests.Plugin
{
	using Mail = Microsoft.Office.Interop.Outlook.InMemory.Mail;

#pragma warning disable CS0618 // the add-in's own legacy service locator and helpers
	/// <summary>
	/// The add-in's Outlook helpers (024 Controllers/OutlookUtils) on the in-memory Outlook: attachment info, inline
	/// content ids and attachment removal, folders and stores found through the loaded add-in module, and the account
	/// mode of the current folder's store.
	/// </summary>
	public class OutlookOperationsTests : IDisposable
	{
		/// <summary>
		/// MAPI property tag URIs, written and read through an attachment's PropertyAccessor.
		/// </summary>
		private const string PR_RECORD_KEY = "http://schemas.microsoft.com/mapi/proptag/0x0FF90102";
		private const string PR_ATTACH_CONTENT_ID = "http://schemas.microsoft.com/mapi/proptag/0x3712001E";

		/// <summary>
		/// A configuration monitor holding default values, installed in the service locator only
		/// when none is there.
		/// </summary>
		private sealed class Options : IOptionsMonitor<SystemConfiguration>
		{
			public SystemConfiguration CurrentValue { get; } = new SystemConfiguration();
			public SystemConfiguration Get(string name) => CurrentValue;
			public IDisposable OnChange(Action<SystemConfiguration, string> listener) => null;
		}

		/// <summary>
		/// A unique temporary directory for each test instance, so attachment files from different
		/// tests never mix.
		/// </summary>
		private readonly string _folder = Path.Combine(Path.GetTempPath(), "melvimex-ops-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Field initializers run before the constructor body, so this holds the module from before
		/// the constructor replaced it; Dispose puts it back.
		/// </summary>
		private readonly AddinExpress.MSO.ADXAddinModule _previousAddin = OutlookActions.Addin;
		private readonly OutlookApp _app = new OutlookApp("Alice", "alice@example.com");

		public OutlookOperationsTests()
		{
			// As the add-in's start does: the service locator holds the logger and configuration, and
			// OutlookActions the module that Outlook loaded.
			if (Melvimex.Common.MelvimexCore.Get<Melvimex.Common.Interfaces.ILogger>() == null)
			{
				Melvimex.Common.MelvimexCore.Set<Melvimex.Common.Interfaces.ILogger>(new Melvimex.Internal.MelvimexLoggerFacade(NullLoggerFactory.Instance));
			}

			if (Melvimex.Common.MelvimexCore.Get<IOptionsMonitor<SystemConfiguration>>() == null)
			{
				Melvimex.Common.MelvimexCore.Set<IOptionsMonitor<SystemConfiguration>>(new Options());
			}

			var module = new AddinExpress.MSO.ADXAddinModule();
			// Connected to this test's OutlookApp, so lookups made through OutlookActions.Addin
			// see this test's stores and explorer.
			module.Connect(_app, "Outlook", "16.0");
			OutlookActions.Addin = module;
			Directory.CreateDirectory(_folder);
		}

		public void Dispose()
		{
			OutlookActions.Addin = _previousAddin;
			// The recursive delete also removes the subdirectory that NewFile creates for each
			// file.
			Directory.Delete(_folder, true);
		}

		/// <summary>
		/// Writes each file into its own new subdirectory, so two attachments can share a file
		/// name, as the two a.txt files in the removal test do.
		/// </summary>
		private string NewFile(string name, string content)
		{
			var path = Path.Combine(_folder, Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			path = Path.Combine(path, name);
			File.WriteAllText(path, content);
			return path;
		}

		private Attachment Attach(Mail mail, string name, string content) => mail.Attachments.Add(NewFile(name, content));

		/// <summary>
		/// Returns the names in list order, which the removal assertions compare exactly.
		/// </summary>
		private static string[] Names(Mail mail) => mail.AttachmentList.List.Select(a => a.FileName).ToArray();

		[Fact]
		public void Attachment_info_names_the_file_counts_an_empty_file_as_one_byte_and_reads_the_record_key_as_id()
		{
			var mail = new Mail(_app);
			var report = Attach(mail, "report.txt", "abc");
			report.PropertyAccessor.SetProperty(PR_RECORD_KEY, new byte[] { 1, 2, 3 });
			var empty = Attach(mail, "empty.txt", string.Empty);

			// With true the record key is read as the ID. The file's three characters give Size 3,
			// and the key bytes 1, 2 and 3 come back as their Base64 text.
			var info = report.GetAttachmentInfo(true);
			Assert.Equal("report.txt", info.Name);
			Assert.Equal(3, info.Identifier.Size);
			Assert.Equal("AQID", info.Identifier.ID);
			Assert.Equal("text/plain", info.MimeType);
			Assert.False(info.HasErrors);

			// Without reading the key the ID is the empty string.
			Assert.Equal(string.Empty, report.GetAttachmentInfo(false).Identifier.ID);
			// An empty file reports size 1, not 0.
			Assert.Equal(1, empty.GetAttachmentInfo(false).Identifier.Size);

			// No record key to read: the info still names the file, marked as having errors.
			var withoutKey = empty.GetAttachmentInfo(true);
			Assert.True(withoutKey.HasErrors);
			Assert.Equal("empty.txt", withoutKey.Name);
		}

		[Fact]
		public void An_attachment_has_a_content_id_only_when_the_property_holds_text()
		{
			var mail = new Mail(_app);
			var inline = Attach(mail, "logo.png", "png");
			inline.PropertyAccessor.SetProperty(PR_ATTACH_CONTENT_ID, "logo@localhost");
			var blank = Attach(mail, "blank.png", "png");
			// Text that is only whitespace counts as no content id, the same as a property that
			// was never set.
			blank.PropertyAccessor.SetProperty(PR_ATTACH_CONTENT_ID, "  ");
			var plain = Attach(mail, "plain.png", "png");

			Assert.True(inline.HasCID());
			Assert.False(blank.HasCID());
			Assert.False(plain.HasCID());
			// Called as an extension method on a null reference, it returns false instead of
			// throwing.
			Assert.False(((Attachment)null).HasCID());
		}

		[Fact]
		public void Removing_by_name_takes_one_attachment_per_listed_name_and_remove_all_keeps_inline_images()
		{
			var mail = new Mail(_app);
			Attach(mail, "a.txt", "1");
			Attach(mail, "a.txt", "2");
			Attach(mail, "b.txt", "333");
			Attach(mail, "inline.png", string.Empty);

			// Two attachments are named a.txt, but one name in the call removes only one of them.
			Assert.True(mail.RemoveAttachments("a.txt"));
			Assert.Equal(new[] { "a.txt", "b.txt", "inline.png" }, Names(mail));

			// A listed entry also matches the attachment's identifier, and matched entries leave the list.
			var toRemove = new List<string> { "Name: b.txt, Size: 3, ID: ", "missing.txt" };
			Assert.True(AttachmentUtils.RemoveAttachments(mail, toRemove));
			Assert.Equal(new[] { "missing.txt" }, toRemove);
			Assert.Equal(new[] { "a.txt", "inline.png" }, Names(mail));

			// Returns false when no attachment matched.
			Assert.False(mail.RemoveAttachments("missing.txt"));

			// Removing with no names leaves only inline.png, which this test treats as the inline
			// image. A mail with nothing to remove returns false.
			Assert.True(AttachmentUtils.RemoveAttachments(mail));
			Assert.Equal(new[] { "inline.png" }, Names(mail));
			Assert.False(AttachmentUtils.RemoveAttachments(new Mail(_app)));
		}

		[Fact]
		public void Folders_are_found_by_name_depth_first_and_by_entry_id_through_the_loaded_module()
		{
			var store = _app.Namespace.DefaultStore;
			// Builds Inbox, then Projects, then Archive, so the search by name has to go down two
			// levels.
			var projects = store.GetDefaultFolder(OlDefaultFolders.olFolderInbox).Folders.Add("Projects");
			var archive = projects.Folders.Add("Archive");

			// The overload that takes a store id finds the default Sent Items folder by its
			// display name.
			Assert.Same(archive, FolderUtils.GetFolderByName(store, "Archive"));
			Assert.Same(store.GetDefaultFolder(OlDefaultFolders.olFolderSentMail), FolderUtils.GetFolderByName(store.StoreID, "Sent Items"));
			// A lowercase query finds nothing, so matching folder names is case-sensitive.
			Assert.Null(FolderUtils.GetFolderByName(store, "archive"));

			Assert.Same(archive, FolderUtils.GetFolder(archive.EntryID));
			// An unknown entry id gives null instead of an exception.
			Assert.Null(FolderUtils.GetFolder("no-such-folder"));
			Assert.Same(_app.ActiveExplorer().CurrentFolder, FolderUtils.GetCurrentFolder());
		}

		[Fact]
		public void The_root_folder_of_an_address_is_its_store_by_display_name()
		{
			// The added store's display name is an address, and that name is how its root folder
			// is matched.
			var shared = _app.Namespace.AddStore("team@example.com");

			Assert.Same(shared.GetRootFolder(), FolderUtils.FindRootFolderForEmailAddress("team@example.com"));
			// The default store is also found by the user's own address.
			Assert.Same(_app.Namespace.DefaultStore.GetRootFolder(), FolderUtils.FindRootFolderForEmailAddress("alice@example.com"));
			Assert.Equal(shared.StoreID, StoreUtils.GetRootStoreID("team@example.com"));
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void Mails_are_searched_by_body_text_newest_first_with_or_without_instant_search(bool instantSearch)
		{
			// Runs once with instant search on and once with it off; both ways must give the same
			// results.
			_app.Namespace.DefaultStore.IsInstantSearchEnabled = instantSearch;
			var first = _app.Deliver(new Mail(_app) { Subject = "first", Body = "Invoice 1 attached" });
			_app.Deliver(new Mail(_app) { Subject = "other", Body = "hello" });
			var third = _app.Deliver(new Mail(_app) { Subject = "third", Body = "your INVOICE 3" });
			var inbox = _app.Namespace.GetDefaultFolder(OlDefaultFolders.olFolderInbox);

			// Body matching ignores case, so Invoice and INVOICE both match, and results come
			// newest first. maxResults 1 keeps only the newest, reverseOrder gives oldest first,
			// and a call without search text returns all three delivered mails.
			Assert.Equal(new[] { third, first }, FolderUtils.GetMailItemsFromFolder(inbox, "invoice"));
			Assert.Equal(new[] { third }, FolderUtils.GetMailItemsFromFolder(inbox, "invoice", maxResults: 1));
			Assert.Equal(new[] { first, third }, FolderUtils.GetMailItemsFromFolder(inbox, "invoice", reverseOrder: true));
			Assert.Equal(3, FolderUtils.GetMailItemsFromFolder(inbox).Count);
		}

		[Fact]
		public void Account_mode_follows_the_cached_exchange_flag_of_the_current_folders_store_and_is_resolved_once()
		{
			var store = _app.Namespace.DefaultStore;
			// The default store is cached Exchange. The added store keeps its default flag, which
			// resolves to online mode.
			store.IsCachedExchange = true;
			var online = _app.Namespace.AddStore("online@example.com");
			var resolver = new AccountModeResolver();

			// The explorer starts on a folder of the default store, so the first resolve gives
			// cached mode.
			Assert.Equal(AccountMode.ExchangeCached, resolver.Resolve());
			Assert.Equal(AccountMode.ExchangeOnlineMode, FolderUtils.GetAccountMode(online.GetRootFolder()));

			((ExplorerWindow)_app.ActiveExplorer()).CurrentFolder = online.GetRootFolder();
			// After the folder moves to the online store, the same resolver still answers cached:
			// it resolves the mode once and keeps it. A new resolver sees online mode.
			Assert.Equal(AccountMode.ExchangeCached, resolver.Resolve());
			Assert.Equal(AccountMode.ExchangeOnlineMode, new AccountModeResolver().Resolve());

			((ExplorerWindow)_app.ActiveExplorer()).Close();
			// With the explorer closed there is no current folder, so a fresh resolver gives None.
			Assert.Equal(AccountMode.None, new AccountModeResolver().Resolve());
		}
	}

	/// <summary>
	/// The operations the add-in's OutlookController builds (024 Controllers/OutlookControllerOperations), on the add-in's
	/// services as its start builds them (see AddinServices) and the in-memory Outlook.
	/// </summary>
	public class OutlookControllerOperationsTests : IDisposable
	{
		private readonly OutlookApp _app = new OutlookApp("Alice", "alice@example.com");
		private readonly Melvimex.OfficePlugin.Controllers.Interfaces.IOutlookController _controller;
		private readonly Melvimex.Internal.MelvimexMain _main;
		private readonly IServiceProvider _provider;

		public OutlookControllerOperationsTests()
		{
			// Builds the add-in's services as its start does; the main object is then read from
			// the MelvimexCore locator.
			var provider = _provider = AddinServices.Build(_app);
			_controller = Microsoft.Extensions.DependencyInjection.ServiceProviderServiceExtensions
				.GetRequiredService<Melvimex.OfficePlugin.Addin.IAddinModule>(provider).OutlookController;
			_main = Melvimex.Common.MelvimexCore.Get<Melvimex.Internal.MelvimexMain>();

			// Folders are looked up through the module Outlook loaded, as on the host.
			var module = new AddinExpress.MSO.ADXAddinModule();
			module.Connect(_app, "Outlook", "16.0");
			OutlookActions.Addin = module;
		}

		/// <summary>
		/// Initialized before the constructor runs, so it keeps the module from before the
		/// constructor replaced it.
		/// </summary>
		private readonly AddinExpress.MSO.ADXAddinModule _previousAddin = OutlookActions.Addin;

		public void Dispose()
		{
			OutlookActions.Addin = _previousAddin;
			// Resets the add-in services, so the next test builds them anew.
			AddinServices.Reset();
		}

		[Fact]
		public void Deleting_a_draft_mail_s_message_deletes_the_draft_message_as_unsaved()
		{
			var draft = new Mail(_app) { Subject = "draft", Body = "text" };
			draft.Save();
			// The draft model the add-in keeps for this mail. Marking it saved lets the test see
			// the delete turn IsSaved back to false.
			var message = draft.GetDraftMessageFromMail();
			message.IsSaved = true;

			_controller.MailDeleteOperations.DeleteMessageFromMail(draft);

			// Waits up to five seconds for IsSaved to become false.
			Assert.True(System.Threading.SpinWait.SpinUntil(() => !message.IsSaved, 5000));
		}

		[Fact]
		public void Properties_kept_on_disk_by_separate_sets_are_all_read_back_in_a_later_session()
		{
			// Each store has a value cache of its own, empty as after a restart of Outlook.
			var options = Options.Create(new SystemConfiguration { UserPropertiesToSaveToDisk = "*" });
			// The store and its caches are created by type name from the interop assembly. Their
			// constructor arguments are filled from a new scope of the add-in's services.
			var assembly = typeof(Melvimex.Office.Interop.Mail.IUserPropertyStore).Assembly;
			Melvimex.Office.Interop.Mail.IUserPropertyStore NewStore()
			{
				var services = Microsoft.Extensions.DependencyInjection.ServiceProviderServiceExtensions.CreateScope(_provider).ServiceProvider;
				object New(string type, params object[] args) => Microsoft.Extensions.DependencyInjection.ActivatorUtilities.CreateInstance(services, assembly.GetType(type), args);
				// The memory cache's options type comes from the first parameter of its first
				// constructor. It is built with a new random name and null, so each store's cache
				// starts empty.
				var memoryCache = assembly.GetType("Melvimex.Extensions.Caching.MemoryCacheProvider").GetConstructors()[0].GetParameters()[0].ParameterType;
				var cache = New("Melvimex.Office.Interop.Mail.UserPropertyValueCacheProvider",
					New("Melvimex.Extensions.Caching.MemoryCacheProvider", Activator.CreateInstance(memoryCache, Guid.NewGuid().ToString("N"), null)));
				return (Melvimex.Office.Interop.Mail.IUserPropertyStore)New("Melvimex.Office.Interop.Mail.UserPropertyStore", options, cache);
			}

			var mail = new Mail(_app) { Subject = "draft", Body = "text" };
			var id = new Melvimex.Messages.MelvimexMessageId(Guid.NewGuid());

			var store = NewStore();
			// Writes two properties in two separate Set calls. The second store has its own empty
			// cache, so its reads must come from what was kept on disk.
			store.Set("x-melvimex-first", "one", mail, id);
			store.Set("x-melvimex-second", "two", mail, id);

			var later = NewStore();
			Assert.Equal("one", later.Get("x-melvimex-first", mail, id));
			Assert.Equal("two", later.Get("x-melvimex-second", mail, id));
		}

		[Fact]
		public void Deleting_a_received_mail_s_message_stops_tracking_its_incoming_message()
		{
			var mail = _app.Deliver(new Mail(_app) { Subject = "received", Body = "text" });
			// GetOrCreateIncomingMessage returns the same tracked instance for this identifier
			// until the add-in drops it.
			var identifier = mail.GetIncomingMessageFromMail().Identifier;
			var tracked = _main.GetOrCreateIncomingMessage(identifier);
			Assert.Same(tracked, _main.GetOrCreateIncomingMessage(identifier));

			_controller.MailDeleteOperations.DeleteMessageFromMail(mail);

			// After the delete, a new instance comes back, which shows the old one is no longer
			// tracked.
			Assert.True(System.Threading.SpinWait.SpinUntil(() => !ReferenceEquals(tracked, _main.GetOrCreateIncomingMessage(identifier)), 5000));
		}

		/// <summary>
		/// Adds each address, sets its type as an integer, and resolves all recipients before
		/// saving the draft.
		/// </summary>
		private Mail Draft(params (string Address, OlMailRecipientType Type)[] recipients)
		{
			var draft = new Mail(_app) { Subject = "draft", Body = "text" };
			foreach (var (address, type) in recipients)
			{
				draft.Recipients.Add(address).Type = (int)type;
			}

			draft.Recipients.ResolveAll();
			draft.Save();
			return draft;
		}

		/// <summary>
		/// Sorted address:type strings, so the comparison does not depend on the order of
		/// recipients.
		/// </summary>
		private static string[] ModelRecipients(Melvimex.Internal.Models.Interfaces.IMelvimexMessageOutlookEmail message) =>
			message.Recipients.Recipients.Select(r => r.Contact.EmailAddress.Canonical + ":" + r.RecipientType).OrderBy(r => r).ToArray();

		[Fact]
		public void Syncing_recipients_brings_the_mail_s_addresses_and_types_into_the_draft_model()
		{
			var draft = Draft(("bob@example.com", OlMailRecipientType.olTo), ("carol@example.com", OlMailRecipientType.olCC));
			var message = draft.GetDraftMessageFromMail();
			var recipientOps = _controller.RecipientOps;

			Assert.True(recipientOps.TrySyncMailRecipientsWithMelvimexModel(draft, message));
			Assert.Equal(new[] { "bob@example.com:To", "carol@example.com:CC" }, ModelRecipients(message));
			// DoubleCheckRecipients is true while the model matches the mail.
			Assert.True(recipientOps.DoubleCheckRecipients(draft, message));

			// Carol moves to To, Bob leaves the mail: the model follows.
			draft.Recipients[2].Type = (int)OlMailRecipientType.olTo;
			draft.Recipients.Remove(1);
			// The mail now differs from the model, so the check fails until the next sync.
			Assert.False(recipientOps.DoubleCheckRecipients(draft, message));
			Assert.True(recipientOps.TrySyncMailRecipientsWithMelvimexModel(draft, message));
			Assert.True(System.Threading.SpinWait.SpinUntil(() => ModelRecipients(message).SequenceEqual(new[] { "carol@example.com:To" }), 5000));

			// A null mail makes the sync return false.
			Assert.False(recipientOps.TrySyncMailRecipientsWithMelvimexModel(null, message));
		}

		[Fact]
		public void A_recipient_added_to_the_draft_model_reaches_its_open_mail_once_with_its_type()
		{
			var draft = Draft(("bob@example.com", OlMailRecipientType.olTo));
			var message = draft.GetDraftMessageFromMail();
			// Opens the draft, so the recipient added to the model can reach the open mail.
			draft.Display();

			_controller.RecipientOps.AddRecipientFromEmailAddressAndRecipientType(message, "carol@example.com", Melvimex.Recipients.RecipientType.CC);
			// Adding the same address again does not add a second recipient, and a blank address
			// is ignored, so the mail ends with two recipients.
			_controller.RecipientOps.AddRecipientFromEmailAddressAndRecipientType(message, "carol@example.com", Melvimex.Recipients.RecipientType.CC);
			_controller.RecipientOps.AddRecipientFromEmailAddressAndRecipientType(message, " ", Melvimex.Recipients.RecipientType.To);

			// Compared as the integer values of the Outlook enum, which MailRecipient.Type holds.
			Assert.Equal(new[] { "bob@example.com:" + (int)OlMailRecipientType.olTo, "carol@example.com:" + (int)OlMailRecipientType.olCC },
				draft.RecipientList.List.Cast<MailRecipient>().Select(r => r.Address + ":" + r.Type).ToArray());
		}

		[Fact]
		public void A_sent_mail_moves_into_the_sender_s_first_saved_sent_folder_and_is_copied_into_the_others()
		{
			var store = _app.Namespace.DefaultStore;
			var sentItems = store.GetDefaultFolder(OlDefaultFolders.olFolderSentMail);
			var teamSent = store.GetDefaultFolder(OlDefaultFolders.olFolderInbox).Folders.Add("Team sent");
			// An account for the user's address whose configuration lists three sent folders: the
			// default one, an unknown entry id, and a subfolder of the inbox.
			var account = new Melvimex.Internal.Account.Model.PrimaryAccount(new Melvimex.Mail.EmailAddress("alice@example.com"), true, "account-1",
				new Melvimex.Http.Token("refresh", TimeSpan.FromDays(1)), new Melvimex.Configuration.UserConfiguration.UserConfiguration());
			account.Config.SentItemFolders.Add(sentItems.EntryID);
			account.Config.SentItemFolders.Add("no-such-folder");
			account.Config.SentItemFolders.Add(teamSent.EntryID);
			Melvimex.Common.MelvimexCore.Get<IAccountStore>().Add(account);
			var drafts = store.GetDefaultFolder(OlDefaultFolders.olFolderDrafts);
			var mail = new Mail(_app) { Subject = "sent", Body = "text" };
			// The mail starts in Drafts; that folder's entry id is passed below as the source.
			mail.Move(drafts);

			var folders = _controller.SentFoldersOps.GetSentItemsFolders("alice@example.com");
			// The unknown entry id is skipped and the configured order is kept. An address with no
			// account gets an empty result.
			Assert.Equal(new[] { sentItems, teamSent }, folders);
			Assert.Empty(_controller.SentFoldersOps.GetSentItemsFolders("bob@example.com"));

			// The mail itself moves into the first folder, leaving Drafts empty. The other folder
			// gets a separate copy with the same subject.
			_controller.SentFoldersOps.MoveItemToSentFolders(mail, "alice@example.com", drafts.EntryID, folders);

			Assert.Same(sentItems, mail.Parent);
			Assert.Equal(0, drafts.Items.Count);
			Assert.Equal(new[] { "sent" }, teamSent.Items.Cast<MailItem>().Select(m => m.Subject).ToArray());
			Assert.NotSame(mail, teamSent.Items[1]);
		}

		[Fact]
		public void The_cancel_decryption_event_stops_the_decryption_and_drops_the_queued_files()
		{
			var mail = _app.Deliver(new Mail(_app) { Subject = "received", Body = "text" });
			var message = mail.GetIncomingMessageFromMail();
			// A single queued null entry is enough to check that cancelling empties the queue.
			message.Decryption.DecryptedFilesToAddToNormalMail.Add(null);

			// A change to an unrelated property does not cancel the decryption.
			_controller.CurrentMessageOps.Message_PropertyChangedEvent(message, new Melvimex.Common.Model.PropertyChangedEventArgs(Melvimex.Common.Model.EPropertyChanged.Subject));
			Assert.False(message.Decryption.CancelledDecryption);

			_controller.CurrentMessageOps.Message_PropertyChangedEvent(message, new Melvimex.Common.Model.PropertyChangedEventArgs(Melvimex.Common.Model.EPropertyChanged.MelvimexMessageCancelDecryptionProcess));
			Assert.True(message.Decryption.CancelledDecryption);
			Assert.Empty(message.Decryption.DecryptedFilesToAddToNormalMail);
		}
	}
#pragma warning restore CS0618
}
