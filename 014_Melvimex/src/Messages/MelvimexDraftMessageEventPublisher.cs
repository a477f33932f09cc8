/*
 * Raises draft-change notifications. Each On method raises one of three events, with this
 * publisher as sender and the draft wrapped in a new MelvimexDraftMessageChangeEventArgs.
 */
namespace Melvimex.Messages
{
	using Microsoft.Extensions.Logging;
	using System;

	public class MelvimexDraftMessageEventPublisher : IMelvimexDraftMessageEventPublisher
	{
		public event EventHandler<MelvimexDraftMessageChangeEventArgs> CurrentMessageChanged;
		public event EventHandler<MelvimexDraftMessageChangeEventArgs> RecipientsChanged;
		public event EventHandler<MelvimexDraftMessageChangeEventArgs> SenderChanged;

		public void OnCurrentMessageChanged(IMelvimexDraftMessage melvimexDraftMessage)
		{
			CurrentMessageChanged?.Invoke(this, new MelvimexDraftMessageChangeEventArgs(melvimexDraftMessage));
		}

		public void OnRecipientsChanged(IMelvimexDraftMessage melvimexDraftMessage)
		{
			RecipientsChanged?.Invoke(this, new MelvimexDraftMessageChangeEventArgs(melvimexDraftMessage));
		}

		/// <summary>
		/// This raises SenderChanged, whose name differs from the method name. The null-conditional
		/// Invoke makes each On method a no-op when nothing is subscribed.
		/// </summary>
		public void OnSendUsingAccountChanged(IMelvimexDraftMessage melvimexDraftMessage) => SenderChanged?.Invoke(this, new MelvimexDraftMessageChangeEventArgs(melvimexDraftMessage));
	}
}
