/*
 * Declares creation of a sign session that pairs a draft message with its sign pane view model.
 */
using Melvimex.Messages;
using Melvimex.Sign.Presentation.ViewModel;
using Melvimex.Sign.Session.Model.Contracts;

namespace Melvimex.Sign.Session.Factory.Contracts
{
	public interface ISignSessionFactory
	{
		ISignSession Create(IMelvimexDraftMessage melvimexDraftMessage, MelvimexSignPaneViewModel melvimexSignPaneViewModel);
	}
}
