/*
 * Carries the affected draft to handlers of the publisher's change events; the reference is
 * get-only after construction.
 */
namespace Melvimex.Messages
{
	using System;

	public class MelvimexDraftMessageChangeEventArgs : EventArgs
	{
		public IMelvimexDraftMessage MelvimexDraftMessage { get; }

		public MelvimexDraftMessageChangeEventArgs(IMelvimexDraftMessage melvimexDraftMessage) => MelvimexDraftMessage = melvimexDraftMessage;
	}
}
