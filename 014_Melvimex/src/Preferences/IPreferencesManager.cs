/*
 * Stores a message's preferences as a user property or applies a preferences string to a message;
 * both calls return a bool.
 */
using Melvimex.Messages;

namespace Melvimex.Preferences;

public interface IPreferencesManager
{
    bool SavePreferencesAsUserPropertyOnPersistenData(IMelvimexMessageBase melvimexMessage);

    bool ApplyPreferences(IMelvimexMessageBase melvimexMessage, string preferences);
}
