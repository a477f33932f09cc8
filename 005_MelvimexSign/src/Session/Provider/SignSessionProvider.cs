/*
 * Searches SignSessionManager's list in order and returns the first session that matches. When
 * several sessions match, the one added earliest wins.
 */
using System;
using System.Linq;
using Melvimex.Sign.Session.Manager.Contracts;
using Melvimex.Sign.Session.Model;
using Melvimex.Sign.Session.Model.Contracts;
using Melvimex.Sign.Session.Provider.Contracts;

namespace Melvimex.Sign.Session.Provider
{
    /// <summary>
    /// Finds an open session; each lookup gives null when no session matches.
    /// </summary>
    public class SignSessionProvider : ISignSessionProvider
    {
        private readonly ISignSessionManager _signSessionManager;

        public SignSessionProvider(ISignSessionManager signSessionManager)
        {
            _signSessionManager = signSessionManager;
        }

        public ISignSession ByEmailAddress(string emailAddress)
        {
            // The address comparison ignores case. A session whose draft is null yields a null
            // address, which string.Equals treats as equal only to a null emailAddress.
            return _signSessionManager.Sessions.FirstOrDefault(session =>
                string.Equals(session.MelvimexDraftMessage?.GetCanonicalEmailAddress(), emailAddress, StringComparison.OrdinalIgnoreCase));
        }

        public ISignSession ByMelvimexMessageId(Guid messageId)
        {
            // A null draft or null message id makes the lifted comparison false, so such sessions
            // never match.
            return _signSessionManager.Sessions.FirstOrDefault(session => session.MelvimexDraftMessage?.MelvimexMessageId?.MessageId == messageId);
        }

        public ISignSession ByInspectorSessionId(int inspectorSessionId)
        {
            // Only a SignSession carries an inspector id. Other ISignSession types, and sessions
            // started while no inspector was active, have null here and never match.
            return _signSessionManager.Sessions.FirstOrDefault(session => (session as SignSession)?.InspectorSessionId == inspectorSessionId);
        }
    }
}
