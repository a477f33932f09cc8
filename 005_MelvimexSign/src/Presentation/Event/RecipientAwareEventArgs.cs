/*
 * Event data for a recipient whose role changed, holding the recipient and its role before the
 * change.
 */
using System;
using Melvimex.Sign.Presentation.ViewModel;
namespace Melvimex.Sign.Presentation.Event
{
    public class RecipientAwareEventArgs : EventArgs
    {
        public RecipientViewModel Recipient { get; }

        /// <summary>
        /// The recipient's Type holds the new role; this keeps the old one.
        /// </summary>
        public RecipientType PreviousType { get; }

        public RecipientAwareEventArgs(RecipientViewModel recipient, RecipientType previousType)
        {
            this.Recipient = recipient;
            this.PreviousType = previousType;
        }
    }
}
