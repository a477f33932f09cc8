using Melvimex.Accounts;
using Melvimex.Configuration;
using Melvimex.Legacy;
using Melvimex.Mail;
using Melvimex.Messages;
using Melvimex.Office.Interop.Mail;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Office.Interop.Outlook;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

using Exception = System.Exception;

namespace Melvimex.Office.Interop.Messages
{
	/// <summary>
	/// Builds the IMelvimexMessage for a mail from the service headers stored on it, caches it, and
	/// marks secured mail with an icon and, for sent mail, a footer.
	/// </summary>
	internal class MelvimexMessageFactory : MelvimexMessageFactoryBase, IMelvimexMessageFactory
	{
		private readonly ILegacyMelvimexMessageFactory _legacyMelvimexMessageFactory;
		private readonly IMelvimexMessageCacheProvider _melvimexMessageCacheProvider;

		private readonly IMailIconUtilities _mailIconUtilities;
		private readonly IMailSaveProvider _mailSaveProvider;
		private readonly IOutlookEmailAddressUtilsFacade _outlookEmailAddressUtilsFacade;
		private readonly ILogger<MelvimexMessageFactory> _logger;

		private readonly IAccountRepository _accountRepository;
		private readonly IMailHeaderStore _mailHeaderStore;
		private readonly IOptionsMonitor<SystemConfiguration> _systemConfiguration;

		public MelvimexMessageFactory
		(
			ILegacyMelvimexMessageFactory legacyMelvimexMessageFactory,
			IMelvimexMessageCacheProvider melvimexMessageCacheProvider,
			IUserPropertyStore userPropertyStore,
			IMailIconUtilities mailIconUtilities,
			IMailSaveProvider mailSaveProvider,
			IOutlookEmailAddressUtilsFacade outlookEmailAddressUtilsFacade,
			ILogger<MelvimexMessageFactory> logger,
			IAccountRepository accountRepository,
			IMailHeaderStore mailHeaderStore,
			IOptionsMonitor<SystemConfiguration> systemConfiguration
		) : base(userPropertyStore)
		{
			_legacyMelvimexMessageFactory = legacyMelvimexMessageFactory;
			_melvimexMessageCacheProvider = melvimexMessageCacheProvider;
			_mailIconUtilities = mailIconUtilities;
			_mailSaveProvider = mailSaveProvider;
			_outlookEmailAddressUtilsFacade = outlookEmailAddressUtilsFacade;
			_logger = logger;
			_accountRepository = accountRepository;
			_mailHeaderStore = mailHeaderStore;
			_systemConfiguration = systemConfiguration;
		}

		/// <summary>
		/// Returns null for a null mail, a draft, a mail with no received time, subject or EntryID,
		/// or when the legacy factory throws. Errors during the cache lookup are logged, and the
		/// message is then built again.
		/// </summary>
		public IMelvimexMessage GetOrCreate(MelvimexMessageId melvimexMessageId, MailItem mailItem)
		{
			if (mailItem == null || mailItem.IsMailDraft())
				return null;

			IMelvimexMessage melvimexMessage = null;
			IAccount account = null;

			try
			{
				// Passing true writes a newly made id to the mail, so later calls look up the same
				// cache key.
				melvimexMessageId = EnsureMelvimexMessageId(melvimexMessageId, mailItem, true);

				melvimexMessage = _melvimexMessageCacheProvider.Get(melvimexMessageId) as IMelvimexMessage;
				account = _accountRepository.Find(melvimexMessage?.GetAccount()?.EmailAddress);

				if (account != null)
					_logger.LogDebug("Account for email address '" + account?.EmailAddress.Canonical + "' found in repository");
			}
			catch (Exception ex)
			{
				_logger.LogError(ex);
			}

			// Message is cached and account found for message, return message.
			if (melvimexMessage != null && account == melvimexMessage.GetAccount())
				return melvimexMessage;

			string receivedTime = null;
			try
			{
				// The round-trip "o" format gives a culture-independent string. If reading
				// ReceivedTime throws, the value stays null.
				receivedTime = mailItem.ReceivedTime.ToString("o");
			}
			catch (Exception ex)
			{
				_logger.LogError(ex);
			}

			// When all properties are empty, this is probably not a Melvimex message.
			if (string.IsNullOrWhiteSpace(receivedTime) && string.IsNullOrWhiteSpace(mailItem.Subject) && string.IsNullOrWhiteSpace(mailItem.EntryID))
				return null;

			try
			{
				melvimexMessage = _legacyMelvimexMessageFactory.Create(melvimexMessageId, receivedTime, mailItem.Subject, mailItem.EntryID);
			}
			catch (Exception ex)
			{
				_logger.LogError(ex);
				return null;
			}

			// A message the legacy factory has already loaded is cached as is, without rereading
			// headers or touching the mail.
			if (!melvimexMessage.IsNew && melvimexMessage.IsMessageLoaded)
			{
				_melvimexMessageCacheProvider.Set(melvimexMessage);
				return melvimexMessage;
			}

			// A failed update still falls through. The message is marked not new, the mail is
			// updated and the message is cached anyway.
			try
			{
				UpdateMessage(mailItem, melvimexMessage);
			}
			catch (Exception ex)
			{
				try
				{
					// Only a failure on a mail whose body mentions the service host is logged, so
					// failures on ordinary mail stay out of the log.
					if (mailItem.Body.IndexOf("app.melvimex", StringComparison.OrdinalIgnoreCase) >= 0)
						_logger.LogInformation(ex, "Failed to open potential Melvimex message");
				}
				catch (Exception ex2)
				{
					_logger.LogError(ex2);
				}
			}

			melvimexMessage.IsNew = false;
			UpdateMail(mailItem, melvimexMessage);

			_melvimexMessageCacheProvider.Set(melvimexMessage);

			return melvimexMessage;
		}

