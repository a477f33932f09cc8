using System;
using System.Collections.Generic;
using Melvimex.Accounts;
using Melvimex.Conversations;
using Melvimex.Files;
using Melvimex.Mail;
using Melvimex.Preferences;
using Melvimex.Recipients;
using Melvimex.Validation;

namespace Melvimex.Messages
{
    /// <summary>
    /// Draft side of IMelvimexMessageBase; IMelvimexMessage is the non-draft counterpart. Both
    /// restate IEquatable&lt;IMelvimexMessageBase&gt;, which is already inherited from the base.
    /// </summary>
    public interface IMelvimexDraftMessage : IMelvimexMessageBase, IEquatable<IMelvimexMessageBase>, IPropertyUpdates
    {
        /// <summary>
        /// Writable directly, as well as through the toggle methods declared below.
        /// </summary>
        bool SendWithMelvimex { get; set; }

        bool IsInlineResponse { get; set; }

        bool IsSavedAsDraft { get; set; }

        bool IsPreferencesSaved { get; set; }

        /// <summary>
        /// Indicates whether monitoring should be enabled in the software instance or not.
        /// </summary>
        bool MonitoringEnabled { get; }

        /// <summary>
        /// Determines whether the turn-on toggle is blocked due to for example a sent Subject Access Request
        /// </summary>
        bool BlockTurnMelvimexToggleOn { get; set; }

        bool SecureSendingTurnedOffManually { get; set; }

        /// <summary>
        /// Indicates that DLP failed and the body/subject/attachments were all auto-cleared and the badge was removed.
        /// </summary>
        bool IsHighlyConfidentialMessage { get; }

        bool IsBeeingSent { get; }

        /// <summary>
        /// After DDTime is applied, some critical properties can no longer be modified.
        /// This flag should be used to track if any modifications to a message are blocked do to DDTIme.
        /// </summary>
        bool DeferredDeliveryTimeSet { get; set; }

        IMelvimexMessageBody Bodies { get; }

        string ParentMailEntryId { get; set; }

        /// <summary>
        /// IsLocked and MonitoringEnabled are read-only here; SetPreferences receives values with
        /// those names.
        /// </summary>
        bool IsLocked { get; }

        /// <summary>
        /// KeyValuePair is a struct, so an unset label has a null Key and a null Value.
        /// </summary>
        KeyValuePair<string, string> MSIPLabel { get; set; }

        bool IsBodyFinalized { get; set; }

        bool IsOriginalMailNTA7516Compliant { get; }

        /// <summary>
        /// Takes no target state, unlike ToggleMelvimex(bool), which returns the resulting toggle
        /// value.
        /// </summary>
        void ToggleSendWithMelvimex();

        void SetActive(bool active);

        /// <summary>
        /// Sets the email address used for sending the current message. The current account is determined by this operation.
        /// </summary>
        /// <param name="email">The chosen email to send the current message from by the user.</param>
        bool SetEmailAddress(EmailAddress email, bool hasSenderChanged = false);

        /// <summary>
        /// The Get* members marked Obsolete compile with warnings; new code should not add calls to
        /// them.
        /// </summary>
        [Obsolete("DO NOT USE! Only here for legacy reasons.")]
        IMelvimexRecipients GetRecipients();

        [Obsolete("DO NOT USE! Only here for legacy reasons.")]
        IMelvimexMessageConversation GetConversation();

        [Obsolete("DO NOT USE! Only here for legacy reasons.")]
        IAccount GetAccount();

        [Obsolete("DO NOT USE! Only here for legacy reasons.")]
        string GetCanonicalEmailAddress();

        [Obsolete("DO NOT USE! Only here for legacy reasons.")]
        void Validate();

        [Obsolete("DO NOT USE! Only here for legacy reasons.")]
        IMelvimexBusinessRulesValidations GetValidations();

        [Obsolete("DO NOT USE! Only here for legacy reasons.")]
        IMelvimexMessageFiles GetMessageFiles();

        [Obsolete("DO NOT USE! Only here for legacy reasons.")]
        IMelvimexMessageValidation GetValidation();

        [Obsolete("DO NOT USE! Only here for legacy reasons.")]
        IMelvimexMessageExpiration GetMessageExpiration();

        /// <summary>
        /// Applies a toggle state of the outlook current message by enabling or disabling the melvimex toggle button.
        /// </summary>
        /// <param name="enable"></param>
        /// <returns>The updated melvimex toggle button value</returns>
        bool ToggleMelvimex(bool enable);

        /// <summary>
        /// Sets the web worker preferences for the current message.
        /// </summary>
        void SetPreferences(bool sendWithMelvimex, bool isLocked, bool monitoringEnabled, string parentMailEntryId,
                            MelvimexMessageExpirationPreferences expiration);
    }
}
