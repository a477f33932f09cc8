using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Communication.Sign.Resources.Document.Id.Prepare;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Document.Service.Contracts
{
	/// <summary>
	/// Service that finishes the preparation of a Melvimex Sign Document.
	/// </summary>
	public interface IDocumentPreparationService
	{
		/// <summary>
		/// Returns the server's success content for the prepare request.
		/// </summary>
		Task<PostOKContent> Prepare(DocumentViewModel documentViewModel, IAccount account);
	}
}
