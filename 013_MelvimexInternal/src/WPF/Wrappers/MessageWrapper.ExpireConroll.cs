/*
 * Handles revoke, un-revoke, delete and scheduled expiration of a message, and builds the banner
 * texts that describe that state. MessageWrapperExpirationRevokeDelete updates the message
 * optimistically. It first sets local flags and message fields, then calls the conversation's
 * async method, and its continuation rolls the change back when the task faults, is cancelled or
 * returns false. The scheduling paths also refresh the ExpireStatus and ExpirShowCorrectBanners
 * objects shared through MessageWrap. MessageWrapperExpirationShowCorrectBanners fills localized
 * templates by replacing {{sender}} and {{date}}.
 */
using System;
using System.Windows.Threading;
using Melvimex.Communication.Api.Models;
using Melvimex.Messages;

namespace Melvimex.Internal.WPF.Wrappers
{
    /// <summary>
    /// Contains the properties for the Revoke &amp; Delete.
    /// </summary>
    public class MessageWrapperExpirationRevokeDelete : NotifyImpl
    {
        /// <summary>
        /// These two flags raise no change notification. They only gate Delete, and the scheduling
        /// paths read or set them.
        /// </summary>
        private bool _canBeDeleted;
        private bool _canBeRevoked;
        private bool _canBeUnRevoked;
        /// <summary>
        /// True means no expiration is scheduled. CancelScheduledExpiration acts only when this is
        /// false.
        /// </summary>
        private bool _canSetScheduledExpiration;

        public bool CanBeRevoked
        {
            get => _canBeRevoked;
            private set
            {
                if (_canBeRevoked != value)
                {
                    _canBeRevoked = value;
                    OnPropertyChanged(nameof(CanBeRevoked));
                }
            }
        }
        public bool CanBeUnRevoked
        {
            get => _canBeUnRevoked;
            private set
            {
                if (_canBeUnRevoked != value)
                {
                    _canBeUnRevoked = value;
                    OnPropertyChanged(nameof(CanBeUnRevoked));
                }
            }
        }

        public MessageWrapper MessageWrap { get; }


        public MessageWrapperExpirationRevokeDelete(Dispatcher dispatcher, MessageWrapper messageWrapper, bool isOwner) : base(dispatcher)
        {
            MessageWrap = messageWrapper;

            // Deletion needs no owner check, only that the message is not already deleted.
            _canBeDeleted = !MessageWrap.Message.Deleted;

            // Example: an owner viewing a message that is neither revoked nor deleted gets
            // CanBeRevoked true and CanBeUnRevoked false. A non-owner always gets false for both.
            CanBeRevoked = isOwner && !MessageWrap.Message.Revoked && !MessageWrap.Message.Deleted;
            CanBeUnRevoked = isOwner && MessageWrap.Message.Revoked && !MessageWrap.Message.Deleted;

            _canSetScheduledExpiration = MessageWrap.Message.ScheduledExpiration == null;
        }

        public void CancelScheduledExpiration()
        {
            // Acts only when a schedule exists. The schedule is cleared locally before the server
            // call and marked as set again if that call fails.
            if (!_canSetScheduledExpiration)
            {
                MessageWrap.Message.ScheduledExpiration = null;
                SetPropertiesForScheduledExpiration(true);
                MessageWrap.ExpireStatus.RefreshScheduledExpirationAction();

                // The continuation runs on a thread-pool thread. A faulted or cancelled server call
                // counts as a failure.
                MessageWrap.ZivMessage.Conversation.RemoveScheduledExpirationAsync(MessageWrap.Message.Id).ContinueWith(t =>
                {
                    // The || short-circuits, so Result is read only on a task that neither faulted
                    // nor was cancelled. Reading it otherwise would throw.
                    if (t.Exception != null || t.IsCanceled || !t.Result)
                        SetPropertiesForScheduledExpiration(false);

                    MessageWrap.ExpireStatus.RefreshScheduledExpirationAction();
                });
            }
        }

        public void Delete()
        {
            if (_canBeDeleted)
            {
                // The message shows as deleted and revoked at once, and every action is disabled
                // until the server answers.
                SetPropertiesToDelete(true);
                MessageWrap.ZivMessage.Conversation.DeleteMessageAsync(MessageWrap.Message.Id).ContinueWith(t =>
                {
                    if (t.Exception != null || t.IsCanceled || !t.Result)
                        SetPropertiesToDelete(false);
                });
            }
        }

