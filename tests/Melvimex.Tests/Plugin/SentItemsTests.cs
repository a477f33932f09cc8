/*
 * Tests how the add-in finds stores and folders by sender address, and how its sent-items
 * operations behave, against an in-memory Outlook. The constructor builds the add-in's services
 * over one OutlookApp. It also connects a new ADXAddinModule to that app and installs it as the
 * static OutlookActions.Addin, through which the static FolderUtils and StoreUtils calls search.
 * Dispose restores the previous module and resets the services. Every address a test makes carries
 * this instance's eight-character id, so the process-wide store cache never hands one test
 * another's store. Several asserts poll with SpinWait because moves and deletions are checked
 * after the call returns.
 */
using System;
using System.Linq;
using Melvimex.Accounts;
using Melvimex.OfficePlugin.Controllers.OutlookUtils;
using Melvimex.OfficePlugin.Utils;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Outlook.InMemory;
using Xunit;

namespace Melvimex.Tests.Plugin
{
	using Mail = Microsoft.Office.Interop.Outlook.InMemory.Mail;
	using Recipient = Melvimex.OfficePlugin.Models.Recipient;

#pragma warning disable CS0618 // the add-in's own legacy service locator and helpers
	/// <summary>
	/// Job 10's sent items (024 FolderUtils, StoreUtils, SentFoldersOperations): default folders of an address read from its
	/// store's entry-id properties, the sender's sent folders, the folders a test mail landed in, and the sent-items sync
	/// writing a sent secure message into a sent folder (FolderUtils.CreateMailInFolder: a Redemption session on Outlook's
	/// own MAPI session opens the folder by entry id and saves the mail there, which the add-in then reopens through
	/// Outlook), on the add-in's services as its start builds them (see AddinServices) and the in-memory Outlook.
	/// </summary>
	public class SentItemsTests : IDisposable
	{
		/// <summary>
		/// The one namespace that the service provider, the connected module and every test share:
		/// stores and accounts a test adds are visible to all lookups made through this app.
		/// </summary>
		private readonly OutlookApp _app = new OutlookApp("Alice", "alice@example.com");
		private readonly Melvimex.OfficePlugin.Controllers.Interfaces.IOutlookController _controller;
		/// <summary>
		/// Read before the constructor overwrites the static OutlookActions.Addin, so Dispose can
		/// put back whatever module was installed before this test.
		/// </summary>
		private readonly AddinExpress.MSO.ADXAddinModule _previousAddin = OutlookActions.Addin;

		// The add-in caches the store of each address for the whole process: every test uses addresses of its own.
		private readonly string _id = Guid.NewGuid().ToString("N").Substring(0, 8);

		public SentItemsTests()
		{
			// Services come first; GetRequiredService on the next line throws if the built
			// provider has no IAddinModule.
			var provider = AddinServices.Build(_app);
			_controller = Microsoft.Extensions.DependencyInjection.ServiceProviderServiceExtensions
				.GetRequiredService<Melvimex.OfficePlugin.Addin.IAddinModule>(provider).OutlookController;

			// Folders are looked up through the module Outlook loaded, as on the host.
			var module = new AddinExpress.MSO.ADXAddinModule();
			// Connecting hands the module this in-memory application; the module is installed only
			// afterwards, so lookups never see an unconnected module.
			module.Connect(_app, "Outlook", "16.0");
			OutlookActions.Addin = module;
		}

		public void Dispose()
		{
			OutlookActions.Addin = _previousAddin;
			// Paired with Build in the constructor; the next test instance builds its own services
			// again.
			AddinServices.Reset();
		}

		private string Address(string name) => name + "-" + _id + "@example.com";

		/// <summary>
		/// Registers a primary account for the address in the core account store and returns that
		/// same object, so a test can set and read its Config after the sent-folder operations have
		/// changed it.
		/// </summary>
		private Melvimex.Internal.Account.Model.PrimaryAccount SignedUp(string address)
		{
			var account = new Melvimex.Internal.Account.Model.PrimaryAccount(new Melvimex.Mail.EmailAddress(address), true, "account-" + _id,
				new Melvimex.Http.Token("refresh", TimeSpan.FromDays(1)), new Melvimex.Configuration.UserConfiguration.UserConfiguration());
			Melvimex.Common.MelvimexCore.Get<IAccountStore>().Add(account);
			return account;
		}

