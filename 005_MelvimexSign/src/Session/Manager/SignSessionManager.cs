/*
 * Holds the open sessions in a list that SignSessionProvider searches. StartSession first removes
 * every session whose draft equals the given one, then adds a new one from the factory. As long as
 * sessions are added only this way, each draft has at most one.
 */
using System.Collections.Generic;
using Melvimex.Messages;
using Melvimex.Sign.Presentation.ViewModel;
using Melvimex.Sign.Session.Factory.Contracts;
using Melvimex.Sign.Session.Manager.Contracts;
using Melvimex.Sign.Session.Model.Contracts;

namespace Melvimex.Sign.Session.Manager
{
    /// <summary>
    /// Keeps the open sessions, one per draft: starting a session for a draft replaces its old one.
    /// </summary>
    public class SignSessionManager : ISignSessionManager
    {
        private readonly ISignSessionFactory _signSessionFactory;

        public SignSessionManager(ISignSessionFactory signSessionFactory)
        {
            _signSessionFactory = signSessionFactory;
        }

        public List<ISignSession> Sessions { get; } = new List<ISignSession>();

        public void StartSession(IMelvimexDraftMessage melvimexDraftMessage, MelvimexSignPaneViewModel melvimexSignPaneViewModel)
        {
            // Ending first matters. Without it, a restarted draft would leave its old session in
            // the list, and lookups that take the first match could return the stale one.
            EndSession(melvimexDraftMessage);
            Sessions.Add(_signSessionFactory.Create(melvimexDraftMessage, melvimexSignPaneViewModel));
        }

        public void EndSession(IMelvimexDraftMessage melvimexDraftMessage)
        {
            if (melvimexDraftMessage is null)
            {
                // A null draft ends nothing. The check is needed because Equals is called on the
                // given draft below.
                return;
            }

            // Matching uses the draft's Equals rather than reference identity, and every match is
            // removed.
            Sessions.RemoveAll(session => melvimexDraftMessage.Equals(session.MelvimexDraftMessage));
        }
    }
}
