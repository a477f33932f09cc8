using System.Collections.Generic;
using System.Threading.Tasks;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Message.Builder.Contracts
{
	public interface IEmbeddedCardBuilder
	{
		/// <summary>
		/// Returns the card markup as a string, built for the given documents and tied to the
		/// Melvimex message id.
		/// </summary>
		Task<string> Build(IEnumerable<DocumentViewModel> documents, System.Guid melvimexMessageId);
	}
}