		/// <summary>
		/// The cast throws if the default folder is not the in-memory MailFolder, whose AddItem the
		/// helpers need.
		/// </summary>
		private static MailFolder Folder(MessageStore store, OlDefaultFolders type) => (MailFolder)store.GetDefaultFolder(type);

		/// <summary>
		/// Each call appends to the store's sent folder, so the order of Put calls sets which mails
		/// are older and which newer.
		/// </summary>
		private Mail Put(MessageStore store, string subject)
		{
			var mail = new Mail(_app) { Subject = subject, Body = "text" };
			Folder(store, OlDefaultFolders.olFolderSentMail).AddItem(mail);
			return mail;
		}

		/// <summary>
		/// Cast&lt;MailItem&gt; throws if the folder holds an item that is not a mail.
		/// </summary>
		private static string[] Subjects(MAPIFolder folder) => folder.Items.Cast<MailItem>().Select(m => m.Subject).ToArray();

		[Fact]
		public void The_default_folders_of_an_address_are_those_its_store_names_by_entry_id()
		{
			var team = _app.Namespace.AddStore(Address("team"));

			foreach (var type in new[] { OlDefaultFolders.olFolderSentMail, OlDefaultFolders.olFolderDrafts, OlDefaultFolders.olFolderOutbox, OlDefaultFolders.olFolderDeletedItems })
			{
				// Same, not Equal: the lookup must return the very folder object the store holds.
				Assert.Same(team.GetDefaultFolder(type), FolderUtils.GetDefaultFolder(Address("team"), type));
			}

			// Only the four folders the store names by entry id are found.
			Assert.Null(FolderUtils.GetDefaultFolder(Address("team"), OlDefaultFolders.olFolderInbox));
		}

		[Fact]
		public void A_store_not_named_by_the_address_is_its_store_when_its_sent_items_were_sent_from_it()
		{
			var shared = _app.Namespace.AddStore("Team mailbox");
			var account = _app.Namespace.AddAccount("Team", Address("team"), shared);
			new Mail(_app) { Subject = "hello", Body = "text", SendUsingAccount = account }.Send();
			// Checks the precondition: sending through the account placed the mail in the shared
			// store's sent folder, not in the default store.
			Assert.Equal(new[] { "hello" }, Subjects(shared.GetDefaultFolder(OlDefaultFolders.olFolderSentMail)));

			Assert.Same(shared.GetDefaultFolder(OlDefaultFolders.olFolderDrafts), FolderUtils.GetDefaultFolder(Address("team"), OlDefaultFolders.olFolderDrafts));
			// The root store id follows the same sent-from match, although the store's name never
			// mentions the address.
			Assert.Equal(shared.StoreID, StoreUtils.GetRootStoreID(Address("team")));
		}

		[Fact]
		public void An_address_whose_store_was_removed_and_added_again_is_found_in_the_new_store()
		{
			var shared = _app.Namespace.AddStore("Team mailbox");
			var account = _app.Namespace.AddAccount("Team", Address("team"), shared);
			new Mail(_app) { Subject = "hello", Body = "text", SendUsingAccount = account }.Send();
			// The first lookup runs while the old store exists, so the address's store is found
			// once before removal.
			Assert.Same(shared.GetRootFolder(), FolderUtils.FindRootFolderForEmailAddress(Address("team")));

			// Removing the store and account from the namespace's lists directly drops them from
			// Outlook's view, while the add-in's earlier lookup result is left in place.
			_app.Namespace.StoreList.List.Remove(shared);
			_app.Namespace.AccountList.List.Remove(account);
			var readded = _app.Namespace.AddStore("Team mailbox");
			account = _app.Namespace.AddAccount("Team", Address("team"), readded);
			new Mail(_app) { Subject = "hello again", Body = "text", SendUsingAccount = account }.Send();

			// The re-added store has the same name but is a new object; Same proves the lookup
			// does not return the removed one.
			Assert.Same(readded.GetRootFolder(), FolderUtils.FindRootFolderForEmailAddress(Address("team")));
		}