        public void Revoke()
        {
            if (_canBeRevoked)
            {
                SetPropertiesToRevoke(true);
                MessageWrap.ZivMessage.Conversation.RevokeMessageAsync(MessageWrap.Message.Id).ContinueWith(t =>
                {
                    if (t.Exception != null || t.IsCanceled || !t.Result)
                        SetPropertiesToRevoke(false);
                });
            }
        }

        /// <summary>
        /// There is no guard here. Any existing schedule is overwritten, and a missing one is
        /// created first.
        /// </summary>
        public void SetScheduledExpiration(DateTimeOffset expirationDate, ExpirationMethod expirationMethod)
        {
            if (MessageWrap.Message.ScheduledExpiration == null)
            {
                MessageWrap.Message.ScheduledExpiration = new ScheduledExpirationResponse();
            }

            MessageWrap.Message.ScheduledExpiration.ExpiresAt = expirationDate;
            // Revoke maps to the revoke action, and every other method maps to delete.
            MessageWrap.Message.ScheduledExpiration.Action = expirationMethod == ExpirationMethod.Revoke ? EMessageExpirationAction.Revoke : EMessageExpirationAction.Delete;

            SetPropertiesForScheduledExpiration(false);
            MessageWrap.ExpirShowCorrectBanners.RefreshTimeTillExpirationBannerText();
            MessageWrap.ExpireStatus.RefreshScheduledExpirationAction();
            MessageWrap.ExpireStatus.RefreshExpiration();

            // On success or failure, the continuation refreshes the setter, action, expiration and
            // banner so the UI matches the final state.
            MessageWrap.ZivMessage.Conversation.SetScheduledExpirationAsync(MessageWrap.Message.Id).ContinueWith(t =>
            {
                if (t.Exception != null || t.IsCanceled || !t.Result)
                    SetPropertiesForScheduledExpiration(true);

                MessageWrap.ExpireStatus.RefreshScheduledExpirationSetByValue();
                MessageWrap.ExpireStatus.RefreshScheduledExpirationAction();
                MessageWrap.ExpireStatus.RefreshExpiration();
                MessageWrap.ExpirShowCorrectBanners.RefreshTimeTillExpirationBannerText();
            });
        }

        public void UnRevoke()
        {
            if (_canBeUnRevoked)
            {
                SetPropertiesToUnRevoke(true);
                MessageWrap.ZivMessage.Conversation.UnRevokeMessageAsync(MessageWrap.Message.Id).ContinueWith(t =>
                {
                    if (t.Exception != null || t.IsCanceled || !t.Result)
                        SetPropertiesToUnRevoke(false);
                });
            }
        }

        /// <summary>
        /// The parameter means "a schedule may be set", which means none exists.
        /// ScheduledExpirationSet on the status always holds the opposite value.
        /// </summary>
        private void SetPropertiesForScheduledExpiration(bool SetExpiration)
        {
            _canSetScheduledExpiration = SetExpiration;

            MessageWrap.ExpireStatus.ScheduledExpirationSet = !SetExpiration;
        }

        /// <summary>
        /// True marks the message deleted and revoked and disables every action. False clears both
        /// fields and enables revoke, un-revoke, delete and scheduling.
        /// </summary>
        private void SetPropertiesToDelete(bool isDelete)
        {
            _canSetScheduledExpiration = !isDelete;

            MessageWrap.Message.Deleted = isDelete;
            MessageWrap.Message.Revoked = isDelete;
            CanBeRevoked = !isDelete;
            CanBeUnRevoked = !isDelete;
            _canBeDeleted = !isDelete;
        }

        /// <summary>
        /// True leaves only un-revoke available and blocks scheduling. False restores revoke and
        /// scheduling.
        /// </summary>
        private void SetPropertiesToRevoke(bool isRevoke)
        {
            MessageWrap.Message.Revoked = isRevoke;
            CanBeRevoked = !isRevoke;
            CanBeUnRevoked = isRevoke;
            _canSetScheduledExpiration = !isRevoke;
        }

