// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): the interfaces the add-in calls, with only
// the members it uses. Collections are 1-based and indexed by position (or by name where a name makes sense).
using System;
using System.Collections;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// Declares no events, whereas in Outlook's interop Application also derives from
    /// ApplicationEvents_11_Event.
    /// </summary>
    public interface _Application
    {
        NameSpace Session { get; }
        Explorers Explorers { get; }
        Inspectors Inspectors { get; }
        Microsoft.Office.Core.COMAddIns COMAddIns { get; }
        Microsoft.Office.Core.LanguageSettings LanguageSettings { get; }
        NameSpace GetNamespace(string Type);
        Explorer ActiveExplorer();
        Inspector ActiveInspector();
        object ActiveWindow();
        object CreateItem(OlItemType ItemType);
    }

    public interface Application : _Application { }

    public interface _NameSpace
    {
        Application Application { get; }
        Accounts Accounts { get; }
        Stores Stores { get; }
        object MAPIOBJECT { get; }
        Recipient CurrentUser { get; }
        Recipient CreateRecipient(string RecipientName);
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
        MAPIFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore = null);
        object GetItemFromID(string EntryIDItem, object EntryIDStore = null);
        Store GetStoreFromID(string ID);
        MAPIFolder PickFolder();
    }

    public interface NameSpace : _NameSpace { }

    /// <summary>
    /// Has no events, unlike Outlook's Explorer, which derives from ExplorerEvents_10_Event; the
    /// in-memory ExplorerWindow declares SelectionChange and the rest on the class itself.
    /// </summary>
    public interface Explorer
    {
        Application Application { get; }
        MAPIFolder CurrentFolder { get; set; }
        Selection Selection { get; }
        object ActiveInlineResponse { get; }
        object ActiveInlineResponseWordEditor { get; }
        void ClearSelection();
    }

    public interface Explorers : IEnumerable
    {
        int Count { get; }
        Explorer this[object Index] { get; }
    }

    /// <summary>
    /// Likewise declares no events, where Outlook's Inspector derives from
    /// InspectorEvents_10_Event; InspectorWindow raises its own.
    /// </summary>
    public interface Inspector
    {
        Application Application { get; }
        object CurrentItem { get; }
        OlEditorType EditorType { get; }
        int Height { get; set; }
        object WordEditor { get; }
        bool IsWordMail();
        void Activate();
        void Close(OlInspectorClose SaveMode);
    }

    public interface Inspectors : IEnumerable
    {
        int Count { get; }
        Inspector this[object Index] { get; }
    }

    /// <summary>
    /// Holds only Body and HTMLBody, with the other members on MailItem, whereas in Outlook's
    /// interop _MailItem holds all of them and MailItem adds the ItemEvents_10_Event events, which
    /// are absent here.
    /// </summary>
    public interface _MailItem
    {
        string Body { get; set; }
        string HTMLBody { get; set; }
    }

    public interface MailItem : _MailItem
    {
        Application Application { get; }
        NameSpace Session { get; }
        object Parent { get; }
        string EntryID { get; }
        string Subject { get; set; }
        OlBodyFormat BodyFormat { get; set; }
        OlImportance Importance { get; set; }
        string ConversationIndex { get; }
        int Size { get; }
        bool Sent { get; }
        DateTime SentOn { get; }
        DateTime ReceivedTime { get; }
        DateTime LastModificationTime { get; }
        DateTime DeferredDeliveryTime { get; set; }
        string SenderEmailAddress { get; }
        string SenderEmailType { get; }
        AddressEntry Sender { get; set; }
        string SentOnBehalfOfName { get; set; }
        string ReceivedByEntryID { get; }
        string ReceivedByName { get; }
        string ReceivedOnBehalfOfName { get; }
        Account SendUsingAccount { get; set; }
        MAPIFolder SaveSentMessageFolder { get; set; }
        Recipients Recipients { get; }
        Attachments Attachments { get; }
        UserProperties UserProperties { get; }
        PropertyAccessor PropertyAccessor { get; }
        void Save();
        void Send();
        void Delete();
        void Close(OlInspectorClose SaveMode);
        void Display(object Modal = null);
        object Copy();
        object Move(MAPIFolder DestFldr);
        MailItem Reply();
        MailItem ReplyAll();
        MailItem Forward();
    }

    public interface Recipient
    {
        string Name { get; }
        string Address { get; }
        string EntryID { get; }
        int Type { get; set; }
        bool Resolved { get; }
        AddressEntry AddressEntry { get; }
        PropertyAccessor PropertyAccessor { get; }
        bool Resolve();
    }

    public interface Recipients : IEnumerable
    {
        int Count { get; }
        Recipient this[object Index] { get; }
        Recipient Add(string Name);
        void Remove(int Index);
        bool ResolveAll();
    }

    public interface Attachment
    {
        int Index { get; }
        string DisplayName { get; set; }
        string FileName { get; }
        string PathName { get; }
        int Position { get; set; }
        int Size { get; }
        OlAttachmentType Type { get; }
        PropertyAccessor PropertyAccessor { get; }
        void SaveAsFile(string Path);
        void Delete();
    }

    public interface Attachments : IEnumerable
    {
        int Count { get; }
        Attachment this[object Index] { get; }
        Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null);
        void Remove(int Index);
    }

    public interface MAPIFolder
    {
        string Name { get; set; }
        string EntryID { get; }
        string StoreID { get; }
        string FolderPath { get; }
        object Parent { get; }
        Store Store { get; }
        OlItemType DefaultItemType { get; }
        Folders Folders { get; }
        Items Items { get; }
    }

    public interface Folder : MAPIFolder { }

    public interface Folders : IEnumerable
    {
        int Count { get; }
        MAPIFolder this[object Index] { get; }
        MAPIFolder Add(string Name, object Type = null);
    }

    public interface Items : IEnumerable
    {
        int Count { get; }
        object this[object Index] { get; }
        Items Restrict(string Filter);
    }

    public interface Selection : IEnumerable
    {
        int Count { get; }
        object this[object Index] { get; }
    }

    public interface Store
    {
        string DisplayName { get; }
        string StoreID { get; }
        OlExchangeStoreType ExchangeStoreType { get; }
        bool IsCachedExchange { get; }
        bool IsInstantSearchEnabled { get; }
        NameSpace Session { get; }
        PropertyAccessor PropertyAccessor { get; }
        MAPIFolder GetRootFolder();
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
    }

    public interface Stores : IEnumerable
    {
        int Count { get; }
        Store this[object Index] { get; }
    }

    public interface Account
    {
        string DisplayName { get; }
        string SmtpAddress { get; }
        Recipient CurrentUser { get; }
        Store DeliveryStore { get; }
    }

    public interface Accounts : IEnumerable
    {
        int Count { get; }
        Account this[object Index] { get; }
    }

    public interface AddressEntry
    {
        string ID { get; }
        string Name { get; }
        string Address { get; }
        OlAddressEntryUserType AddressEntryUserType { get; }
        object MAPIOBJECT { get; }
        AddressEntries Members { get; }
        PropertyAccessor PropertyAccessor { get; }
        ExchangeUser GetExchangeUser();
        ExchangeDistributionList GetExchangeDistributionList();
    }

    public interface AddressEntries : IEnumerable
    {
        int Count { get; }
        AddressEntry this[object Index] { get; }
    }

    public interface ExchangeUser
    {
        string Name { get; }
        string Address { get; }
        string PrimarySmtpAddress { get; }
    }

    public interface ExchangeDistributionList
    {
        string Name { get; }
        string Address { get; }
        string PrimarySmtpAddress { get; }
    }

    public interface PropertyAccessor
    {
        object GetProperty(string SchemaName);
        void SetProperty(string SchemaName, object Value);
        void DeleteProperty(string SchemaName);
    }

    public interface UserProperty
    {
        string Name { get; }
        OlUserPropertyType Type { get; }
        bool IsUserProperty { get; }
        object Value { get; set; }
        void Delete();
    }

    public interface UserProperties : IEnumerable
    {
        int Count { get; }
        UserProperty this[object Index] { get; }
        UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null);
        UserProperty Find(string Name, object Custom = null);
        void Remove(int Index);
    }

    // Only handed to the add-in's COM releaser: no members are called.
    public interface ContactItem { }

    /// <summary>
    /// Empty, unlike Outlook's UserDefinedProperties with its Add, Find and Remove.
    /// </summary>
    public interface UserDefinedProperties { }

    public interface UserDefinedProperty { }
}
