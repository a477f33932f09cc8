/*
 * Represents a message being composed. The constructor marks it as a draft, and a few
 * auto-properties hold plain state: the send-with flag, the inline-response and saved flags, the
 * manual secure-sending switch and the label pair. Every other member throws
 * NotImplementedException, including the account, conversation, recipients, files, validation and
 * expiration accessors that PreferencesManager calls through IMelvimexDraftMessage. Most of these
 * carry Obsolete with error set to true. That makes a call written against this class type a
 * compile error, while calls through the interface still compile. The id, the index and the draft
 * flag come from MelvimexMessageBase.
 */
namespace Melvimex.Messages
{
	using System;
	using System.Collections.Generic;
	using Melvimex.Accounts;
	using Melvimex.Conversations;
	using Melvimex.Files;
	using Melvimex.Mail;
	using Melvimex.Preferences;
	using Melvimex.Recipients;
	using Melvimex.Validation;

	public class MelvimexDraftMessage : MelvimexMessageBase, IMelvimexDraftMessage
	{
		public MelvimexDraftMessage(MelvimexMessageId melvimexMessageId)
			: base(melvimexMessageId)
		{
			// IsDraft has a protected setter in the base class, and this is the only shown place
			// that turns it on; MelvimexMessage never sets it.
			IsDraft = true;
		}

		/// <summary>
		/// PreferencesManager.FillPreferences copies this flag into the message preferences'
		/// EncryptAttachments (JSON key "enc"). On apply, that stored value comes back as the
		/// sendWithMelvimex argument of SetPreferences.
		/// </summary>
		public bool SendWithMelvimex { get; set; }

		public bool IsInlineResponse { get; set; }
		public bool IsSavedAsDraft { get; set; }

		public bool IsPreferencesSaved { get; set; }

		/// <summary>
		/// Obsolete with error true makes the compiler reject use on an expression typed as
		/// MelvimexDraftMessage, while access through IMelvimexDraftMessage compiles and then
		/// throws. FillPreferences reads this member through the interface to fill Secured.
		/// </summary>
		[Obsolete("Implemented in MelvimexMessageOutlookEmail.", true)]
		public bool MonitoringEnabled => throw new NotImplementedException("Implemented in MelvimexMessageOutlookEmail.");

		[Obsolete("Implemented in MelvimexMessageOutlookEmail.", true)]
		public bool BlockTurnMelvimexToggleOn
		{
			get => throw new NotImplementedException("Implemented in MelvimexMessageOutlookEmail.");
			set => throw new NotImplementedException("Implemented in MelvimexMessageOutlookEmail.");
		}

		/// <summary>
		/// Plain flag; unlike the throwing members around it, reading and writing it always work.
		/// </summary>
		public bool SecureSendingTurnedOffManually { get; set; }

		/// <summary>
		/// This is not marked Obsolete, so calls compile against the class type too, but every call
		/// throws NotImplementedException; the same holds for IsLocked, Validations and
		/// IsOriginalMailNTA7516Compliant.
		/// </summary>
		public bool IsHighlyConfidentialMessage => throw new NotImplementedException("Implemented in MelvimexMessageOutlookEmail.");

		[Obsolete("Implemented in MelvimexMessageOutlookEmail.", true)]
		public bool IsBeeingSent => throw new NotImplementedException("Implemented in MelvimexMessageOutlookEmail.");

		[Obsolete("Implemented in MelvimexMessageOutlookEmail.", true)]
		public bool IsSent
		{
			get => throw new NotImplementedException("Implemented in MelvimexMessageOutlookEmail.");
			set => throw new NotImplementedException("Implemented in MelvimexMessageOutlookEmail.");
		}

		[Obsolete("Implemented in MelvimexMessageOutlookEmail.", true)]
		public bool DeferredDeliveryTimeSet
		{
			get => throw new NotImplementedException("Implemented in MelvimexMessageOutlookEmail.");
			set => throw new NotImplementedException("Implemented in MelvimexMessageOutlookEmail.");
		}

		[Obsolete("Implemented in MelvimexMessageOutlookEmail.", true)]
		public IMelvimexMessageBody Bodies => throw new NotImplementedException("Implemented in MelvimexMessageOutlookEmail.");

		/// <summary>
		/// FillPreferences reads this through the interface into the "lock" preference.
		/// </summary>
		public bool IsLocked => throw new NotImplementedException("Implemented in MelvimexMessageOutlookEmail.");

		/// <summary>
		/// Explicit interface member, so it is reachable only through IMelvimexDraftMessage.
		/// </summary>
		string IMelvimexDraftMessage.ParentMailEntryId
		{
			get => throw new NotImplementedException("Implemented in MelvimexMessageOutlookEmail.");
			set => throw new NotImplementedException("Implemented in MelvimexMessageOutlookEmail.");
		}

