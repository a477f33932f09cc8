/*
 * Event data carrying the document view model that a DocumentControl action refers to.
 */
using System;
using Melvimex.Sign.Presentation.ViewModel;
namespace Melvimex.Sign.Presentation.Event
{
    public class DocumentAwareEventArgs : EventArgs
    {
        public DocumentViewModel Document { get; }

        public DocumentAwareEventArgs(DocumentViewModel document)
        {
            // Stored as given; null is accepted.
            this.Document = document;
        }
    }
}
