// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): the enumerations the add-in uses.
namespace Microsoft.Office.Interop.Outlook
{
    public enum OlDefaultFolders
    {
        olFolderDeletedItems,
        olFolderOutbox,
        olFolderSentMail,
        olFolderInbox,
        olFolderDrafts,
    }

    public enum OlItemType
    {
        olMailItem,
    }

    public enum OlBodyFormat
    {
        olFormatUnspecified,
        olFormatPlain,
        olFormatHTML,
        olFormatRichText,
    }

    public enum OlMailRecipientType
    {
        olOriginator = 0,
        olTo = 1,
        olCC = 2,
        olBCC = 3,
    }

    public enum OlAttachmentType
    {
        olByValue,
        olByReference,
        olEmbeddeditem,
        olOLE,
        olByWebReference,
    }

    public enum OlUserPropertyType
    {
        olText,
    }

    public enum OlImportance
    {
        olImportanceLow,
        olImportanceNormal,
        olImportanceHigh,
    }

    public enum OlInspectorClose
    {
        olSave,
        olDiscard,
        olPromptForSave,
    }

    public enum OlEditorType
    {
        olEditorText,
        olEditorHTML,
        olEditorRTF,
        olEditorWord,
    }

    public enum OlExchangeStoreType
    {
        olPrimaryExchangeMailbox,
        olExchangeMailbox,
        olExchangePublicFolder,
        olNotExchange,
        olAdditionalExchangeMailbox,
    }

    public enum OlAddressEntryUserType
    {
        olExchangeUserAddressEntry,
        olExchangeDistributionListAddressEntry,
        olExchangeAgentAddressEntry,
        olExchangeRemoteUserAddressEntry,
        olOutlookContactAddressEntry,
        olSmtpAddressEntry,
    }
}