		/// <summary>
		/// Saves the mail only when the icon or the footer actually changed, so opening an
		/// unchanged mail does not save it.
		/// </summary>
		private void UpdateMail(MailItem mailItem, IMelvimexMessage message)
		{
			if (message.IsMelvimexMessage)
			{
				bool hasChanged = _mailIconUtilities.SetSecuredIconIfNeeded(mailItem, message.MelvimexMessageId);

				// Either change triggers a single save below.
				if (message.IsSentByUser && _mailIconUtilities.SetSentViaMelvimexFooterIfNeeded(mailItem, message.GetMelvimexMessageFooterHtml(), message.MelvimexMessageId))
					hasChanged = true;

				if (hasChanged)
					_mailSaveProvider.Save(mailItem);
			}
		}

		/// <summary>
		/// A message is renderable only with a conversation id header, and only when the island
		/// header is blank or matches the configured island, ignoring case. conversationGuid has a
		/// value whenever this returns true.
		/// </summary>
		private bool CanRender(MailItem mailItem, IMelvimexMessage message, [NotNullWhen(true)]out Guid? conversationGuid)
		{
			conversationGuid = GetMelvimexConversationId(mailItem, message);
			if (!conversationGuid.HasValue)
				return false;

			string melvimexIslandId = GetMelvimexIslandId(mailItem, message);
			return string.IsNullOrWhiteSpace(melvimexIslandId) || _systemConfiguration.CurrentValue.MelvimexIslandId.Equals(melvimexIslandId, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Update properties of the IMelvimexMessage based on MailItem properties.
		/// </summary>
		private void UpdateMessage(MailItem mailItem, IMelvimexMessage message)
		{
			message.IsSentByUser = IsMelvimexSentItem(mailItem, message.MelvimexMessageId);

			if (CanRender(mailItem, message, out var conversationGuid))
			{
				message.CanRender = true;

				var melvimexMessageIndex = UserPropertyStore.GetMelvimexMessageIndex(mailItem, message.MelvimexMessageId);
				var sender = GetSender(mailItem, message);
				var receivers = GetMelvimexReceivers(mailItem, message);
				var isActionNotification = IsActionNotificationEmail(mailItem, message);
				var isSecureDirectDeliverEmail = IsSecureDirectDeliverEmail(mailItem, message);
				var isDirectDeliveredCopy = IsDirectDeliveredCopy(mailItem, message);
				var melvimexGuestMessageShareToken = GetMelvimexGuestMessageShareToken(mailItem, message);

				EmailAddress? emailAddress = null;
				List<string> potentialUserList = null;
				// With no candidate list (null), any non-blank address is accepted. Otherwise the
				// address must be one of the candidates, ignoring case.
				bool matchesUserlist(string email)
					=> !string.IsNullOrWhiteSpace(email)
					&& (potentialUserList == null || potentialUserList.Contains(email, StringComparer.InvariantCultureIgnoreCase));

				try
				{
					var potentialUserStringList = new List<string>();
					if (receivers != null)
					{
						potentialUserStringList.AddRange(receivers.Select(x => x.Canonical));
					}
					if (sender != null)
					{
						potentialUserStringList.Add(sender.Canonical);
					}
					// An empty candidate list becomes null, which makes matchesUserlist accept any
					// address. If building the list throws, it also stays null.
					potentialUserList = potentialUserStringList.Count == 0 ? null : potentialUserStringList.Distinct().ToList();
				}
				catch (Exception ex)
				{
					_logger.LogError(ex);
				}

				// For sent mail, the sender's SMTP address is tried first, with the
				// X-Melvimex-Sender header as fallback. If sender is null too, the lookup below
				// runs.
				if (message.IsSentByUser)
				{
					var email = _outlookEmailAddressUtilsFacade.GetSMTPAddressOfSenderOfNonDraft(mailItem, potentialUserList);
					emailAddress = matchesUserlist(email) ? EmailAddress.CreateValid(email) : sender;
				}

				if (emailAddress == null)
				{
					var email = _outlookEmailAddressUtilsFacade.GetSMTPAddressOfNonDraft(mailItem, potentialUserList);
					if (matchesUserlist(email))
					{
						emailAddress = EmailAddress.CreateValid(email);
					}
					else
					{
						// Falls back to the first X-Melvimex-Receiver address, or to null when that
						// header is absent.
						emailAddress = receivers?.FirstOrDefault();
					}
				}

				message.IsSecureDirectDeliverEmail = isSecureDirectDeliverEmail;
				message.IsDirectDeliveredCopy = isDirectDeliveredCopy;
				message.IsDecrypted = IsMelvimexMessageLocallyDecrypted(mailItem, message);
				_logger.LogDebug($"About to set message info ({emailAddress?.Canonical ?? "<null>"}, convid: {conversationGuid.Value})");
				// A missing message index defaults to 1.
				message.SetMessageInfo(emailAddress, conversationGuid.Value.ToString(), melvimexMessageIndex ?? 1, melvimexGuestMessageShareToken, loadFullMessage: true, isActionNotification);
			}
			else
			{
				// A message that cannot be rendered keeps only the mail's own SMTP address and the
				// NTA7516 header.
				message.CanRender = false;

				// Update EmailAddress
				EmailAddress emailAddress = EmailAddress.CreateValid(_outlookEmailAddressUtilsFacade.GetSMTPAddressOfNonDraft(mailItem));

				message.SetEmailAddress(emailAddress);
				message.NTA7516Provider = GetNTA7516Header(mailItem, message);
			}
		}

		/// <summary>
		/// Return conversationId value MessageProperty of MailItem if it is set
		/// </summary>
		private Guid? GetMelvimexConversationId(MailItem mail, IMelvimexMessage message)
		{
			var conversationId = UserPropertyStore.Get("X-Melvimex-ConversationId", mail, message.MelvimexMessageId);
			if (!string.IsNullOrWhiteSpace(conversationId))
			{
				try
				{
					Guid.TryParse(conversationId, out var convId);

					return convId;
				}
				catch (Exception ex)
				{
					_logger.LogError(
						$"Getting conversationId failed: {ex.Message}",
						ex
					);
				}
			}

			return null;
		}

		private string GetMelvimexIslandId(MailItem mail, IMelvimexMessage message)
			=> UserPropertyStore.Get("X-Melvimex-Island-URI", mail, message.MelvimexMessageId);

		/// <summary>
		/// Check for the presence of the Sent Item property or the absence of any receiver information
		/// </summary>
		private bool IsMelvimexSentItem(MailItem mailItem, MelvimexMessageId messageID)
		{
			bool isSentItemUserProperty = !string.IsNullOrWhiteSpace(UserPropertyStore.Get("x-melvimex-IsSentItem", mailItem, messageID, false));

			bool receiverIsPresent = !string.IsNullOrWhiteSpace(UserPropertyStore.Get("X-Melvimex-Receiver", mailItem, messageID));

			bool receivedByEntryIdIsPresent = !string.IsNullOrWhiteSpace(mailItem.ReceivedByEntryID) || !string.IsNullOrWhiteSpace(mailItem.ReceivedByName);

			bool isReceivedByUserMessage = receiverIsPresent || receivedByEntryIdIsPresent;

			if (isSentItemUserProperty)
				_logger.LogDebug("Is Sent item because IsSentItemsPropertyName userproperty found");
			if (receiverIsPresent)
				_logger.LogDebug("Is Received item because ReceiverHeaderName userproperty or header found");
			if (receivedByEntryIdIsPresent)
				_logger.LogDebug("Is Received item because ReceivedByEntryID or ReceivedByName found");

			// A mail counts as sent when the IsSentItem property is set, or when it has no
			// X-Melvimex-Receiver header and no ReceivedBy entry id or name. So a mail with none of
			// these is treated as sent.
			return isSentItemUserProperty || !isReceivedByUserMessage;
		}

		/// <summary>
		/// Return an EmailAddress that is known as the sender.
		/// </summary>
		private EmailAddress GetSender(MailItem mailItem, IMelvimexMessage message)
		{
			var senderMailAddress = UserPropertyStore.Get("X-Melvimex-Sender", mailItem, message.MelvimexMessageId);

			return EmailAddress.CreateValid(senderMailAddress);
		}

		/// <summary>
		/// Return a list of EmailAddress that is known as the receiver
		/// </summary>
		private List<EmailAddress> GetMelvimexReceivers(MailItem mailItem, IMelvimexMessage message)
		{
			var receiverMailAddresses = UserPropertyStore.Get("X-Melvimex-Receiver", mailItem, message.MelvimexMessageId);

			if (!string.IsNullOrWhiteSpace(receiverMailAddresses))
			{
				return receiverMailAddresses.Split(',').Select(e => new EmailAddress(e.Trim())).ToList();
			}

			return null;
		}

		/// <summary>
		/// Check whether the email type of the message marks it as a direct delivered message
		/// </summary>
		private bool IsSecureDirectDeliverEmail(MailItem mailItem, IMelvimexMessage message)
		{
			var type = UserPropertyStore.Get("X-Melvimex-email-type", mailItem, message.MelvimexMessageId);

			// Exact, case-sensitive match. Because this and IsDirectDeliveredCopy read the same
			// header, at most one of them is true.
			return !string.IsNullOrWhiteSpace(type) && type == "direct_delivered_message";
		}

		/// <summary>
		/// Check whether the email type of the message marks it as a direct delivered copy
		/// </summary>
		private bool IsDirectDeliveredCopy(MailItem mailItem, IMelvimexMessage message)
		{
			var type = UserPropertyStore.Get("X-Melvimex-email-type", mailItem, message.MelvimexMessageId);

			return !string.IsNullOrWhiteSpace(type) && type == "direct_delivered_copy";
		}

		/// <summary>
		/// Check whether the message contains the property to show that its a notification message
		/// </summary>
		private bool IsActionNotificationEmail(MailItem mailItem, IMelvimexMessage message)
		{
			var isActionNotification = UserPropertyStore.Get("X-Melvimex-ActionNotification", mailItem, message.MelvimexMessageId);

			// Only the exact lower-case string "true" counts.
			return !string.IsNullOrWhiteSpace(isActionNotification) && isActionNotification == "true";
		}

		/// <summary>
		/// Return the NTA7516Provider header value, if found.
		/// </summary>
		private string GetNTA7516Header(MailItem mailItem, IMelvimexMessage message)
			=> UserPropertyStore.Get("X-NTA7516", mailItem, message.MelvimexMessageId);

		/// <summary>
		/// Return the Melvimex shared guest message share token value, if found.
		/// </summary>
		private string GetMelvimexGuestMessageShareToken(MailItem mailItem, IMelvimexMessage message)
		{
			// The header store takes precedence; the HTML body is searched only when it returns
			// null.
			var shareToken = _mailHeaderStore.Get("X-Melvimex-GuestMessageShareToken", mailItem, message.MelvimexMessageId);
			if (shareToken != null)
			{
				return shareToken;
			}

			try
			{
				var body = ((_MailItem)mailItem).HTMLBody;

				if (!string.IsNullOrWhiteSpace(body))
				{
					var match = Melvimex.ApplicationConstants.MelvimexRegexPatterns.MelvimexConversation3InBody.Match(body);

					// Group 2 of the pattern holds the token. A non-blank body with no match gives
					// an empty string, while a blank or unreadable body gives null.
					return match.Success ? match.Groups[2].Value : "";
				}
			}
			catch (Exception ex)
			{
				_logger.LogError(ex);
			}

			return null;
		}

		/// <summary>
		/// Check whether the message contains a hash stamp indicating that it has been decrypted using Zivvers file decryption
		/// </summary>
		private bool IsMelvimexMessageLocallyDecrypted(MailItem mailItem, IMelvimexMessage message)
		{
			// Any non-blank hash counts as decrypted.
			var hash = UserPropertyStore.Get("MelvimexMessageHash", mailItem, message.MelvimexMessageId, false);

			return !string.IsNullOrWhiteSpace(hash);
		}
	}
}
