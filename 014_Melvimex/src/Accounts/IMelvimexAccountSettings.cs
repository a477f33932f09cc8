/*
 * Groups three boolean account settings, each exposed as a read-only MelvimexAccountSettingBool
 * object.
 */
namespace Melvimex.Accounts
{
    public interface IMelvimexAccountSettings
    {
        MelvimexAccountSettingBool SaveInboxMessagesUnencrypted { get; }

        MelvimexAccountSettingBool SaveSentMessagesUnencrypted { get; }

        MelvimexAccountSettingBool EnableMelvimexOnNewMessage { get; }
    }
}
