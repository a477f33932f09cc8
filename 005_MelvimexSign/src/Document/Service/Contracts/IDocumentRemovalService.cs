/*
 * Declares the asynchronous removal of a document model on behalf of an account.
 */
using System.Threading.Tasks;
using Melvimex.Accounts;
using Model = Melvimex.Sign.Document.Model;

namespace Melvimex.Sign.Document.Service.Contracts
{
	public interface IDocumentRemovalService
	{
		Task RemoveDocument(Model.Document document, IAccount account);
	}
}
