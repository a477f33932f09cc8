/*
 * Keeps the list of sign sessions. One call starts a session from a draft message and its pane
 * view model, and another ends it, identified by the draft message alone.
 */
using System.Collections.Generic;
using Melvimex.Messages;
using Melvimex.Sign.Presentation.ViewModel;
using Melvimex.Sign.Session.Model.Contracts;

namespace Melvimex.Sign.Session.Manager.Contracts
{
	public interface ISignSessionManager
	{
		List<ISignSession> Sessions { get; }

		void EndSession(IMelvimexDraftMessage melvimexDraftMessage);
		void StartSession(IMelvimexDraftMessage melvimexDraftMessage, MelvimexSignPaneViewModel melvimexSignPaneViewModel);
	}
}
