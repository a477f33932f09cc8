/*
 * Declares how the addresses for signing, preparing and viewing a document, and for the sign
 * overview, are built; only the overview address needs no document.
 */
using System;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Document.Builder.Contracts
{
	public interface ISignDocumentUriBuilder
	{
		Uri BuildSignUri(DocumentViewModel document);
		Uri BuildPrepareUri(DocumentViewModel document);
		Uri BuildSignOverviewUri();
		Uri BuildViewUri(DocumentViewModel document);
	}
}
