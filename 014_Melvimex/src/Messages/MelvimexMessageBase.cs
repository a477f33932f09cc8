namespace Melvimex.Messages
{
	using System;

	/// <summary>
	/// Shared identity for all messages. Equality is based on the id string, not the reference.
	/// </summary>
	public abstract class MelvimexMessageBase : IMelvimexMessageBase
	{
		public MelvimexMessageBase(MelvimexMessageId melvimexMessageId, long messageIndex = 1)
		{
			MelvimexMessageId = melvimexMessageId;
			MessageIndex = messageIndex;
		}

		public MelvimexMessageId MelvimexMessageId { get; }

		public long MessageIndex { get; set; }

		public bool IsDraft { get; protected set; }

		/// <summary>
		/// No setter and never assigned, so these flags are always false here.
		/// </summary>
		public bool IsEnabled { get; }

		public bool CanRender { get; set; }

		public bool IsReplyOrQuote { get; }

		public bool IsReply { get; }

		public bool IsQuote { get; }

		/// <summary>
		/// Two messages match when their id strings match, and that includes the "_draft" suffix.
		/// Ids that are empty or whitespace never match. If either message has a null
		/// MelvimexMessageId, this throws.
		/// </summary>
		public bool Equals(IMelvimexMessageBase other)
		{
			return Equals(this, other) ||
				   (null != other &&
					false == string.IsNullOrWhiteSpace(MelvimexMessageId.ToString()) &&
					false == string.IsNullOrWhiteSpace(other.MelvimexMessageId.ToString()) &&
					MelvimexMessageId.ToString().Equals(other.MelvimexMessageId.ToString()));
		}
	}
}
