/*
 * Declares two signing-order operations over document view models: a synchronous query returning
 * notification suppressions as strings, and an asynchronous call that sets the signing order for
 * an account.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvimex.Accounts;
using ViewModel = Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Message.Service.Contracts
{
	public interface ISigningOrderService
	{
		IEnumerable<string> GetNotificationSuppressionsList(IEnumerable<ViewModel.DocumentViewModel> documents);
		Task SetSigningOrder(IAccount account, IEnumerable<ViewModel.DocumentViewModel> documents);
	}
}
