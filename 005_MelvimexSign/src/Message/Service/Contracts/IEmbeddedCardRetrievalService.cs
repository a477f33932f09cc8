using System.Collections.Generic;
using System.Threading.Tasks;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Message.Service.Contracts
{
	/// <summary>
	/// Service that retrieves the embedded cards for the documents in the session.
	/// </summary>
	public interface IEmbeddedCardRetrievalService
	{
		/// <summary>
		/// Delegates to card building for the documents in the session, keyed by the Melvimex
		/// message id.
		/// </summary>
		Task<string> RetrieveEmbeddedCards(IEnumerable<DocumentViewModel> documents, System.Guid melvimexMessageId);
	}
}