        /// <summary>
        /// This mirrors SetPropertiesToRevoke: SetPropertiesToUnRevoke(true) leaves the same state
        /// as SetPropertiesToRevoke(false), and the reverse also holds.
        /// </summary>
        private void SetPropertiesToUnRevoke(bool isUnRevoke)
        {
            _canSetScheduledExpiration = isUnRevoke;
            MessageWrap.Message.Revoked = !isUnRevoke;
            CanBeRevoked = isUnRevoke;
            CanBeUnRevoked = !isUnRevoke;
        }
    }

    /// <summary>
    /// Contains the properties for Displaying Correct Revoked/Deleted Banners &amp; TimeTillExpiration Banners.
    /// </summary>
    public class MessageWrapperExpirationShowCorrectBanners : NotifyImpl
    {
        /// <summary>
        /// Fixed at construction and substituted for {{sender}} in every banner.
        /// </summary>
        private readonly string _messageSender;

        private string _timeTillExpirationBannerText;

        public MessageWrapperExpirationStatus ExpireStatus { get; }

        /// <summary>
        /// These texts are rebuilt on each read and raise no change notification. The date is taken
        /// from ExpireStatus at the moment of reading.
        /// </summary>
        public string MessageDeletedByMeBannerText => FormatExpirationMessages("melvimexYouDeletedMessage_Text");

        public string MessageDeletedByOtherBannerText => FormatExpirationMessages("melvimexMessageDeletedByAuthor_Text");

        public string MessageRevokedByMeBannerText => FormatExpirationMessages("melvimexMessageRevokedByUser_Text");

        public string MessageRevokedByOtherBannerText => FormatExpirationMessages("melvimexMessageRevokedByAuthor_Text");

        public string TimeTillExpirationBannerText
        {
            get => _timeTillExpirationBannerText;
            set
            {
                if (_timeTillExpirationBannerText != value)
                {
                    _timeTillExpirationBannerText = value;
                    OnPropertyChanged(nameof(TimeTillExpirationBannerText));
                }
            }
        }


        public MessageWrapperExpirationShowCorrectBanners(Dispatcher dispatcher, MessageWrapperExpirationStatus expirationStatus, string messageSender) : base(dispatcher)
        {
            _messageSender = messageSender;

            ExpireStatus = expirationStatus;

            // Called here so the banner reflects the status the object was created with.
            RefreshTimeTillExpirationBannerText();
        }

        public void RefreshTimeTillExpirationBannerText()
        {
            var tempTimeTillExpirationBannerText = string.Empty;

            // None, and any value not listed here, leaves the text empty, which clears the banner.
            // The setter only notifies when the text actually changes.
            switch (ExpireStatus.ExpirationSetBy)
            {
                case ExpirationSetByOptions.RevokeScheduledByOther:
                    tempTimeTillExpirationBannerText = FormatExpirationMessages("melvimexMessageCard_TimeTillRevokeByOther_Text");
                    break;
                case ExpirationSetByOptions.RevokeScheduledByMe:
                    tempTimeTillExpirationBannerText = FormatExpirationMessages("melvimexMessageCard_TimeTillRevokeByMe_Text");
                    break;

                case ExpirationSetByOptions.DeleteScheduledByOther:
                    tempTimeTillExpirationBannerText = FormatExpirationMessages("melvimexMessageCard_TimeTillDeletedByOther_Text");
                    break;
                case ExpirationSetByOptions.DeleteScheduledByMe:
                    tempTimeTillExpirationBannerText = FormatExpirationMessages("melvimexMessageCard_TimeTillDeletedByMe_Text");
                    break;

                case ExpirationSetByOptions.None:
                    break;
            }

            TimeTillExpirationBannerText = tempTimeTillExpirationBannerText;
        }

        /// <summary>
        /// Example: for sender "Ann", a template "{{sender}} set {{date}}" becomes "Ann set "
        /// followed by ExpireStatus.ExpirationDateTime.
        /// </summary>
        private string FormatExpirationMessages(string messageToFormatResourceKey) => Localization.Provider.ResourceProvider.GetString(messageToFormatResourceKey).Replace("{{sender}}", _messageSender).Replace("{{date}}", ExpireStatus.ExpirationDateTime);
    }
}
