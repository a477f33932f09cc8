/*
 * Non-draft message contract that adds received-message flags, sender email binding and a footer
 * HTML getter on top of IMelvimexMessageBase. SetMessageInfo takes the email, conversation id and
 * message index. Its optional parameters default to no share token, loading the full message, and
 * not treating the message as an action notification. Two getters are Obsolete.
 */
using Melvimex.Accounts;
using Melvimex.Mail;

namespace Melvimex.Messages
{
    public interface IMelvimexMessage : IMelvimexMessageBase, System.IEquatable<IMelvimexMessageBase>
    {
        bool IsMelvimexMessage { get; set; }

        bool IsDecrypted { get; set; }

        bool IsMessageLoaded { get; }

        bool ContentUpdated { get; set; }

        bool IsSecureDirectDeliverEmail { get; set; }

        bool IsDirectDeliveredCopy { get; set; }

        bool IsSentByUser { get; set; }

        string NTA7516Provider { get; set; }

        bool IsNew { get; set; }

        [System.Obsolete("DO NOT USE! Only here for legacy reasons.")]
        IMelvimexConversation GetConversation();

        [System.Obsolete("DO NOT USE! Only here for legacy reasons.")]
        IAccount GetAccount();

        void SetEmailAddress(EmailAddress email);

        void SetMessageInfo(EmailAddress email, string conversationId, long messageIndex, string shareToken = null,
                            bool loadFullMessage = true, bool isActionNotificationEmail = false);

        string GetMelvimexMessageFooterHtml();
    }
}