		[Fact]
		public void Without_saved_sent_folders_the_default_one_is_taken_when_asked_and_saved_for_the_account()
		{
			var store = _app.Namespace.AddStore(Address("bob"));
			var account = SignedUp(Address("bob"));
			var sentItems = store.GetDefaultFolder(OlDefaultFolders.olFolderSentMail);
			var sentFolders = _controller.SentFoldersOps;

			// Without the flag and with nothing saved for the account, the list is empty.
			Assert.Empty(sentFolders.GetSentItemsFolders(Address("bob")));
			Assert.Equal(new[] { sentItems }, sentFolders.GetSentItemsFolders(Address("bob"), useDefaultFolders: true));
			// Asking with useDefaultFolders also stored the default folder's entry id on the
			// account's config.
			Assert.Equal(new[] { sentItems.EntryID }, account.Config.SentItemFolders);
			// The flag is no longer needed: the saved entry id now supplies the folder.
			Assert.Equal(new[] { sentItems }, sentFolders.GetSentItemsFolders(Address("bob")));
		}

		[Fact]
		public void The_sent_folders_holding_a_mail_among_their_newest_or_oldest_five_are_found_and_the_mails_deleted()
		{
			const string subject = "locate sent folder";
			var newest = _app.Namespace.AddStore("newest");
			Put(newest, "older");
			Put(newest, subject);
			var oldest = _app.Namespace.AddStore("oldest");
			Put(oldest, subject);
			var middle = _app.Namespace.AddStore("middle");
			// Worked case for a window of five: "newest" holds two mails with the subject newest;
			// "oldest" holds thirteen with the subject first, so oldest; "middle" holds twelve
			// with the subject sixth, outside both its oldest five (1–5) and newest five (8–12).
			for (int i = 1; i <= 12; i++)
			{
				Put(oldest, "mail " + i);
				Put(middle, i == 6 ? subject : "mail " + i);
			}

			// A public member of the add-in's internal SentFoldersOperations, not on its interface.
			var folders = (System.Collections.Generic.List<MAPIFolder>)_controller.SentFoldersOps.GetType().GetMethod("FindFoldersContainingMail")
				.Invoke(_controller.SentFoldersOps, new object[] { subject, 5, true });

			// So only the sent folders of "newest" and "oldest" match; Assert.Equal compares the
			// list element by element, so their order is checked too.
			Assert.Equal(new[] { newest.GetDefaultFolder(OlDefaultFolders.olFolderSentMail), oldest.GetDefaultFolder(OlDefaultFolders.olFolderSentMail) }, folders);
			// Polls up to five seconds until the subject has gone from both found folders.
			Assert.True(System.Threading.SpinWait.SpinUntil(() => !Subjects(folders[0]).Contains(subject) && !Subjects(folders[1]).Contains(subject), 5000));
			// Only the matching mail is deleted; the other mail in the same folder stays.
			Assert.Equal(new[] { "older" }, Subjects(folders[0]));
			// The folder the search did not match keeps its copy.
			Assert.Contains(subject, Subjects(middle.GetDefaultFolder(OlDefaultFolders.olFolderSentMail)));
		}

