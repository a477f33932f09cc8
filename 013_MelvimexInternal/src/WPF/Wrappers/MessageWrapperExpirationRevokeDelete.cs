/*
 * Tracks whether a message can be deleted, revoked, un-revoked or given a scheduled expiration,
 * and carries out those actions against the conversation. Each action first updates the message
 * and the flags optimistically so the UI changes at once. It then starts the server call, and its
 * continuation rolls the flags back if the task faulted, was canceled or returned false. The
 * private SetPropertiesTo helpers keep message fields and permission flags in step; true applies a
 * change and false undoes it. Only CanBeRevoked and CanBeUnRevoked raise change notifications.
 */
using System;
using System.Windows.Threading;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Communication.Api.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Messages;

namespace Melvimex.Internal.WPF.Wrappers
{
    /// <summary>
    /// Wrapper for the expiration/revoke/delete methods of a MessageWrapper
    /// </summary>
    public class MessageWrapperExpirationRevokeDelete : NotifyImpl
    {
        /// <summary>
        /// Private permission flags read by the action methods; only the revoke pair is exposed,
        /// with change notifications.
        /// </summary>
        private bool _canBeDeleted;
        private bool _canBeRevoked;
        private bool _canBeUnRevoked;
        /// <summary>
        /// True means no expiration is scheduled, so one may be set; false means one is scheduled
        /// and can be cancelled.
        /// </summary>
        private bool _canSetScheduledExpiration;

        public bool CanBeRevoked
        {
            get => _canBeRevoked;
            // Private setter: values come from the constructor and the SetPropertiesTo helpers,
            // and notification fires only on a real change.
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

            // Set delete permissions

            _canBeDeleted = !MessageWrap.Message.Deleted;
            // Example: for an owner, a message that is not revoked and not deleted gives
            // CanBeRevoked true and CanBeUnRevoked false. A revoked, undeleted message gives the
            // reverse. Non-owners and deleted messages get neither.
            CanBeRevoked = isOwner && !MessageWrap.Message.Revoked && !MessageWrap.Message.Deleted;
            CanBeUnRevoked = isOwner && MessageWrap.Message.Revoked && !MessageWrap.Message.Deleted;

            _canSetScheduledExpiration = MessageWrap.Message.ScheduledExpiration == null;
        }

        public void CancelScheduledExpiration()
        {
            // Acts only when an expiration is scheduled (flag false); otherwise the call does
            // nothing.
            if (!_canSetScheduledExpiration)
            {
                // Cleared locally before the server request so the action display refreshes right
                // away.
                MessageWrap.Message.ScheduledExpiration = null;
                SetPropertiesForScheduledExpiration(true);
                MessageWrap.ExpireStatus.RefreshScheduledExpirationAction();
                MessageWrap.ZivMessage.Conversation.RemoveScheduledExpirationAsync(MessageWrap.Message.Id).ContinueWith(t =>
                {
                    // Order matters: t.Result is read only after the exception and cancel checks,
                    // since reading Result on a faulted or canceled task throws.
                    if (t.Exception != null || t.IsCanceled || !t.Result)
                    {
                        // Restores the scheduled state on failure; the action display is refreshed
                        // in both outcomes.
                        SetPropertiesForScheduledExpiration(false);
                    }
                    MessageWrap.ExpireStatus.RefreshScheduledExpirationAction();
                });
            }
        }

        public void Delete()
        {
            if (_canBeDeleted)
            {
                // Marks the message deleted and revoked, and turns off delete, revoke, un-revoke
                // and expiration scheduling while the call runs.
                SetPropertiesToDelete(true);

                MessageWrap.ZivMessage.Conversation.DeleteMessageAsync(MessageWrap.Message.Id).ContinueWith(t =>
                {
                    if (t.Exception != null || t.IsCanceled || !t.Result)
                    {
                        SetPropertiesToDelete(false);
                    }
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
                    {
                        SetPropertiesToRevoke(false);
                    }
                });
            }
        }

        public void SetScheduledExpiration(DateTimeOffset expirationDate, ExpirationMethod expirationMethod)
        {
            // Creates the expiration object on first use; an existing one is updated in place.
            if (MessageWrap.Message.ScheduledExpiration == null)
            {
                MessageWrap.Message.ScheduledExpiration = new ScheduledExpirationResponse();
            }

            MessageWrap.Message.ScheduledExpiration.ExpiresAt = expirationDate;
            // Delete maps to DeleteContent; any other method becomes MaskContent.
            MessageWrap.Message.ScheduledExpiration.Action = expirationMethod == ExpirationMethod.Delete ? EMessageExpirationAction.DeleteContent : EMessageExpirationAction.MaskContent;

            // Update the visual settings immediately
            SetPropertiesForScheduledExpiration(false);
            MessageWrap.ExpirShowCorrectBanners.RefreshTimeTillExpirationBannerText();
            MessageWrap.ExpireStatus.RefreshScheduledExpirationAction();
            MessageWrap.ExpireStatus.RefreshExpiration();

            MessageWrap.ZivMessage.Conversation.SetScheduledExpirationAsync(MessageWrap.Message.Id).ContinueWith(t =>
            {
                // If something went wrong on the backend, set the interface back in the correct state
                if (t.Exception != null || t.IsCanceled || !t.Result)
                {
                    // On failure, returns to the state where an expiration can be set; status and
                    // banners are refreshed in either case.
                    SetPropertiesForScheduledExpiration(true);
                }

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
                // Applied optimistically: clears Revoked, allows revoking again and allows setting
                // an expiration.
                SetPropertiesToUnRevoke(true);

                MessageWrap.ZivMessage.Conversation.UnRevokeMessageAsync(MessageWrap.Message.Id).ContinueWith(t =>
                {
                    if (t.Exception != null || t.IsCanceled || !t.Result)
                    {
                        SetPropertiesToUnRevoke(false);
                    }
                });
            }
        }

        /// <summary>
        /// True means an expiration can be set, i.e. none is scheduled.
        /// </summary>
        private void SetPropertiesForScheduledExpiration(bool SetExpiration)
        {
            // Example: true makes _canSetScheduledExpiration true and ScheduledExpirationSet
            // false; false does the opposite.
            _canSetScheduledExpiration = SetExpiration;
            MessageWrap.ExpireStatus.ScheduledExpirationSet = !SetExpiration;
        }

        private void SetPropertiesToDelete(bool isDelete)
        {
            // With true, the message is marked deleted and revoked and every permission flag is
            // turned off.
            _canSetScheduledExpiration = !isDelete;
            MessageWrap.Message.Deleted = isDelete;
            MessageWrap.Message.Revoked = isDelete;
            CanBeRevoked = !isDelete;
            CanBeUnRevoked = !isDelete;
            _canBeDeleted = !isDelete;
        }

        private void SetPropertiesToRevoke(bool isRevoke)
        {
            // True marks the message revoked, leaves only un-revoke allowed and blocks expiration
            // scheduling; false flips each of these values.
            MessageWrap.Message.Revoked = isRevoke;
            CanBeRevoked = !isRevoke;
            CanBeUnRevoked = isRevoke;
            _canSetScheduledExpiration = !isRevoke;
        }

        private void SetPropertiesToUnRevoke(bool isUnRevoke)
        {
            // Mirror of SetPropertiesToRevoke: true clears Revoked and re-enables revoking and
            // expiration scheduling.
            _canSetScheduledExpiration = isUnRevoke;
            MessageWrap.Message.Revoked = !isUnRevoke;
            CanBeRevoked = isUnRevoke;
            CanBeUnRevoked = !isUnRevoke;
        }
    }
}
