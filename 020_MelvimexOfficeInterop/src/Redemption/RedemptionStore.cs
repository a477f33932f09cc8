/*
 * Creates Redemption sessions that reuse Outlook's logged-on MAPI session instead of logging on
 * separately.
 */
using System.Diagnostics.CodeAnalysis;
using Melvimex.Office.Interop;
using Melvimex.Office.Interop.Redemption;

namespace Redemption
{
    [ExcludeFromCodeCoverage]
    internal class RedemptionStore : IRedemptionStore
    {
        private readonly IOutlookApplication _outlook;

        public RedemptionStore(IOutlookApplication outlook)
        {
            _outlook = outlook;
        }

        public RDOSession CreateSession()
        {
            var session = RedemptionLoader.new_RDOSession();
            // Assigning the MAPIOBJECT of Outlook's namespace is what binds the new session to
            // Outlook's profile.
            session.MAPIOBJECT = _outlook.GetNameSpace().MAPIOBJECT;

            return session;
        }
    }
}