		[Fact]
		public void A_sent_mail_moves_into_the_sent_folder_the_account_s_test_mail_landed_in_which_is_then_saved()
		{
			var shared = _app.Namespace.AddStore("Team mailbox");
			var account = SignedUp(Address("team"));
			// The subject the operation searches for to learn where this account's sent mail
			// lands.
			account.Config.SentTestMailSubject = "locate " + _id;
			var testMail = Put(shared, "locate " + _id);
			var sentItems = Folder(shared, OlDefaultFolders.olFolderSentMail);
			var drafts = Folder(_app.Namespace.DefaultStore, OlDefaultFolders.olFolderDrafts);
			var mail = new Mail(_app) { Subject = "secure", Body = "text" };
			// The mail starts in the default store's drafts, whose entry id is passed as its
			// FolderId.
			drafts.AddItem(mail);

			_controller.SentFoldersOps.MoveMailItemToSentItemsFolderFoundViaTestMail(mail,
				new Melvimex.OfficePlugin.Models.MailData { SenderAddress = Address("team"), FolderId = drafts.EntryID });

			// Polls up to ten seconds for the mail's parent to become the shared store's sent
			// folder, located only through the test mail.
			Assert.True(System.Threading.SpinWait.SpinUntil(() => ReferenceEquals(mail.Parent, sentItems), 10000));
			// The folder found this way is saved as the account's only sent folder.
			Assert.Equal(new[] { sentItems.EntryID }, account.Config.SentItemFolders);
			// The test mail is taken out of the sent folder once it has served to locate it.
			Assert.True(System.Threading.SpinWait.SpinUntil(() => !ReferenceEquals(testMail.Parent, sentItems), 5000));
			// The moved mail no longer sits in drafts.
			Assert.Equal(0, drafts.Items.Count);
		}

		[Fact]
		public void A_synced_sent_message_is_created_as_sent_in_the_sent_folder_it_is_given()
		{
			var team = _app.Namespace.AddStore("Team mailbox");
			var sentItems = (MailFolder)team.GetDefaultFolder(OlDefaultFolders.olFolderSentMail);
			var sentOn = new DateTime(2026, 3, 4, 10, 30, 0);

			// Passing both the folder's entry id and its store's id, with a sent date, asks for a
			// mail created as already sent.
			var mail = FolderUtils.CreateMailInFolder(sentItems.EntryID, team.StoreID, "team@example.com", "Quarterly figures", "<p>secure</p>",
				new[] { new Recipient("bob@example.com", "Bob", Melvimex.OfficePlugin.Models.MapiRecipientType.MapiTo) }, sentDate: sentOn);

			Assert.NotNull(mail);
			// The returned mail is the very item now in that sent folder, and the only one.
			Assert.Same(mail, Assert.Single(sentItems.Items.Cast<MailItem>()));
			// Tuples compare all four fields at once: subject, sender address, Sent flag and
			// SentOn all come from the arguments.
			Assert.Equal(("Quarterly figures", "team@example.com", true, sentOn), (mail.Subject, mail.SenderEmailAddress, mail.Sent, mail.SentOn));
			Assert.Contains("secure", mail.HTMLBody);
			var recipient = Assert.Single(mail.Recipients.Cast<Microsoft.Office.Interop.Outlook.Recipient>());
			// The recipient keeps its address and the To type it was given.
			Assert.Equal(("bob@example.com", Melvimex.OfficePlugin.Models.MapiRecipientType.MapiTo), (recipient.Address, recipient.Type));
		}

		[Fact]
		public void Without_a_folder_the_mail_is_an_unsent_draft_of_the_default_store_and_an_unknown_folder_creates_none()
		{
			var drafts = _app.Namespace.DefaultStore.GetDefaultFolder(OlDefaultFolders.olFolderDrafts);

			// With no folder or store id, the mail is created in the default store's drafts.
			var draft = FolderUtils.CreateMailInFolder(null, null, "alice@example.com", "draft", "<p>text</p>");

			Assert.Same(draft, Assert.Single(drafts.Items.Cast<MailItem>()));
			// A draft made this way is not marked sent, unlike one created with a sent folder.
			Assert.False(draft.Sent);

			var sentItems = _app.Namespace.DefaultStore.GetDefaultFolder(OlDefaultFolders.olFolderSentMail);
			Assert.Null(FolderUtils.CreateMailInFolder("00000000000000000000000000000000", _app.Namespace.DefaultStore.StoreID, "alice@example.com", "lost", sentDate: DateTime.Now));
			// The failed call adds nothing anywhere: sent items stays empty and drafts still holds
			// only the earlier draft.
			Assert.Equal(0, sentItems.Items.Count);
			Assert.Single(drafts.Items.Cast<MailItem>());
		}
	}
#pragma warning restore CS0618
}
