/*
 * Signals a failed preparation, with a message naming the document's uuid. Both the document and
 * its Document must be non-null when it is constructed.
 */
using System.ComponentModel;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Document.Exception
{
    [Localizable(false)]
    public class DocumentPreparationException : System.Exception
    {
        public DocumentPreparationException(DocumentViewModel document, System.Exception innerException = null)
            : base($"Document preparation failed for document with uuid {document.Document.Uuid}.", innerException)
        {
        }
    }
}
