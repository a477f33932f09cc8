/*
 * Tests the Outlook interop layer against the in-memory Outlook from
 * Microsoft.Office.Interop.Outlook.InMemory: sessions, event publishing, recipients, Outlook mode,
 * COM release, mail headers, icons, draft state and user properties. Small recorder classes
 * replace the releaser, the event throttler and the property store, so the tests can see what was
 * released, throttled or written. Each call to NewCache, and so each NewHeaderStore, builds its
 * own service provider. Nothing cached by one store is therefore seen by another. The last test
 * uses a Redemption session and a new item in its Drafts folder instead of the in-memory mail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvimex.Caching;
using Melvimex.Common.Throttler.Contracts;
using Melvimex.Extensions.Caching;
using Melvimex.Interop.Manager;
using Melvimex.Interop.Model;
using Melvimex.Interop.Model.Contracts;
using Melvimex.Interop.Provider;
using Melvimex.Interop.Publisher;
using Melvimex.Mail;
using Melvimex.Messages;
using Melvimex.Office.Interop;
using Melvimex.Office.Interop.Mail;
using Melvimex.Office.Interop.Messages;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Outlook.InMemory;
using Xunit;
using MailItem = Microsoft.Office.Interop.Outlook.MailItem;
using Recipient = Melvimex.Interop.Model.Recipient;

namespace Melvimex.Tests.Interop
{
	using Mail = Microsoft.Office.Interop.Outlook.InMemory.Mail;

	public class InteropTests
	{
		private const string PR_ICON_INDEX = "http://schemas.microsoft.com/mapi/proptag/0x10800003";
		private const string PR_TRANSPORT_MESSAGE_HEADERS = "http://schemas.microsoft.com/mapi/proptag/0x007D001E";

		private sealed class RecordingReleaser : IComObjectReleaser
		{
			public List<object> Released { get; } = new List<object>();

			/// <summary>
			/// Records objects in the order they are released and always reports success, so the
			/// COM manager never sees a failed release.
			/// </summary>
			public bool TryRelease(object comObject)
			{
				Released.Add(comObject);
				return true;
			}
		}

		private sealed class RecordingThrottler : IEventThrottler<MailItemEventArgs>
		{
			public List<MailItemEventArgs> Calls { get; } = new List<MailItemEventArgs>();

			/// <summary>
			/// Records the call and then passes the event on, so the publisher's own subscribers
			/// still receive it.
			/// </summary>
			public void Invoke(EventHandler<MailItemEventArgs> eventHandler, object sender, MailItemEventArgs eventArgs)
			{
				Calls.Add(eventArgs);
				eventHandler?.Invoke(sender, eventArgs);
			}
		}

		private sealed class EntryIdResolver : IMelvimexMessageIdResolver
		{
			public MelvimexMessageId GetOrCreate(MailItem mailItem) => new MelvimexMessageId(mailItem.EntryID);

			public MelvimexMessageId GetOrCreate(string mailEntryId) => new MelvimexMessageId(mailEntryId);
		}

		private sealed class RecordingPropertyStore : IMailPropertyStore
		{
			public List<(string Uri, object Value, MailItem Mail)> Written { get; } = new List<(string, object, MailItem)>();

			/// <summary>
			/// Records each write instead of storing it, and ignores doSave.
			/// </summary>
			public void Set(string propertyUri, object propertyValue, MailItem mailItem, bool doSave = false) => Written.Add((propertyUri, propertyValue, mailItem));
		}

		private static ComObjectManager NewComManager() => new ComObjectManager(new ComObjectReleaser(NullLogger<ComObjectReleaser>.Instance));

		private static ICacheProvider NewCache()
		{
			var services = new ServiceCollection();
			services.AddCachingServices();
			return services.BuildServiceProvider().CreateScope().ServiceProvider.GetRequiredService<ICacheProvider>();
		}

		private static MailHeaderStore NewHeaderStore() =>
			new MailHeaderStore(new MailHeaderValueCacheProvider(NewCache()), NewComManager(), NullLogger<MailHeaderStore>.Instance);

		[Fact]
		public void InspectorSessionsStartOnceActivateAndEnd()
		{
			var app = new OutlookApp();
			var inspector = new Mail(app).Display();
			var manager = new InspectorSessionManager();
			var provider = new InspectorSessionProvider(manager);
			var started = 0;
			var listedWhenEnded = false;
			manager.SessionStarted += (s, e) => started++;
			manager.SessionEnded += (s, e) => listedWhenEnded = manager.Sessions.Contains(e.InspectorSession);

			manager.StartSession(inspector);
			manager.StartSession(inspector);
			// Starting a second session for the same inspector raises SessionStarted only once.
			// The session is not active until ActivateSession is called.
			Assert.Equal(1, started);
			Assert.Null(provider.Active);

			manager.ActivateSession(inspector);
			// Sessions are looked up by the inspector's hash code.
			Assert.Same(provider.ById(inspector.GetHashCode()), provider.Active);

			manager.DeactivateSession(inspector);
			Assert.Null(provider.Active);

			manager.EndSession(inspector);
			// SessionEnded fires while the ending session is still listed in Sessions; it is
			// removed afterwards.
			Assert.True(listedWhenEnded);
			Assert.Empty(manager.Sessions);
		}

		[Fact]
		public void PublisherReportsTheMailOfTheSessionAndDropsUnknownOnes()
		{
			var app = new OutlookApp();
			var mail = new Mail(app) { Subject = "hello" };
			var inspector = mail.Display();
			var manager = new InspectorSessionManager();
			var throttler = new RecordingThrottler();
			var publisher = new MailItemEventPublisher(new InspectorSessionProvider(manager), throttler);
			var sent = new List<IMailItem>();
			var recipientsChanged = 0;
			publisher.Sent += (s, e) => sent.Add(e.MailItem);
			publisher.RecipientsChanged += (s, e) => recipientsChanged++;

			publisher.OnRecipientsChanged();
			publisher.OnSent(inspector.GetHashCode());
			Assert.Empty(throttler.Calls);
			// With no session for the inspector yet, both events are dropped and none of them
			// reaches the throttler.
			Assert.Empty(sent);

			manager.StartSession(inspector);
			manager.ActivateSession(inspector);
			publisher.OnRecipientsChanged();
			publisher.OnSent(inspector.GetHashCode());

			Assert.Equal(1, recipientsChanged);
			// RecipientsChanged and Sent each reached a subscriber, but only one of the two went
			// through the throttler.
			Assert.Single(throttler.Calls);
			Assert.Equal(inspector.GetHashCode(), Assert.Single(sent).Owner.Id);
		}

		[Fact]
		public void AddedRecipientsReachTheOutlookMailWithTheirType()
		{
			var app = new OutlookApp();
			var mail = new Mail(app);
			var session = new InspectorSession(1, mail.Display());

			session.MailItem.AddRecipients(new IRecipient[] { new Recipient("bob@example.org", OutlookRecipientType.Cc) });

			var added = Assert.Single(mail.RecipientList.List.Cast<MailRecipient>());
			Assert.Equal((int)OlMailRecipientType.olCC, added.Type);
			// The added recipient is stored on the Outlook mail as resolved, with Cc mapped to
			// olCC.
			Assert.True(added.Resolved);
			Assert.Equal(OutlookRecipientType.Cc, Assert.Single(session.MailItem.Recipients).Type);
		}

		[Fact]
		public void OutlookModeFollowsTheOpenExplorers()
		{
			var app = new OutlookApp();
			var outlook = new OutlookApplication(app);
			Assert.Equal(OutlookMode.Normal, outlook.GetOutlookMode());

			((ExplorerWindow)app.ActiveExplorer()).Close();
			// Closing the only explorer switches the mode from Normal to Headless.
			Assert.Equal(OutlookMode.Headless, outlook.GetOutlookMode());
		}

		[Fact]
		public void ManagedReleasesEveryAcquiredObjectAlsoWhenUseThrows()
		{
			var releaser = new RecordingReleaser();
			var com = new ComObjectManager(releaser);
			var first = new object();
			var second = new object();

			Assert.Throws<InvalidOperationException>(() =>
				com.Managed(() => first, _ => second, new Func<object, int>(_ => throw new InvalidOperationException())));

			// Both acquired objects are released, in the order they were acquired, even though the
			// use step throws.
			Assert.Equal(new[] { first, second }, releaser.Released);
		}

		[Fact]
		public void HeadersWrittenOnADraftAreReadBackAndRemoved()
		{
			var app = new OutlookApp();
			var mail = new Mail(app);
			var id = new MelvimexMessageId();

			Assert.True(NewHeaderStore().Set(new List<(string, string)> { ("X-Melvimex-DLP", "1.2"), ("X-Other", "b") }, mail, id));

			// A fresh store has an empty cache, so the value comes from the mail itself.
			Assert.Equal("1.2", NewHeaderStore().Get("x-melvimex-dlp", mail, id));

			var store = NewHeaderStore();
			store.Remove("X-Melvimex-DLP", mail, id);
			// Remove drops only the named header; X-Other is still read back.
			Assert.Null(store.Get("X-Melvimex-DLP", mail, id));
			Assert.Equal("b", store.Get("X-Other", mail, id));
		}

		[Fact]
		public void HeadersOfAReceivedMailAreReadFromItsTransportHeaders()
		{
			var app = new OutlookApp();
			var mail = new Mail(app);
			mail.Properties.SetProperty(PR_TRANSPORT_MESSAGE_HEADERS,
				"Received: from localhost\r\nX-Melvimex-GuestMessageShareToken: abc\r\n def\r\nSubject: hi\r\n");

			// The folded continuation line " def" is joined to the value, which gives "abc def".
			Assert.Equal("abc def", NewHeaderStore().Get("X-Melvimex-GuestMessageShareToken", mail, new MelvimexMessageId()));
			Assert.Null(NewHeaderStore().Get("X-Missing", mail, new MelvimexMessageId()));
		}

		[Fact]
		public void IconIsSetOnTheMailFoundByEntryId()
		{
			var app = new OutlookApp();
			var mail = new Mail(app) { Subject = "secure" };
			// Saving gives the mail the EntryID that SetIcon looks it up by.
			mail.Save();
			var properties = new RecordingPropertyStore();
			var icons = new MailIconUtilities(
				new ComObjectReleaser(NullLogger<ComObjectReleaser>.Instance),
				new EntryIdResolver(),
				NullLogger<MailIconUtilities>.Instance,
				new MailIconIndexResolver(),
				properties,
				new MailStore(new OutlookApplication(app)),
				null);

			icons.SetIcon(mail.EntryID, MailIcon.SecureReply);
			icons.SetIcon("no-such-entry", MailIcon.Lock);

			// The unknown entry id writes nothing, so only the write for the saved mail is
			// recorded.
			var written = Assert.Single(properties.Written);
			Assert.Equal(PR_ICON_INDEX, written.Uri);
			Assert.Equal(new MailIconIndexResolver().GetIconIndex(MailIcon.SecureReply), written.Value);
			Assert.Same(mail, written.Mail);
		}

		[Fact]
		public void ASentMailIsADraftOnlyAsTheActiveInlineResponse()
		{
			var app = new OutlookApp();
			var draft = new Mail(app);
			Assert.True(draft.IsMailDraft());
			Assert.False(draft.IsSavedAsDraft());
			draft.Save();
			// A new mail counts as a draft at once, but counts as saved as a draft only after
			// Save.
			Assert.True(draft.IsSavedAsDraft());

			var received = app.Deliver(new Mail(app) { Subject = "in" });
			Assert.False(received.IsMailDraft());

			((ExplorerWindow)app.ActiveExplorer()).SetInlineResponse(received);
			// A delivered mail counts as a draft only while it is the explorer's inline response.
			Assert.True(received.IsMailDraft());
		}

		[Fact]
		public void CachedUserPropertiesIgnoreNameCaseAndBlankNames()
		{
			var cache = new UserPropertyValueCacheProvider(NewCache());
			var id = new MelvimexMessageId();

			cache.Set(id, "Status", "sent");
			cache.Set(id, " ", "ignored");

			Assert.Equal("sent", cache.Get(id, "status"));
			// Setting a value under a blank name is ignored, and a blank name reads back as null.
			Assert.Null(cache.Get(id, " "));
			// Values are kept per message id, so a different id sees nothing.
			Assert.Null(cache.Get(new MelvimexMessageId(), "Status"));
		}

		[Fact]
		public void AppendingAValueInsideAnExistingEntryStillAddsItAsItsOwnEntry()
		{
			var mail = Redemption.RedemptionLoader.new_RDOSession().GetDefaultFolder(Redemption.rdoDefaultFolders.olFolderDrafts).Items.Add();
			var store = new RdoUserPropertyStore(new UserPropertyValueCacheProvider(NewCache()), NewComManager(), NullLogger<UserPropertyStore>.Instance, null);
			var id = new MelvimexMessageId();

			store.Set("Files", "report.pdf", mail, id, appendValueIfPropertyAlreadyExists: true);
			store.Set("Files", "port.pdf", mail, id, appendValueIfPropertyAlreadyExists: true);

			// "port.pdf" is contained in "report.pdf", so a substring check would treat it as
			// already present. The store still appends it as its own entry, joined with '|'.
			Assert.Equal("report.pdf|port.pdf", mail.UserProperties.Find("Files").Value);
		}
	}
}
