/*
 * Translates each EAccountSetting value into the string key for that account setting, through one
 * switch over private constants that all share the "plugin." prefix. GetName is the only entry
 * point and holds no state, so it can be called from anywhere and in any order.
 */
namespace Melvimex.Internal.Models
{
    internal static class AccountSettingKeyResolver
    {
        /// <summary>
        /// Callers receive these texts exactly as written, so editing one makes its setting resolve
        /// to a different key.
        /// </summary>
        private const string CollectNonMelvimexLogInfo = "plugin.collectNonzivverLogInfo";
        private const string EnableMelvimexOnBusinessRuleTrigger = "plugin.enable2faOnBusinessrules";
        private const string MonitorAllMessages = "plugin.monitorAllMessages";
        private const string SaveSentMessagesUnencrypted = "plugin.saveUnencryptedMessages";
        private const string SaveInboxMessagesUnencrypted = "plugin.saveUnencryptedMessagesInbox";
        private const string EnableMelvimexOnNewMessage = "plugin.secureMailDefaultEnabled";
        private const string ReverseMessageOrdering = "plugin.reverseMessageDisplay";
        private const string AddSignatureToReply = "plugin.addSignatureToReply";
        private const string TutorialsShown = "plugin.tutorialsShown";
        private const string SyncSentItemsThisAccount = "plugin.syncSentItemsThisAccount";

        /// <summary>
        /// Any value without a case, such as an enum member not listed here or an integer cast to
        /// EAccountSetting, returns string.Empty rather than throwing. A new setting therefore
        /// needs both a constant and a case, or it silently resolves to an empty key.
        /// </summary>
        internal static string GetName(EAccountSetting accountSetting)
        {
            string result;

            switch (accountSetting)
            {
                case EAccountSetting.CollectNonMelvimexLogInfo: result = CollectNonMelvimexLogInfo; break;
                case EAccountSetting.EnableMelvimexOnBusinessRuleTrigger: result = EnableMelvimexOnBusinessRuleTrigger; break;
                case EAccountSetting.MonitorAllMessages: result = MonitorAllMessages; break;
                case EAccountSetting.SaveSentMessagesUnencrypted: result = SaveSentMessagesUnencrypted; break;
                case EAccountSetting.SaveInboxMessagesUnencrypted: result = SaveInboxMessagesUnencrypted; break;
                case EAccountSetting.EnableMelvimexOnNewMessage: result = EnableMelvimexOnNewMessage; break;
                case EAccountSetting.ReverseMessageOrdering: result = ReverseMessageOrdering; break;
                case EAccountSetting.AddSignatureToReply: result = AddSignatureToReply; break;
                case EAccountSetting.TutorialsShown: result = TutorialsShown; break;
                case EAccountSetting.SyncSentItemsThisAccount: result = SyncSentItemsThisAccount; break;

                default:
                    result = string.Empty;
                    break;
            }

            return result;
        }
    }
}
