/*
 * Static factories, marked Obsolete so callers get a warning, that create a standalone Redemption
 * session and a ProfMan profiles object through the loader classes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Redemption;
using ProfMan;

namespace Melvimex.Office.Interop.Redemption
{
    [ExcludeFromCodeCoverage]
#pragma warning disable CA1812 // Avoid uninstantiated internal classes
#pragma warning disable RCS1102 // Make class static.
    [Obsolete("DO NOT USE! Only here for legacy reasons.")]
    public static class LegacyRedemptionStore
#pragma warning restore RCS1102 // Make class static.
#pragma warning restore CA1812 // Avoid uninstantiated internal classes
    {
        [Obsolete("DO NOT USE! Only here for legacy reasons.")]
        public static IRDOSession CreateRDOSession()
        {
            // Unlike RedemptionStore.CreateSession, this session is not attached to Outlook's MAPI
            // session.
            return RedemptionLoader.new_RDOSession();
        }

        [Obsolete("DO NOT USE! Only here for legacy reasons.")]
        public static Profiles CreateProfiles()
        {
            return ProfManLoader.new_Profiles();
        }
    }
}
