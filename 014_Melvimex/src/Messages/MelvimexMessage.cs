/*
 * Models a non-draft message. It keeps the base id and index, leaves IsDraft false, and stores
 * plain flags for decryption, direct delivery, sender, content updates and newness, plus an
 * NTA7516 provider string. IsMessageLoaded and every method throw NotImplementedException. They
 * are marked Obsolete with error true, so they compile only when reached through the interface.
 */
namespace Melvimex.Messages
{
	using CommunityToolkit.Mvvm.ComponentModel;
	using Newtonsoft.Json;
	using System;
	using Melvimex;
	using Melvimex.Accounts;
	using Melvimex.Mail;

	public class MelvimexMessage : MelvimexMessageBase, IMelvimexMessage
	{
		/// <summary>
		/// MessageIndex keeps the base default of 1.
		/// </summary>
		public MelvimexMessage(MelvimexMessageId melvimexMessageId) : base(melvimexMessageId) { }

		public bool IsMelvimexMessage { get; set; }

		public bool IsDecrypted { get; set; }

		[Obsolete("Implemented in MelvimexIncomingMessage.", true)]
		public bool IsMessageLoaded => throw new NotImplementedException("Implemented in MelvimexIncomingMessage.");

		public bool ContentUpdated { get; set; }

		public bool IsSecureDirectDeliverEmail { get; set; }

		public bool IsDirectDeliveredCopy { get; set; }

		public bool IsSentByUser { get; set; }

		public string NTA7516Provider { get; set; }

		/// <summary>
		/// This is a settable message flag, separate from MelvimexMessageId.IsNew, which
		/// SetPersisted clears.
		/// </summary>
		public bool IsNew { get; set; }

		[Obsolete("Implemented in MelvimexIncomingMessage.", true)]
		public IAccount GetAccount() => throw new NotImplementedException("Implemented in MelvimexIncomingMessage.");

		[Obsolete("Implemented in MelvimexIncomingMessage.", true)]
		public IMelvimexConversation GetConversation() => throw new NotImplementedException("Implemented in MelvimexIncomingMessage.");

		[Obsolete("Implemented in MelvimexIncomingMessage.", true)]
		public void SetEmailAddress(EmailAddress email) => throw new NotImplementedException("Implemented in MelvimexIncomingMessage.");

		[Obsolete("Implemented in MelvimexIncomingMessage.", true)]
		public void SetMessageInfo(EmailAddress email, string conversationId, long messageIndex, string shareToken = null, bool loadFullMessage = true, bool isActionNotificationEmail = false) => throw new NotImplementedException("Implemented in MelvimexIncomingMessage.");

		[Obsolete("Implemented in MelvimexIncomingMessage.", true)]
		public string GetMelvimexMessageFooterHtml() => throw new NotImplementedException("Implemented in MelvimexIncomingMessage.");
	}
}