		public IMelvimexBusinessRulesValidations Validations => throw new NotImplementedException("Implemented in MelvimexMessageOutlookEmail.");

		/// <summary>
		/// Holds whatever pair was last assigned; until then it is the default pair, whose key and
		/// value are both null.
		/// </summary>
		public KeyValuePair<string, string> MSIPLabel { get; set; }

		[Obsolete("Implemented in MelvimexMessageOutlookEmail.", true)]
		public bool IsBodyFinalized
		{
			get => throw new NotImplementedException("Implemented in MelvimexMessageOutlookEmail.");
			set => throw new NotImplementedException("Implemented in MelvimexMessageOutlookEmail.");
		}

		public bool IsOriginalMailNTA7516Compliant => throw new NotImplementedException("Implemented in MelvimexMessageOutlookEmail.");

		[Obsolete("Implemented in MelvimexMessageOutlookEmail.", true)]
		public IMelvimexMessageConversation GetConversation() => throw new NotImplementedException("Implemented in MelvimexMessageOutlookEmail.");

		[Obsolete("Implemented in MelvimexMessageOutlookEmail.", true)]
		public IMelvimexRecipients GetRecipients() => throw new NotImplementedException("Implemented in MelvimexMessageOutlookEmail.");

		[Obsolete("Implemented in MelvimexMessageOutlookEmail.", true)]
		public IAccount GetAccount() => throw new NotImplementedException("Implemented in MelvimexMessageOutlookEmail.");

		[Obsolete("Implemented in MelvimexMessageOutlookEmail.", true)]
		public void SetActive(bool active) => throw new NotImplementedException("Implemented in MelvimexMessageOutlookEmail.");

		/// <summary>
		/// This throws without a message and carries no Obsolete attribute, so callers compile and
		/// fail only at run time.
		/// </summary>
		public bool SetBody(BodyType bodyType, string body, bool sendingBody = false) => throw new NotImplementedException();

		[Obsolete("Implemented in MelvimexMessageOutlookEmail.", true)]
		public bool SetEmailAddress(EmailAddress email, bool hasSenderChanged = false) => throw new NotImplementedException("Implemented in MelvimexMessageOutlookEmail.");

		[Obsolete("Implemented in MelvimexMessageOutlookEmail.", true)]
		public void ToggleSendWithMelvimex() => throw new NotImplementedException("Implemented in MelvimexMessageOutlookEmail.");

		[Obsolete("Implemented in MelvimexMessageOutlookEmail.", true)]
		public bool ToggleMelvimex(bool enable) => throw new NotImplementedException("Implemented in MelvimexMessageOutlookEmail.");

		[Obsolete("Implemented in MelvimexMessageOutlookEmail.", true)]
		public void Validate() => throw new NotImplementedException("Implemented in MelvimexMessageOutlookEmail.");
		[Obsolete("Implemented in MelvimexMessageOutlookEmail.", true)]
		public string GetCanonicalEmailAddress() => throw new NotImplementedException("Implemented in MelvimexMessageOutlookEmail.");

		[Obsolete("Implemented in MelvimexMessageOutlookEmail.", true)]
		public IMelvimexBusinessRulesValidations GetValidations() => throw new NotImplementedException("Implemented in MelvimexMessageOutlookEmail.");

		[Obsolete("Implemented in MelvimexMessageOutlookEmail.", true)]
		public IMelvimexMessageFiles GetMessageFiles() => throw new NotImplementedException("Implemented in MelvimexMessageOutlookEmail.");

		[Obsolete("Implemented in MelvimexMessageOutlookEmail.", true)]
		public IMelvimexMessageValidation GetValidation() => throw new NotImplementedException("Implemented in MelvimexMessageOutlookEmail.");

		[Obsolete("Implemented in MelvimexMessageOutlookEmail.", true)]
		public IMelvimexMessageExpiration GetMessageExpiration() => throw new NotImplementedException("Implemented in MelvimexMessageOutlookEmail.");

		/// <summary>
		/// PreferencesManager passes the stored EncryptAttachments, IsLocked, Secured,
		/// reply/forward entry id and expiration values, in that parameter order.
		/// </summary>
		public void SetPreferences(bool sendWithMelvimex, bool isLocked, bool monitoringEnabled, string parentMailEntryId, MelvimexMessageExpirationPreferences expiration)
		{
			throw new NotImplementedException("Implemented in MelvimexMessageOutlookEmail.");
		}

		/// <summary>
		/// PreferencesManager.ApplyPreferences opens this in a using block right after suspending
		/// validation; here the call throws instead of returning the disposable.
		/// </summary>
		public DisposableAction<bool> StopPropertyUpdating()
		{
			throw new NotImplementedException("Implemented in MelvimexBase.");
		}
	}
}
