using System;
using System.Linq;
using Melvimex.OfficePlugin.Controllers.OutlookUtils;
using Melvimex.OfficePlugin.Utils;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Outlook.InMemory;
using Xunit;

namespace Melvimex.Tests.Plugin
{
	using Recipient = Melvimex.OfficePlugin.Models.Recipient;

#pragma warning disable CS0618 // the add-in's own legacy service locator and helpers
	/// <summary>
	/// Job 10's sent-items sync writes each sent secure message into the account's sent folder through 024
	/// FolderUtils.CreateMailInFolder: a Redemption session on Outlook's own MAPI session opens the folder by entry id and
	/// saves the mail there, which the add-in then reopens through Outlook. On the add-in's services (see AddinServices)
	/// and the in-memory Outlook.
	/// </summary>
	public class SyncSentItemsTests : IDisposable
	{
		private readonly OutlookApp _app = new OutlookApp("Alice", "alice@example.com");
		private readonly AddinExpress.MSO.ADXAddinModule _previousAddin = OutlookActions.Addin;

		public SyncSentItemsTests()
		{
			AddinServices.Build(_app);

			// Folders are looked up through the module Outlook loaded, as on the host.
			var module = new AddinExpress.MSO.ADXAddinModule();
			module.Connect(_app, "Outlook", "16.0");
			OutlookActions.Addin = module;
		}

		public void Dispose()
		{
			OutlookActions.Addin = _previousAddin;
			AddinServices.Reset();
		}

		[Fact]
		public void A_synced_sent_message_is_created_as_sent_in_the_sent_folder_it_is_given()
		{
			var team = _app.Namespace.AddStore("Team mailbox");
			var sentItems = (MailFolder)team.GetDefaultFolder(OlDefaultFolders.olFolderSentMail);
			var sentOn = new DateTime(2026, 3, 4, 10, 30, 0);

			var mail = FolderUtils.CreateMailInFolder(sentItems.EntryID, team.StoreID, "team@example.com", "Quarterly figures", "<p>secure</p>",
				new[] { new Recipient("bob@example.com", "Bob", Melvimex.OfficePlugin.Models.MapiRecipientType.MapiTo) }, sentDate: sentOn);

			Assert.NotNull(mail);
			Assert.Same(mail, Assert.Single(sentItems.Items.Cast<MailItem>()));
			Assert.Equal(("Quarterly figures", "team@example.com", true, sentOn), (mail.Subject, mail.SenderEmailAddress, mail.Sent, mail.SentOn));
			Assert.Contains("secure", mail.HTMLBody);
			var recipient = Assert.Single(mail.Recipients.Cast<Microsoft.Office.Interop.Outlook.Recipient>());
			Assert.Equal(("bob@example.com", Melvimex.OfficePlugin.Models.MapiRecipientType.MapiTo), (recipient.Address, recipient.Type));
		}

		[Fact]
		public void Without_a_folder_the_mail_is_an_unsent_draft_of_the_default_store_and_an_unknown_folder_creates_none()
		{
			var drafts = _app.Namespace.DefaultStore.GetDefaultFolder(OlDefaultFolders.olFolderDrafts);

			var draft = FolderUtils.CreateMailInFolder(null, null, "alice@example.com", "draft", "<p>text</p>");

			Assert.Same(draft, Assert.Single(drafts.Items.Cast<MailItem>()));
			Assert.False(draft.Sent);

			var sentItems = _app.Namespace.DefaultStore.GetDefaultFolder(OlDefaultFolders.olFolderSentMail);
			Assert.Null(FolderUtils.CreateMailInFolder("00000000000000000000000000000000", _app.Namespace.DefaultStore.StoreID, "alice@example.com", "lost", sentDate: DateTime.Now));
			Assert.Equal(0, sentItems.Items.Count);
			Assert.Single(drafts.Items.Cast<MailItem>());
		}
	}
#pragma warning restore CS0618
}
