/*
 * Contract for moving message-expiration settings into and out of a
 * MelvimexMessageExpirationPreferences object.
 */
using Melvimex.Preferences;

namespace Melvimex.Messages;

public interface IMelvimexMessageExpiration
{
    void FillPreferences(MelvimexMessageExpirationPreferences expiration);

    MelvimexMessageExpirationPreferences GetPreferences();
}
