using System;

namespace Melvimex.Messages
{
    public interface IMelvimexMessageBase : IEquatable<IMelvimexMessageBase>
    {
        MelvimexMessageId MelvimexMessageId { get; }

        /// <summary>
        /// MessageIndex is a settable long, while MelvimexMessageId is read-only.
        /// </summary>
        long MessageIndex { get; set; }

        bool IsDraft { get; }

        bool IsEnabled { get; }

        bool CanRender { get; set; }

        bool IsReplyOrQuote { get; }

        bool IsReply { get; }

        bool IsQuote { get; }
    }
}
