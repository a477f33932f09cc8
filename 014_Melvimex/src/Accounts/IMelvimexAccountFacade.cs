/*
 * Exposes account data through getter methods rather than properties, and IAccount inherits it.
 * Two members carry Obsolete without the error flag, so each use compiles with a warning.
 * GetRefreshTokenValue returns a string rather than a Token.
 */
using System.Collections.Generic;
using Melvimex.Configuration.UserConfiguration;

namespace Melvimex.Accounts
{
    // Provides legacy Melvimex.Account methods.
    public interface IMelvimexAccountFacade:IAsSerializable
    {
        [System.Obsolete("DO NOT USE! Only here for legacy reasons.")]
        IMelvimexAccountSettings GetSettings();

        HashSet<string> GetAliases();

        bool GetIsEnabled();

        string GetRefreshTokenValue();

        bool GetIsLoggedIn();

        [System.Obsolete("DO NOT USE! Only here for legacy reasons.")]
        UserConfiguration GetUserConfiguration();
    }
}
