using System.Windows.Threading;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Internal.WPF.Wrappers
{
    /// <summary>
    /// Exposes revoke and delete flags for one message, split by whether the current user owns it.
    /// </summary>
    public class MessageWrapperRevokeDeleteStatus : NotifyImpl
    {
        /// <summary>
        /// Indicates whether the message is created by the owner.
        /// </summary>
        private readonly bool _isOwner;

        /// <summary>
        /// Gets a value indicating whether the message is deleted.
        /// </summary>
        public bool IsDeleted => Message.Deleted;

        /// <summary>
        /// Gets a value indicating whether this instance is deleted by me.
        /// </summary>
        public bool IsDeletedByMe => _isOwner && IsDeleted;

        /// <summary>
        /// Gets a value indicating whether this instance is deleted by other.
        /// </summary>
        public bool IsDeletedByOther => !_isOwner && IsDeleted;

        /// <summary>
        /// Gets a value indicating whether the message is revoked.
        /// </summary>
        public bool IsRevoked => Message.Revoked;

        /// <summary>
        /// Gets a value indicating whether this instance is revoked by me.
        /// </summary>
        public bool IsRevokedByMe => IsRevoked && _isOwner;

        /// <summary>
        /// Gets a value indicating whether this instance is revoked by other.
        /// </summary>
        public bool IsRevokedByOther => IsRevoked && !_isOwner;

        /// <summary>
        /// Gets the inbound message response.
        /// </summary>
        public ConversationMessageResponse Message { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageWrapperRevokeDeleteStatus"/> class.
        /// </summary>
        /// <param name="message">The inbound message containing the information.</param>
        /// <param name="isOwner">Indicates whether the message is created by the owner.</param>
        public MessageWrapperRevokeDeleteStatus(Dispatcher dispatcher, ConversationMessageResponse message, bool isOwner)
            : base(dispatcher)
        {
            // Ownership is fixed at construction, so the by-me and by-other flags never swap for
            // an instance.
            Message  = message;
            _isOwner = isOwner;
        }
    }
}
