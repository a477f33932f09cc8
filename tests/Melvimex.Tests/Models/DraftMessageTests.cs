/*
 * Builds outgoing drafts through LegacyMelvimexMessageFactory and checks, against real add-in
 * code, how they handle attached files, recipients, highly confidential domains, backend
 * business-rule checks, analytics mapping, persisted preferences and sending. Every collaborator
 * is reached through the global MelvimexCore registry, so the constructor registers configuration,
 * scheduler, UI, analytics and domain rules before any draft is made, and Dispose closes the
 * drafts before removing those registrations. Dialog calls are captured as "Name:args" strings by
 * RecordingUi, and analytics events as (event, context) pairs by RecordingAnalytics. Backend tests
 * wrap their work in SignedInWithBackend and SignOut, and arm each TestBackend answer before the
 * call that triggers the request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Communication.Api.Models;
using Melvimex.Configuration;
using Melvimex.Core.Account.Model.Contracts;
using Melvimex.Extensions.Analytics;
using Melvimex.Internal;
using Melvimex.Internal.Account.Model;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Extensions;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Mail;
using Melvimex.Messages;
using Melvimex.Rules;
using Melvimex.Tests.Internal;
using Microsoft.Extensions.Options;
using Xunit;
using ClientLevel = Melvimex.Analytics.Models.Com.Melvimex.Client.BusinessRuleViolationContext.EViolationLevel;
using ClientRecipientType = Melvimex.Analytics.Models.Com.Melvimex.Client.RecipientContext.ERecipientType;
using ClientViolationType = Melvimex.Analytics.Models.Com.Melvimex.Client.BusinessRuleViolationContext.EViolationType;
using DraftType = Melvimex.Analytics.Models.Com.Melvimex.Client.ZofpDraftContext.EDraftType;
using EventLevel = Melvimex.Analytics.Models.Com.Melvimex.Client.BusinessRuleViolationChanged.EViolationLevel;
using EventViolationType = Melvimex.Analytics.Models.Com.Melvimex.Client.BusinessRuleViolationChanged.EViolationType;
using ExpirationAction = Melvimex.Analytics.Models.Com.Melvimex.MelvimexMessageSent.EExpirationAction;
using RecipientType = Melvimex.Recipients.RecipientType;

namespace Melvimex.Tests.Models
{
#pragma warning disable CS0618
	/// <summary>
	/// The task scheduler with its named queues (uploads run on "UploadQueue"), initialized as the add-in's start does;
	/// the one registered before is put back afterwards.
	/// </summary>
	public sealed class DraftTaskScheduler : IDisposable
	{
		/// <summary>
		/// Captured by a field initializer, which runs before the constructor body, so it holds
		/// whatever scheduler was registered before this fixture and Dispose can put it back.
		/// </summary>
		private readonly ITaskScheduler _previous = MelvimexCore.Get<ITaskScheduler>();
		/// <summary>
		/// Public so the test class constructor can register it; the fixture creates and
		/// initializes it but never registers it in MelvimexCore itself.
		/// </summary>
		public readonly MelvimexTaskScheduler Scheduler = new MelvimexTaskScheduler();

		/// <summary>
		/// xUnit builds a class fixture once per test class and shares it across that class's
		/// tests, so Initialize runs once, not once per test.
		/// </summary>
		public DraftTaskScheduler() => Scheduler.Initialize();

		/// <summary>
		/// The scheduler is disposed first, then the registry is restored; if nothing was
		/// registered before, the entry is removed, so the registry never keeps pointing at the
		/// disposed scheduler.
		/// </summary>
		public void Dispose()
		{
			((IDisposable)Scheduler).Dispose();
			if (_previous != null)
			{
				MelvimexCore.Set(_previous);
			}
			else
			{
				MelvimexCore.Remove<ITaskScheduler>();
			}
		}
	}

	/// <summary>
	/// Part 013's outgoing message (the draft the compose pane works on), built as the add-in builds it: by
	/// LegacyMelvimexMessageFactory, its services taken from MelvimexCore as ContainerBuilder registers them. The dialogs
	/// (WPF) are played by a recording UI controller; no account is signed in, so nothing reaches the backend.
	/// </summary>
	[Collection(nameof(MelvimexCoreGlobals))]
	public class DraftMessageTests : IDisposable, IClassFixture<DraftTaskScheduler>
	{
		/// <summary>
		/// Plays the add-in's dialogs (WPF, which can't run here): records each call and answers the in-use prompt from a
		/// queue. A proxy, because the interface names WPF types this test assembly doesn't reference.
		/// </summary>
		private sealed class RecordingUi : System.Runtime.Remoting.Proxies.RealProxy
		{
			/// <summary>
			/// Each entry is the method name with every "Show" removed, then ":" and the
			/// in-arguments joined by ":"; ShowInUseFileError("locked.docx") gives
			/// "InUseFileError:locked.docx", and a call without arguments gives a trailing colon,
			/// as in "FileCountWarning:".
			/// </summary>
			public readonly List<string> Calls = new List<string>();
			/// <summary>
			/// Answers are consumed in order, one per in-use prompt; once the queue is empty Cancel
			/// is returned, so a retry loop in the code under test ends instead of spinning.
			/// </summary>
			public readonly Queue<DialogResult> InUseAnswers = new Queue<DialogResult>();

			public RecordingUi() : base(typeof(IUIController)) { }

			/// <summary>
			/// Every call on the returned object is routed to Invoke below, so one instance plays
			/// the whole IUIController interface.
			/// </summary>
			public IUIController Controller => (IUIController)GetTransparentProxy();

			public override System.Runtime.Remoting.Messaging.IMessage Invoke(System.Runtime.Remoting.Messaging.IMessage message)
			{
				var call = (System.Runtime.Remoting.Messaging.IMethodCallMessage)message;
				var method = (System.Reflection.MethodInfo)call.MethodBase;
				// string.Join turns each argument into text with ToString; the size warning's
				// arguments "big.iso", 1.5 and 1 become
				// "FileSizeToLargeForSecureEmailWarning:big.iso:1.5:1".
				Calls.Add(method.Name.Replace("Show", "") + ":" + string.Join(":", call.InArgs));
				object result = null;
				if (method.Name == nameof(IUIController.ShowInUseFileError))
				{
					// This is the only method with a scripted answer; enqueuing Retry then Cancel
					// makes the add-in prompt twice and then give up.
					result = InUseAnswers.Count > 0 ? InUseAnswers.Dequeue() : DialogResult.Cancel;
				}
				else if (method.ReturnType.IsValueType && method.ReturnType != typeof(void))
				{
					// A value-type return can't be null, so it gets its default (false for bool,
					// the zero member for an enum); reference-type and void returns stay null.
					result = Activator.CreateInstance(method.ReturnType);
				}
				// No out or ref arguments are returned, so interface methods with out parameters
				// leave them at their defaults.
				return new System.Runtime.Remoting.Messaging.ReturnMessage(result, null, 0, call.LogicalCallContext, call);
			}
		}

		/// <summary>
		/// Keeps the pre-event object and the context of each analytics call; schema and account id
		/// are dropped because no test asserts on them.
		/// </summary>
		private sealed class RecordingAnalytics : IAnalyticsLogger
		{
			public readonly List<Tuple<object, object>> Events = new List<Tuple<object, object>>();
			/// <summary>
			/// The lock guards Add when events are logged from scheduler threads rather than the
			/// test thread.
			/// </summary>
			public void LogAnalyticsEvent(object preEventData, string schema, object contextData, string accountId) { lock (Events) Events.Add(Tuple.Create(preEventData, contextData)); }
			/// <summary>
			/// The queued variant records at once, same as the direct one, so a test sees an event
			/// as soon as the add-in logs it.
			/// </summary>
			public void LogAnalyticsEventInQueue(object preEventData, string schema, object contextData, string accountId) => LogAnalyticsEvent(preEventData, schema, contextData, accountId);
		}

		/// <summary>
		/// xUnit builds a new instance of this class per test, so the UI log, analytics log,
		/// configuration and folder all start empty for each test.
		/// </summary>
		private readonly RecordingUi _ui = new RecordingUi();
		private readonly RecordingAnalytics _analytics = new RecordingAnalytics();
		private readonly SystemConfiguration _configuration = new SystemConfiguration();
		/// <summary>
		/// The "N" format gives 32 hex digits without hyphens, so each instance gets its own folder
		/// name under the temp path.
		/// </summary>
		private readonly string _folder = Path.Combine(Path.GetTempPath(), "melvimex-draft-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Every draft the test creates is kept here so Dispose can close it while the services it
		/// relies on are still registered.
		/// </summary>
		private readonly List<IMelvimexMessageOutlookEmail> _drafts = new List<IMelvimexMessageOutlookEmail>();

		public DraftMessageTests(DraftTaskScheduler scheduler)
		{
			// Runs before the registrations below; the domain rules built afterwards resolve
			// IOptionsMonitor<SystemConfiguration> from MelvimexCore, which this class never sets
			// itself.
			MelvimexCoreGlobals.Use(_configuration);
			// The shared fixture's scheduler is registered per test; the fixture, not this
			// Dispose, restores the previous one.
			MelvimexCore.Set<ITaskScheduler>(scheduler.Scheduler);
			// The program hands these out through its service provider (IOptions and IOptionsMonitor of the configuration).
			MelvimexCore.Set<IOptions<SystemConfiguration>>(Microsoft.Extensions.Options.Options.Create(_configuration));
			MelvimexCore.Set<IUIController>(_ui.Controller);
			MelvimexCore.Set<IAnalyticsLogger>(_analytics);
			// Built per test against the options monitor, so the highly confidential domains a
			// test sets on _configuration drive IsHighlyConfidentialMessage.
			MelvimexCore.Set<IHighlyConfidentialDomainsRules>(new HighlyConfidentialDomainsRules(MelvimexCore.Get<IOptionsMonitor<SystemConfiguration>>()));
			// Holds the files LocalFile writes and the persistent data store, so one recursive
			// delete in Dispose removes them all.
			Directory.CreateDirectory(_folder);
		}

		public void Dispose()
		{
			// Drafts are closed before the services are removed, because closing can still use
			// them; each close gets at most five seconds, and a timeout is not treated as a
			// failure.
			foreach (var draft in _drafts)
			{
				draft.Close().Wait(TimeSpan.FromSeconds(5));
			}
			MelvimexCore.Remove<IUIController>();
			MelvimexCore.Remove<IOptions<SystemConfiguration>>();
			MelvimexCore.Remove<IAnalyticsLogger>();
			MelvimexCore.Remove<IHighlyConfidentialDomainsRules>();
			// A file still held open makes the recursive delete throw IOException, which is
			// swallowed so cleanup never fails the test.
			try { Directory.Delete(_folder, true); } catch (IOException) { }
		}

		private IMelvimexMessageOutlookEmail NewDraft(bool sendWithMelvimex = false)
		{
			// Each draft gets a fresh random message id, so drafts in one test never share
			// persisted or validated state.
			var draft = (IMelvimexMessageOutlookEmail)new LegacyMelvimexMessageFactory().CreateDraft(new MelvimexMessageId(Guid.NewGuid()), sendWithMelvimex);
			_drafts.Add(draft);
			return draft;
		}

		private string LocalFile(string name, int bytes = 10)
		{
			var path = Path.Combine(_folder, name);
			// The file holds the given number of zero bytes, 10 by default, so only its name and
			// size matter to the tests.
			File.WriteAllBytes(path, new byte[bytes]);
			return path;
		}

		[Fact]
		public void Attaching_a_local_file_lists_it_once_and_switches_the_draft_to_secure_sending()
		{
			var draft = NewDraft();
			var path = LocalFile("report.pdf");

			// isAttachedViaMelvimex marks the file as attached through the add-in rather than by
			// Outlook, which is what switches secure sending on here.
			var file = draft.MessageFiles.AddFileByPath(path, isAttachedViaMelvimex: true);

			Assert.NotNull(file);
			Assert.Equal("report.pdf", file.Identifier.Name);
			Assert.True(file.IsAttachedViaMelvimex);
			Assert.True(draft.SendWithMelvimex);
			// A second add of the same path returns null instead of a second entry, and the file
			// count stays at one.
			Assert.Null(draft.MessageFiles.AddFileByPath(path, isAttachedViaMelvimex: true));
			Assert.Single(draft.MessageFiles.Files);

			// Secure sending switched on: the add-in reports it with the draft's context (a new conversation, secure before: off).
			var secureSend = _analytics.Events.Select(e => e.Item1).OfType<Melvimex.Analytics.Models.Com.Melvimex.Client.SecureSendChanged>().Single();
			Assert.True(secureSend.SecureSendEnabled);
			var context = _analytics.Events.Select(e => e.Item2).OfType<Melvimex.Analytics.Models.Com.Melvimex.Client.ContextSecureSendChanged>().Single();
			Assert.Equal(DraftType.NEW_CONVERSATION, context.ZofpDraftContextClient.DraftType);
			// The context records the draft's state from before the switch, hence off while the
			// event itself says enabled.
			Assert.False(context.ZofpDraftContextClient.SecureSendEnabled);

			// RemoveFiles matches by name and returns how many files it removed.
			Assert.Equal(1, draft.MessageFiles.RemoveFiles("report.pdf"));
			Assert.Empty(draft.MessageFiles.Files);
		}

		[Fact]
		public void A_locked_file_is_offered_for_retry_and_an_unreadable_file_is_refused_with_its_warning()
		{
			var draft = NewDraft();
			var path = LocalFile("locked.docx");

			// FileShare.None holds the file exclusively, so the add-in's own open fails as if
			// another program had the file in use.
			using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
			{
				_ui.InUseAnswers.Enqueue(DialogResult.Retry);
				_ui.InUseAnswers.Enqueue(DialogResult.Cancel);
				// With Retry then Cancel queued, the add prompts once, retries, prompts again,
				// then returns null.
				Assert.Null(draft.MessageFiles.AddFileByPath(path));
			}
			// The assertion runs after the using block has released the file, and shows two
			// prompts, each carrying only the file name.
			Assert.Equal(new[] { "InUseFileError:locked.docx", "InUseFileError:locked.docx" }, _ui.Calls);

			// A file even this (root) user may not read: a write-only kernel attribute, as an access-denied file on Windows.
			_ui.Calls.Clear();
			Assert.Null(draft.MessageFiles.AddFileByPath("/sys/bus/platform/drivers_probe"));
			// The warning carries the file name without its directory, and no in-use prompt is
			// shown for this kind of failure.
			Assert.Equal(new[] { "UnauthorizedFileAccessWarning:drivers_probe" }, _ui.Calls);
			Assert.Empty(draft.MessageFiles.Files);
		}

		[Fact]
		public void Forwarding_attaches_a_received_file_once_as_a_secured_file_already_on_the_server()
		{
			var draft = NewDraft();
			var conversation = new MelvimexIncomingConversation("conversation-1");
			// Id, name and size of the received file are what the draft's file must copy over.
			var incoming = new MelvimexIncomingFile(conversation, new FileInResponse { Id = "file-7", Name = "contract.pdf", Size = 2048, Downloadable = true }, 1);

			var file = draft.MessageFiles.AddFileFromIncoming(incoming);

			Assert.NotNull(file);
			// The server id of the received file is carried over, so the draft refers to the
			// existing server file.
			Assert.Equal("file-7", file.OnServerID);
			Assert.Equal("contract.pdf", file.Identifier.Name);
			Assert.Equal(2048, file.Identifier.Size);
			Assert.True(file.IsAttachedViaMelvimex);
			Assert.True(file.Secured);
			Assert.True(draft.SendWithMelvimex);
			// Adding the same incoming file a second time returns null, as with a duplicate path.
			Assert.Null(draft.MessageFiles.AddFileFromIncoming(incoming));
			Assert.Single(draft.MessageFiles.Files);
		}

		[Fact]
		public void A_draft_holds_at_most_50_files_adds_those_before_the_cap_and_warns_once()
		{
			var draft = NewDraft();
			// Forty-nine files by loader leave room for exactly one more under the cap of 50.
			for (var i = 0; i < 49; i++)
			{
				Assert.NotNull(draft.MessageFiles.AddFileByLoader(new MelvimexFileIdentifier("f" + i, 1, "id" + i), Task.FromResult<string>(null)));
			}
			// A duplicate identifier is not added.
			Assert.Null(draft.MessageFiles.AddFileByLoader(new MelvimexFileIdentifier("f0", 1, "id0"), Task.FromResult<string>(null)));

			// Three paths in one call against one free slot: only the first fits, and the other
			// two are refused.
			var added = draft.MessageFiles.AddFilesByPath(new[] { LocalFile("a.txt"), LocalFile("b.txt"), LocalFile("c.txt") }).ToList();

			Assert.Equal(new[] { "a.txt" }, added.Select(f => f.Identifier.Name));
			Assert.Equal(50, draft.MessageFiles.Files.Count);
			Assert.Null(draft.MessageFiles.AddFileByLoader(new MelvimexFileIdentifier("late", 1, "late"), Task.FromResult<string>(null)));
			// One warning in total: the two refused in the batch and the late single add all
			// produce the same single FileCountWarning entry.
			Assert.Equal(new[] { "FileCountWarning:" }, _ui.Calls);
		}

		[Fact]
		public void A_file_over_the_secure_size_limit_is_refused_only_when_attached_through_the_add_in()
		{
			// With a limit of 1 the warning shows 1.5 for the file: 1536 × 1024 = 1,572,864 bytes,
			// and 1,572,864 / 1,048,576 = 1.5, so size and limit are compared in the same units of
			// 1,048,576 bytes.
			_configuration.MaxSizeForAttachmentsToSendSecurely = 1;
			var draft = NewDraft();
			var big = LocalFile("big.iso", 1536 * 1024);

			Assert.Null(draft.MessageFiles.AddFileByPath(big, isAttachedViaMelvimex: true));
			Assert.Equal(new[] { "FileSizeToLargeForSecureEmailWarning:big.iso:1.5:1" }, _ui.Calls);

			// Attached by Outlook itself: no limit applies here.
			Assert.NotNull(draft.MessageFiles.AddFileByPath(big));

			// A limit of 0 means none.
			_configuration.MaxSizeForAttachmentsToSendSecurely = 0;
			// A fresh draft is used because the first already holds big.iso, and a second add of
			// that path would be refused as a duplicate.
			Assert.NotNull(NewDraft().MessageFiles.AddFileByPath(big, isAttachedViaMelvimex: true));
			// Still just the first warning: neither the Outlook attach nor the add under a limit
			// of 0 showed a dialog.
			Assert.Single(_ui.Calls);
		}

		[Fact]
		public void Recipients_are_added_once_and_only_with_a_valid_address()
		{
			var draft = NewDraft();
			// A draft without recipients can't be sent yet.
			Assert.False(draft.CanTrySend);

			draft.Recipients.AddRecipient(new EmailAddress("anna@example.org"), false);
			// The address differs only in case, so it counts as the same recipient; the first
			// entry is kept with its To type and the CC request is dropped.
			draft.Recipients.AddRecipient(new EmailAddress("ANNA@example.org"), false, type: RecipientType.CC);
			// An invalid address is skipped silently, without a dialog call.
			draft.Recipients.AddRecipient(new EmailAddress("not an address"), false);
			draft.Recipients.AddRecipient(new EmailAddress("bob@example.org"), false, type: RecipientType.BCC);

			Assert.Equal(new[] { "anna@example.org", "bob@example.org" }, draft.Recipients.Recipients.Select(r => r.Contact.EmailAddress.Canonical));
			Assert.True(draft.CanTrySend);
			Assert.True(draft.Recipients.RecipientsInBCC());
			// ToModel maps the recipient types into the API model, so the BCC recipient reaches
			// the model as Bcc.
			Assert.Equal(new ERecipientType?[] { ERecipientType.To, ERecipientType.Bcc }, draft.Recipients.ToModel().Select(r => r.RecipientType));

			// Removal is asynchronous and is waited on, so the BCC check that follows sees its
			// result.
			draft.Recipients.RemoveRecipientAsync(new EmailAddress("bob@example.org")).Wait();
			Assert.False(draft.Recipients.RecipientsInBCC());
		}

		[Fact]
		public void A_recipient_removed_added_again_and_moved_to_cc_in_outlook_is_listed_once_as_cc()
		{
			var draft = NewDraft();
			MelvimexAddresseeBase[] Anna(RecipientType type) => new[] { new MelvimexAddresseeBase { EmailAddress = new EmailAddress("anna@example.org"), AddresseeType = type } };

			// SetRecipients replaces the list with Outlook's, so four calls play add, remove all,
			// add again and move to CC.
			draft.Recipients.SetRecipients(Anna(RecipientType.To));
			draft.Recipients.SetRecipients(new MelvimexAddresseeBase[0]);
			draft.Recipients.SetRecipients(Anna(RecipientType.To));
			draft.Recipients.SetRecipients(Anna(RecipientType.CC));

			var recipient = Assert.Single(draft.Recipients.Recipients);
			Assert.Equal(RecipientType.CC, recipient.RecipientType);
		}

		[Fact]
		public void A_draft_counts_as_highly_confidential_by_its_recipients_domains_unless_it_is_sent_securely()
		{
			// The list mixes a leading "@", upper case, ";" and spaces, yet still matches
			// lower-case recipient domains.
			_configuration.HighlyConfidentialDomains = "@Secret.example; vault.example";
			var draft = NewDraft();

			// No recipients yet, but domains are configured.
			Assert.True(draft.IsHighlyConfidentialMessage);

			draft.Recipients.AddRecipient(new EmailAddress("a@secret.example"), false);
			draft.Recipients.AddRecipient(new EmailAddress("b@vault.example"), false);
			Assert.True(draft.IsHighlyConfidentialMessage);
			// While highly confidential the draft shows no business-rule actions and no compliance results.
			Assert.Empty(draft.Validations.Actions);
			Assert.Empty(draft.Validation.SecurityComplianceResults);

			// One recipient outside the listed domains is enough to make the draft no longer
			// highly confidential.
			draft.Recipients.AddRecipient(new EmailAddress("c@example.org"), false);
			Assert.False(draft.IsHighlyConfidentialMessage);

			// "*" matches every domain, so the same three recipients make it highly confidential
			// again.
			_configuration.HighlyConfidentialDomains = "*";
			Assert.True(draft.IsHighlyConfidentialMessage);
			// Secure sending takes precedence over the domain rule.
			draft.SendWithMelvimex = true;
			Assert.False(draft.IsHighlyConfidentialMessage);
		}

		[Fact]
		public void Secure_sending_is_turned_off_without_error_on_a_highly_confidential_reply_whose_subject_was_changed()
		{
			_configuration.HighlyConfidentialDomains = "vault.example";
			var draft = NewDraft(sendWithMelvimex: true);
			draft.Recipients.AddRecipient(new EmailAddress("boss@vault.example"), false);
			// A reply whose original subject "Budget" differs from the current "Re: Budget 2025"
			// is the case the test name describes.
			draft.Conversation.IsReply = true;
			draft.Bodies.OriginalSubject = "Budget";
			draft.Bodies.BodyText = "See below.";
			draft.Conversation.Subject = "Re: Budget 2025";

			// Turning secure sending off is the step under test; the assertions show the draft
			// stays highly confidential and gets no action from the changed subject.
			draft.SendWithMelvimex = false;

			Assert.True(draft.IsHighlyConfidentialMessage);
			Assert.Empty(draft.Validations.Actions);
		}

		/// <summary>The sign documents of every message: one.</summary>
		private sealed class OneDocument : Melvimex.Core.Message.Provider.Contracts.IMelvimexNestDocumentsProvider
		{
			/// <summary>
			/// Every message id is reported as having sign documents, one document each, already
			/// prepared.
			/// </summary>
			public bool HasSignDocuments(Guid melvimexMessageId) => true;
			public IEnumerable<string> ByMelvimexMessageId(Guid melvimexMessageId) => new[] { "doc-1" };
			public Task<bool> CheckAreSignDocumentsPrepared(IAccount account, Guid melvimexMessageId) => Task.FromResult(true);
		}

		[Fact]
		public void A_message_with_sign_documents_ends_its_sign_session_only_once()
		{
#pragma warning disable CS0618
			// Kept so the registry's earlier provider can be put back after the test.
			var previous = MelvimexCore.Get<Melvimex.Core.Message.Provider.Contracts.IMelvimexNestDocumentsProvider>();
			MelvimexCore.Set<Melvimex.Core.Message.Provider.Contracts.IMelvimexNestDocumentsProvider>(new OneDocument());
			try
			{
				var validator = new Melvimex.Internal.Support.Validator.SignSessionValidator(_ui.Controller);
				var messageId = Guid.NewGuid();

				// The first call for a message id ends its session and returns true; the second
				// call for the same id returns false, so the validator remembers ids it has
				// already ended.
				Assert.True(validator.EvaluateEndingSession(messageId));
				Assert.False(validator.EvaluateEndingSession(messageId));
			}
			finally
			{
				// Removed first, then the earlier provider, if any, is set again, so no
				// OneDocument is left registered for later tests.
				MelvimexCore.Remove<Melvimex.Core.Message.Provider.Contracts.IMelvimexNestDocumentsProvider>();
				if (previous != null)
				{
					MelvimexCore.Set(previous);
				}
			}
#pragma warning restore CS0618
		}

		[Fact]
		public void Analytics_report_the_draft_type_expiry_and_business_rule_violations_in_their_own_terms()
		{
			// Each flag set below takes precedence over those set before it: reply-all over
			// reply-to-sender, over forward-single, over forward-all, over a new conversation.
			var conversation = (MelvimexMessageConversation)NewDraft().Conversation;
			Assert.Equal(DraftType.NEW_CONVERSATION, conversation.DetermineDraftType());
			conversation.IsForwardAllOriginalValue = true;
			Assert.Equal(DraftType.FORWARD_ALL, conversation.DetermineDraftType());
			conversation.IsForwardSingleOriginalValue = true;
			Assert.Equal(DraftType.FORWARD_SINGLE, conversation.DetermineDraftType());
			conversation.IsReplyToSenderOriginalValue = true;
			Assert.Equal(DraftType.REPLY_TO_SENDER, conversation.DetermineDraftType());
			conversation.IsReplyAllOriginalValue = true;
			Assert.Equal(DraftType.REPLY_TO_ALL, conversation.DetermineDraftType());

			// An expiry action results only when both the method and the flag are given; a null
			// for either gives null.
			Assert.Equal(ExpirationAction.REVOKE, ((ExpirationMethod?)ExpirationMethod.Revoke).GetMessageExpirationAction(true));
			Assert.Equal(ExpirationAction.DELETE, ((ExpirationMethod?)ExpirationMethod.Delete).GetMessageExpirationAction(true));
			Assert.Null(((ExpirationMethod?)ExpirationMethod.Revoke).GetMessageExpirationAction(null));
			Assert.Null(((ExpirationMethod?)null).GetMessageExpirationAction(true));

			// Blocking maps to ERROR, Warning to WARNING and Information to SUGGESTION in the
			// client context; the event mapping gives ERROR for both Blocking and Error.
			Assert.Equal(ClientLevel.ERROR, ActionType.Blocking.TransformViolationLevelContextClient());
			Assert.Equal(ClientLevel.WARNING, ActionType.Warning.TransformViolationLevelContextClient());
			Assert.Equal(ClientLevel.SUGGESTION, ActionType.Information.TransformViolationLevelContextClient());
			Assert.Equal(EventLevel.ERROR, ActionType.Blocking.TransformViolationLevelEventClient());
			Assert.Equal(EventLevel.ERROR, EViolationLevel.Error.TransformViolationLevelEventClient());
			Assert.Equal(EventLevel.SUGGESTION, EViolationLevel.Suggestion.TransformViolationLevelEventClient());

			// BCC violations have no place in the violation-changed event, but do in the client context.
			Assert.Null(EViolationType.BccRecipients.TransformViolationType());
			Assert.Equal(EventViolationType.FILES_TO_RECIPIENTS, EViolationType.FilesToRecipients.TransformViolationType());
			Assert.Equal(ClientViolationType.BCC_RECIPIENTS, ((EViolationType?)EViolationType.BccRecipients).TransformViolationTypeContextClient());
			Assert.Null(((EViolationType?)null).TransformViolationTypeContextClient());

			// Recipient types keep their names in the analytics terms.
			Assert.Equal(ClientRecipientType.CC, RecipientType.CC.TransformRecipientType());
			Assert.Equal(ClientRecipientType.BCC, RecipientType.BCC.TransformRecipientType());
		}

		/// <summary>
		/// Five findings: two finance rules sharing a suffix, two "limit" entries (the only ones
		/// with level error and showStopper true) for different recipients, and one human-error
		/// typo; the draft has only anna as recipient.
		/// </summary>
		private const string Violations = @"{ ""validDraft"": false, ""violations"": [
			{ ""id"": 1, ""businessRuleId"": ""correspondenceclass:finance"", ""violationType"": ""withTransport"", ""violationLevel"": ""warning"", ""violationCategory"": ""securitycompliance"", ""showStopper"": false, ""description"": ""Finance mail"", ""recipients"": [], ""files"": [] },
			{ ""id"": 2, ""businessRuleId"": ""wordlist:finance"", ""violationType"": ""withTransport"", ""violationLevel"": ""warning"", ""violationCategory"": ""securitycompliance"", ""showStopper"": false, ""description"": ""Word list"", ""recipients"": [], ""files"": [] },
			{ ""id"": 3, ""businessRuleId"": ""limit"", ""violationType"": ""withTransport"", ""violationLevel"": ""error"", ""violationCategory"": ""securitycompliance"", ""showStopper"": true, ""description"": ""Too many"", ""recipients"": [""anna@example.org""], ""files"": [] },
			{ ""id"": 4, ""businessRuleId"": ""limit"", ""violationType"": ""withTransport"", ""violationLevel"": ""error"", ""violationCategory"": ""securitycompliance"", ""showStopper"": true, ""description"": ""Too many"", ""recipients"": [""bob@example.org""], ""files"": [] },
			{ ""id"": 5, ""businessRuleId"": ""typo"", ""violationType"": ""withTransport"", ""violationLevel"": ""suggestion"", ""violationCategory"": ""humanerror"", ""showStopper"": false, ""description"": ""Typo"", ""recipients"": [], ""files"": [] } ] }";

		[Fact]
		public void The_backend_check_of_a_draft_turns_its_business_rule_violations_into_actions_and_closes_those_no_longer_reported()
		{
			// The backend is disposed only after SignOut has run in the finally block, so it is
			// never left registered once disposed.
			using (var backend = SignedInWithBackend())
			{
				try
				{
					var draft = NewDraft();
					// The sender is the address of the account signed in by SignedInWithBackend.
					draft.SetEmailAddress(new EmailAddress("me@example.org"));
					draft.Recipients.AddRecipient(new EmailAddress("anna@example.org"), false);

					// The answer is armed before the request; the returned task completes once the
					// backend has answered, which the next assertions wait on.
					var answered = backend.Answer(System.Net.HttpStatusCode.OK, Violations);
					Assert.True(draft.Validation.RevalidateEnvelopeAsync(System.Threading.CancellationToken.None).Wait(TimeSpan.FromSeconds(30)));
					Assert.True(answered.Wait(TimeSpan.FromSeconds(5)));
					// The check is sent as a PUT whose body lists the draft's recipients.
					Assert.Equal("PUT", backend.Method);
					Assert.Contains("anna@example.org", backend.Body);

					// The word list is covered by the correspondence class of the same name, both "limit" hits are one
					// action for the recipients of the draft, and a human-error finding is no compliance action.
					Assert.Equal(new[] { "correspondenceclass:finance", "limit" }, draft.Validations.Actions.Keys.OrderBy(k => k));
					// Both "limit" findings merge into one action whose items are the recipients,
					// limited to those actually on the draft.
					var limit = draft.Validations.Actions["limit"];
					Assert.True(limit.Blocking);
					Assert.Equal(new[] { "anna@example.org" }, limit.ForItems.OfType<IMelvimexRecipient>().Select(r => r.Contact.EmailAddress.Canonical));
					Assert.False(draft.Validation.IsValidatedAsCorrectMessageContent);
					Assert.False(draft.Validations.IsValid);

					// The user may dismiss (send anyway) a blocking rule, not a mere warning; dismissing is reported.
					Assert.True(draft.Validations.UserInteractionRequired);
					Assert.False(draft.Validations.Actions["correspondenceclass:finance"].CanIgnore);
					// Ignore returns true for the blocking action, and with that dismissal no
					// interaction is required any more.
					Assert.True(limit.Ignore());
					Assert.False(draft.Validations.UserInteractionRequired);
					// Single proves dismissing logged exactly one violation-changed event so far,
					// with the action's rule id, blocking flag and level.
					var dismissed = _analytics.Events.Select(e => e.Item1).OfType<Melvimex.Analytics.Models.Com.Melvimex.Client.BusinessRuleViolationChanged>().Single();
					Assert.Equal("limit", dismissed.BusinessRuleId);
					Assert.Equal(Melvimex.Analytics.Models.Com.Melvimex.Client.BusinessRuleViolationChanged.EViolationChangeType.DISMISSED, dismissed.ViolationChangeType);
					Assert.True(dismissed.Blocking);
					Assert.Equal(EventLevel.ERROR, dismissed.ViolationLevel);

					// Next check: only "limit" remains, still dismissed; the finance rule is closed and reported as untriggered.
					answered = backend.Answer(System.Net.HttpStatusCode.OK, @"{ ""validDraft"": false, ""violations"": [
						{ ""id"": 3, ""businessRuleId"": ""limit"", ""violationType"": ""withTransport"", ""violationLevel"": ""error"", ""violationCategory"": ""securitycompliance"", ""showStopper"": true, ""description"": ""Too many"", ""recipients"": [""anna@example.org""], ""files"": [] } ] }");
					Assert.True(draft.Validation.RevalidateEnvelopeAsync(System.Threading.CancellationToken.None).Wait(TimeSpan.FromSeconds(30)));
					Assert.True(answered.Wait(TimeSpan.FromSeconds(5)));

					// The finance action counts as handled because it was closed, and "limit"
					// because the user's dismissal carries over to the new report.
					Assert.True(draft.Validations.Actions["correspondenceclass:finance"].Handled);
					Assert.True(draft.Validations.Actions["limit"].Handled);
					// Filtered by rule id because the dismissal event for "limit" is also in the
					// log.
					var untriggered = _analytics.Events.Select(e => e.Item1).OfType<Melvimex.Analytics.Models.Com.Melvimex.Client.BusinessRuleViolationChanged>()
						.Single(e => e.BusinessRuleId == "correspondenceclass:finance");
					Assert.Equal(Melvimex.Analytics.Models.Com.Melvimex.Client.BusinessRuleViolationChanged.EViolationChangeType.UNTRIGGERED, untriggered.ViolationChangeType);
					Assert.Equal(EventLevel.WARNING, untriggered.ViolationLevel);
					Assert.Equal(EventViolationType.WITH_TRANSPORT, untriggered.ViolationType);
				}
				finally
				{
					SignOut();
				}
			}
		}

		[Fact]
		public void A_server_error_on_access_rights_becomes_an_error_action_also_when_no_recipient_lacks_security()
		{
			using (var backend = SignedInWithBackend())
			{
				try
				{
					var draft = NewDraft();
					draft.SetEmailAddress(new EmailAddress("me@example.org"));

					// validDraft is true and showStopper false here, yet the access-rights finding
					// still becomes an Error action, even with no recipients on the draft.
					var answered = backend.Answer(System.Net.HttpStatusCode.OK, @"{ ""validDraft"": true, ""violations"": [
						{ ""id"": 1, ""businessRuleId"": ""accessrights"", ""violationType"": ""accessRights"", ""violationLevel"": ""error"", ""violationCategory"": ""securitycompliance"", ""showStopper"": false, ""description"": ""Access rights missing"", ""recipients"": [], ""files"": [] } ] }");
					Assert.True(draft.Validation.RevalidateEnvelopeAsync(System.Threading.CancellationToken.None).Wait(TimeSpan.FromSeconds(30)));
					Assert.True(answered.Wait(TimeSpan.FromSeconds(5)));

					// ActionType.Error, not Blocking: this action is an error without being a show
					// stopper.
					Assert.Equal(ActionType.Error, draft.Validations.Actions["accessrights"].ActionType);
				}
				finally
				{
					SignOut();
				}
			}
		}

		[Fact]
		public void Resolving_a_trusted_recipients_warning_removes_only_the_recipients_it_names()
		{
			using (var backend = SignedInWithBackend())
			{
				try
				{
					var draft = NewDraft();
					draft.SetEmailAddress(new EmailAddress("me@example.org"));
					draft.Recipients.AddRecipient(new EmailAddress("anna@example.org"), false);
					draft.Recipients.AddRecipient(new EmailAddress("bob@example.org"), false);

					// The finding names only bob, one of the draft's two recipients.
					var answered = backend.Answer(System.Net.HttpStatusCode.OK, @"{ ""validDraft"": false, ""violations"": [
						{ ""id"": 1, ""businessRuleId"": ""trusted"", ""violationType"": ""trustedRecipients"", ""violationLevel"": ""warning"", ""violationCategory"": ""securitycompliance"", ""showStopper"": false, ""description"": ""Not trusted"", ""recipients"": [""bob@example.org""], ""files"": [] } ] }");
					Assert.True(draft.Validation.RevalidateEnvelopeAsync(System.Threading.CancellationToken.None).Wait(TimeSpan.FromSeconds(30)));
					Assert.True(answered.Wait(TimeSpan.FromSeconds(5)));

					// Resolving removes the named recipients from the draft and leaves the others.
					draft.Validations.Actions["trusted"].Resolve();

					Assert.Equal(new[] { "anna@example.org" }, draft.Recipients.Recipients.Select(r => r.Contact.EmailAddress.Canonical));
				}
				finally
				{
					SignOut();
				}
			}
		}

		/// <summary>
		/// Plays an interface of the incoming side without its backend: answers the given property getters, any other call
		/// with its default.
		/// </summary>
		private sealed class StandIn<T> : System.Runtime.Remoting.Proxies.RealProxy
		{
			/// <summary>
			/// Keys are property names without the "get_" prefix, such as "Messages" or
			/// "Conversation".
			/// </summary>
			private readonly Dictionary<string, object> _properties;

			public StandIn(Dictionary<string, object> properties) : base(typeof(T)) { _properties = properties; }

			public T Instance => (T)GetTransparentProxy();

			public override System.Runtime.Remoting.Messaging.IMessage Invoke(System.Runtime.Remoting.Messaging.IMessage message)
			{
				var call = (System.Runtime.Remoting.Messaging.IMethodCallMessage)message;
				var method = (System.Reflection.MethodInfo)call.MethodBase;
				object result = null;
				// A name found in the dictionary is answered with its value, even null; anything
				// else gets the default for a value-type return and null otherwise.
				if (!_properties.TryGetValue(method.Name.Replace("get_", ""), out result) && method.ReturnType.IsValueType && method.ReturnType != typeof(void))
				{
					result = Activator.CreateInstance(method.ReturnType);
				}
				return new System.Runtime.Remoting.Messaging.ReturnMessage(result, null, 0, call.LogicalCallContext, call);
			}
		}

		[Fact]
		public void Secure_sending_is_turned_on_for_a_forward_that_quotes_no_message_without_a_quote_warning()
		{
			var draft = NewDraft();
			// The received conversation holds one message with id 7, and the incoming message's
			// Conversation property returns it.
			var received = new StandIn<IMelvimexIncomingConversation>(new Dictionary<string, object> { ["Messages"] = new[] { new ConversationMessageResponse { Id = 7 } } });
			draft.Conversation.IncomingMessage = new StandIn<IMelvimexIncomingMessage>(new Dictionary<string, object> { ["Conversation"] = received.Instance }).Instance;
			draft.Conversation.IsForwardSingle = true;
			// No quoted message ids: the forward quotes none of the received messages.
			draft.Conversation.QuotedMessageIds = null;

			// Turning secure sending on for this forward stays on, and adds no forward-quote
			// action.
			draft.SendWithMelvimex = true;

			Assert.True(draft.SendWithMelvimex);
			Assert.DoesNotContain("direct:forwardQuoteIncludedInForward", draft.Validations.Actions.Keys);
		}

		[Fact]
		public void A_draft_reopened_after_a_failed_send_gets_back_its_secure_state_recipients_and_files_from_persistent_data()
		{
			// As MelvimexDraftMessageFactory does: preferences stored per message id, applied to the draft made anew.
			var store = new Melvimex.Collections.PersistentDataStore(new MelvimexPersistentData(Path.Combine(_folder, "persistent")), Microsoft.Extensions.Logging.Abstractions.NullLogger<Melvimex.Collections.PersistentDataStore>.Instance);
			var preferences = new Melvimex.Preferences.PreferencesManager(Microsoft.Extensions.Logging.Abstractions.NullLogger<Melvimex.Preferences.PreferencesManager>.Instance, store);
			var id = new MelvimexMessageId(Guid.NewGuid());
			// Both drafts get the same id, because preferences are stored and read back per
			// message id.
			var first = (IMelvimexMessageOutlookEmail)new LegacyMelvimexMessageFactory().CreateDraft(id);
			_drafts.Add(first);
			first.Recipients.AddRecipient(new EmailAddress("anna@example.org"), false, type: RecipientType.CC);
			first.MessageFiles.AddFileByPath(LocalFile("plan.xlsx"), isAttachedViaMelvimex: true);
			// Saving the first draft's secure state, CC recipient and add-in attached file must
			// succeed.
			Assert.True(preferences.SavePreferencesAsUserPropertyOnPersistenData(first));

			var reopened = (IMelvimexMessageOutlookEmail)new LegacyMelvimexMessageFactory().CreateDraft(id);
			_drafts.Add(reopened);
			// The draft made anew starts with secure sending off; only applying the preferences
			// restores it.
			Assert.False(reopened.SendWithMelvimex);
			// The "MelvimexPreferences" property stored for this id is read and applied to the new
			// draft.
			Assert.True(preferences.ApplyPreferences(reopened, store.GetPropertyValue(id, "MelvimexPreferences")));

			Assert.True(reopened.SendWithMelvimex);
			var recipient = Assert.Single(reopened.Recipients.Recipients);
			Assert.Equal("anna@example.org", recipient.Contact.EmailAddress.Canonical);
			Assert.Equal(RecipientType.CC, recipient.RecipientType);
			var file = Assert.Single(reopened.MessageFiles.Files);
			Assert.Equal("plan.xlsx", file.Identifier.Name);
			Assert.True(file.IsAttachedViaMelvimex);
		}

		[Fact]
		public void A_highly_confidential_recipient_that_blocks_secure_sending_turns_monitoring_off_and_detaches_the_files()
		{
			_configuration.HighlyConfidentialDomains = "vault.example";
			// With this flag the matching domain also blocks secure sending, not only marking the
			// draft highly confidential.
			_configuration.HighlyConfidentialDomainsBlocksMelvimexSending = true;
			var draft = NewDraft();
			// Attached without isAttachedViaMelvimex, so the add-in tracks them without having
			// switched secure sending on.
			draft.MessageFiles.AddFileByPath(LocalFile("one.txt"));
			draft.MessageFiles.AddFileByPath(LocalFile("two.txt"));
			Assert.Equal(2, draft.MessageFiles.Files.Count);

			// Outlook's recipients synced into the draft.
			draft.Recipients.SetRecipients(new[] { new MelvimexAddresseeBase { EmailAddress = new EmailAddress("boss@vault.example"), AddresseeType = RecipientType.To } });

			// The single recipient in the blocking domain switches monitoring off and removes both
			// files from the draft.
			Assert.False(draft.MonitoringEnabled);
			Assert.Empty(draft.MessageFiles.Files);
		}

		/// <summary>
		/// What sending needs, registered as ContainerBuilder registers it: the account signed in (tokens held) and found by
		/// the account manager, the API service (here against the backend stand-in on localhost), the retry manager and the
		/// sign documents the draft may carry (none).
		/// </summary>
		private static Melvimex.Tests.Core.TestBackend SignedInWithBackend()
		{
			var backend = new Melvimex.Tests.Core.TestBackend();
			// The TestBackend answers every API call the drafts make, recording method, path and
			// body for the assertions.
			MelvimexCore.Set<Melvimex.Core.Http.Service.Contracts.IApiService>(backend);
			MelvimexCore.Set<Melvimex.OfficePlugin.Legacy.IRetryManager>(new Melvimex.Internal.Utils.RetryManager());
			var sessions = new Melvimex.Sign.Session.Provider.SignSessionProvider(new Melvimex.Sign.Session.Manager.SignSessionManager(null));
			MelvimexCore.Set<Melvimex.Core.Message.Provider.Contracts.IMelvimexNestDocumentsProvider>(new Melvimex.Sign.Document.Provider.MelvimexNestDocumentsProvider(sessions, null));
			MelvimexCore.Set<Melvimex.Core.Message.Provider.Contracts.ISigningOrderProvider>(new Melvimex.Sign.Document.Provider.SigningOrderProvider(null, sessions, MelvimexCore.Get<IOptionsMonitor<SystemConfiguration>>(), Microsoft.Extensions.Logging.Abstractions.NullLogger<Melvimex.Sign.Document.Provider.SigningOrderProvider>.Instance));
			var store = new AccountStore(Microsoft.Extensions.Logging.Abstractions.NullLogger<AccountStore>.Instance);
			// The refresh token lasts a day, and the access token set below an hour, so neither
			// expires during a test.
			var account = new PrimaryAccount(new EmailAddress("me@example.org"), true, "account-1", new Melvimex.Http.Token("refresh", TimeSpan.FromDays(1)), new Melvimex.Configuration.UserConfiguration.UserConfiguration());
			account.TokenStore.SetAccessToken(new Melvimex.Http.Token("eyJa.eyJb.sig", TimeSpan.FromHours(1)));
			store.Add(account);
			// The account manager finds the account through the same store the account was added
			// to.
			MelvimexCore.Set<IAccountManager>(new AccountManager(new AccountRepository(store), null, store, null, null, null, null, null, Microsoft.Extensions.Logging.Abstractions.NullLogger<AccountManager>.Instance));
			return backend;
		}

		private static void SignOut()
		{
			// Only the API service and account manager are removed, which leaves later drafts with
			// no signed-in account and no backend.
			MelvimexCore.Remove<Melvimex.Core.Http.Service.Contracts.IApiService>();
			MelvimexCore.Remove<IAccountManager>();
		}

		[Fact]
		public void Sending_a_secure_draft_finalizes_it_at_the_backend_and_a_rejected_envelope_is_retried_three_times_before_the_user_is_told()
		{
			using (var backend = SignedInWithBackend())
			{
				try
				{
					// Made with secure sending on, so sending goes through SendToMelvimex and the
					// finalize endpoint.
					var draft = NewDraft(sendWithMelvimex: true);
					draft.SetEmailAddress(new EmailAddress("me@example.org"));
					draft.Recipients.AddRecipient(new EmailAddress("anna@example.org"), false);

					// The backend rejects the envelope: three times the send asks for a new check, the fourth the user is told.
					for (var attempt = 1; attempt <= 4; attempt++)
					{
						var rejected = backend.Answer(System.Net.HttpStatusCode.Conflict, "{}", "/drafts/finalize");
						Assert.Equal(attempt == 4 ? false : (bool?)null, draft.Sender.SendToMelvimex(System.Threading.CancellationToken.None).Result);
						Assert.True(rejected.Wait(TimeSpan.FromSeconds(5)));
						// Calls accumulates over passes, so the check proves the dialog is absent
						// after passes 1 to 3 and present after the fourth.
						Assert.Equal(attempt == 4, _ui.Calls.Contains("InvalidEnvelopeDialog:"));
					}

					// A successful finalize returns the server conversation id, which the draft
					// adopts as its OnServerID.
					var answered = backend.Answer(System.Net.HttpStatusCode.OK, @"{ ""conversation"": ""conversation-42"" }", "/drafts/finalize");
					Assert.True(draft.Sender.SendToMelvimex(System.Threading.CancellationToken.None).Result);
					Assert.True(answered.Wait(TimeSpan.FromSeconds(5)));

					Assert.Equal("POST", backend.Method);
					Assert.EndsWith("/drafts/finalize", backend.Path);
					Assert.Contains("anna@example.org", backend.Body);
					Assert.Equal("conversation-42", draft.Conversation.OnServerID);
					// Single proves the message-sent event was logged once, after the success, not
					// on the rejected attempts.
					Assert.Single(_analytics.Events.Select(e => e.Item1).OfType<Melvimex.Analytics.Models.Com.Melvimex.MelvimexMessageSent>());

					// Closed before Outlook sent it: the envelope is deleted at the backend.
					var deleted = backend.Answer(System.Net.HttpStatusCode.OK, "{}", "/drafts/conversation-42");
					// Removed from the list so Dispose doesn't close this draft a second time.
					_drafts.Remove(draft);
					// Closing a finalized draft that Outlook hasn't sent issues a DELETE on its
					// conversation path.
					Assert.True(draft.Close().Wait(TimeSpan.FromSeconds(10)));
					Assert.True(deleted.Wait(TimeSpan.FromSeconds(5)));
					Assert.Equal("DELETE", backend.Method);
					Assert.EndsWith("/drafts/conversation-42", backend.Path);
				}
				finally
				{
					SignOut();
				}
			}
		}
	}
#pragma warning restore CS0618
}
