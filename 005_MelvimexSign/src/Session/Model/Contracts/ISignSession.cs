/*
 * Describes a sign session as a read-only pairing of a draft message and its sign pane view model.
 */
using Melvimex.Messages;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Session.Model.Contracts
{
	public interface ISignSession
	{
		IMelvimexDraftMessage MelvimexDraftMessage { get; }
		MelvimexSignPaneViewModel ViewModel { get; }
	}
}
