/*
 * Declares the single asynchronous step that prepares a document view model for an account.
 */
using System.Threading.Tasks;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Document.Controller.Contracts
{
	public interface IPrepareController
	{
		Task Prepare(DocumentViewModel documentViewModel, Accounts.IAccount account);
	}
}
