/*
 * Declares three asynchronous document steps: loading a document into the hosted view model from a
 * message DTO, refreshing a document view model for an account, and checking whether a document
 * has been prepared.
 */
using System.Threading.Tasks;
using Melvimex.Sign.Message.DTO;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Document.Controller.Contracts
{
	public interface IGetController
	{
		Task Get(MelvimexSignHostedViewModel viewModel, DocumentDTO documentDto);
		Task Refresh(DocumentViewModel documentViewModel, Accounts.IAccount account);
		Task<bool> VerifyIfDocumentIsPrepared(DocumentViewModel documentViewModel, Accounts.IAccount account);
	}
}
