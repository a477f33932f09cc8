using System;
using Melvimex.Common.Interfaces;
using Melvimex.Core.Message.Model;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Messages;

namespace Melvimex.Internal.Models
{
    #pragma warning disable CS0618
    /// <summary>
    ///     This is a base class for <see cref="ILegacyMelvimexMessageBase" /> and is only used for legacy reasons where no
    ///     IMelvimexMessageFactory is available.
    /// </summary>
    [Obsolete("Use Melvimex.Messages.IMelvimexMessageBase instead.")]
    public abstract class LegacyMelvimexMessageBase<T> : MelvimexBase, ILegacyMelvimexMessageBase
        where T : IMelvimexMessageBase
    {
        /// <summary>
        /// Every member below forwards to this wrapped message, so it must be set before any of
        /// them is used.
        /// </summary>
        protected T MelvimexMessage { get; set; }
        public MelvimexMessageId MelvimexMessageId => MelvimexMessage.MelvimexMessageId;

        /// <summary>
        /// Setting MessageIndex, like CanRender, writes straight through to the wrapped message.
        /// </summary>
        public long MessageIndex
        {
            get => MelvimexMessage.MessageIndex;
            set => MelvimexMessage.MessageIndex = value;
        }

        public bool IsDraft => MelvimexMessage.IsDraft;

        public bool IsEnabled => MelvimexMessage.IsEnabled;

        public bool CanRender
        {
            get => MelvimexMessage.CanRender;
            set => MelvimexMessage.CanRender = value;
        }

        public bool IsReplyOrQuote => MelvimexMessage.IsReplyOrQuote;

        public bool IsReply => MelvimexMessage.IsReply;

        public bool IsQuote => MelvimexMessage.IsQuote;

        public bool Equals(IMelvimexMessageBase other) => MelvimexMessage.Equals(other);
    }
    #pragma warning restore CS0618
}

namespace Melvimex.Internal.Models.Interfaces
{
    /// <summary>
    ///     What <see cref="Melvimex.Internal.Models.LegacyMelvimexMessageBase{T}" /> offers callers that hold an old
    ///     message model: the members of the wrapped message and the weak PropertyChanged subscription.
    /// </summary>
    [Obsolete("Use Melvimex.Messages.IMelvimexMessageBase instead.")]
    public interface ILegacyMelvimexMessageBase : IMelvimexMessageBase, Common.Model.Contracts.IMelvimexBase
    {
    }
}
