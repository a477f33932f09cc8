/*
 * Per-account setting names with no explicit values, so each member's number is its position
 * counted from 0 and reordering the members changes those numbers.
 */
namespace Melvimex.Internal.Models
{
    internal enum EAccountSetting
    {
        CollectNonMelvimexLogInfo,
        EnableMelvimexOnBusinessRuleTrigger,
        MonitorAllMessages,
        SaveSentMessagesUnencrypted,
        SaveInboxMessagesUnencrypted,
        EnableMelvimexOnNewMessage,
		ReverseMessageOrdering,
		AddSignatureToReply,
        TutorialsShown,
        SyncSentItemsThisAccount
    }
}
