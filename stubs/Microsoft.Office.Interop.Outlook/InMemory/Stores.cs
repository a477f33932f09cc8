// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): in-memory stores, folders and accounts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Outlook.InMemory
{
    public class MessageStore : Store
    {
        private readonly Dictionary<OlDefaultFolders, MailFolder> _defaultFolders = new Dictionary<OlDefaultFolders, MailFolder>();

        public MessageStore(Session session, string displayName)
        {
            Owner = session;
            DisplayName = displayName;
            Root = new MailFolder(displayName, this, null);
            AddDefault(OlDefaultFolders.olFolderInbox, "Inbox");
            AddDefault(OlDefaultFolders.olFolderDrafts, "Drafts");
            AddDefault(OlDefaultFolders.olFolderOutbox, "Outbox");
            AddDefault(OlDefaultFolders.olFolderSentMail, "Sent Items");
            AddDefault(OlDefaultFolders.olFolderDeletedItems, "Deleted Items");
        }

        internal Session Owner { get; }
        public MailFolder Root { get; }
        public string DisplayName { get; set; }
        public string StoreID { get; } = Ids.New();
        public OlExchangeStoreType ExchangeStoreType { get; set; } = OlExchangeStoreType.olNotExchange;
        public bool IsCachedExchange { get; set; }
        public bool IsInstantSearchEnabled { get; set; } = true;
        public NameSpace Session => Owner;
        public PropertyAccessor PropertyAccessor { get; } = new PropertyBag();

        public MAPIFolder GetRootFolder() => Root;

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType) => _defaultFolders[FolderType];

        public IEnumerable<MailFolder> AllFolders() => Root.SelfAndDescendants();

        private void AddDefault(OlDefaultFolders type, string name) => _defaultFolders[type] = (MailFolder)Root.FolderList.Add(name);
    }

    public class MailFolder : Folder
    {
        public MailFolder(string name, MessageStore store, MailFolder parent)
        {
            Name = name;
            OwnerStore = store;
            ParentFolder = parent;
            FolderList = new FolderList(this);
        }

        public MessageStore OwnerStore { get; }
        public MailFolder ParentFolder { get; }
        public FolderList FolderList { get; }
        public ItemList ItemList { get; } = new ItemList();

        public string Name { get; set; }
        public string EntryID { get; } = Ids.New();
        public string StoreID => OwnerStore.StoreID;
        public string FolderPath => ParentFolder == null ? "\\\\" + Name : ParentFolder.FolderPath + "\\" + Name;
        public object Parent => (object)ParentFolder ?? OwnerStore.Owner;
        public Store Store => OwnerStore;
        public OlItemType DefaultItemType => OlItemType.olMailItem;
        public Folders Folders => FolderList;
        public Items Items => ItemList;

        /// <summary>Puts an item into this folder (taking it out of the folder it was in).</summary>
        public void AddItem(Mail mail)
        {
            mail.Folder?.ItemList.List.Remove(mail);
            mail.Folder = this;
            mail.EnsureEntryId();
            ItemList.List.Add(mail);
        }

        internal IEnumerable<MailFolder> SelfAndDescendants()
        {
            yield return this;
            foreach (MailFolder child in FolderList.List.Cast<MailFolder>())
            {
                foreach (var f in child.SelfAndDescendants())
                {
                    yield return f;
                }
            }
        }
    }

    public class MailAccount : Account
    {
        private readonly Session _session;

        public MailAccount(Session session, string displayName, string smtpAddress, MessageStore deliveryStore)
        {
            _session = session;
            DisplayName = displayName;
            SmtpAddress = smtpAddress;
            DeliveryStore = deliveryStore;
        }

        public string DisplayName { get; set; }
        public string SmtpAddress { get; set; }
        public Store DeliveryStore { get; set; }

        public Recipient CurrentUser
        {
            get
            {
                var recipient = new MailRecipient(_session, SmtpAddress);
                recipient.Resolve();
                recipient.DisplayName = DisplayName;
                return recipient;
            }
        }

        /// <summary>The address entry mails sent from this account carry as their sender.</summary>
        public AddressBookEntry AsSender() => new AddressBookEntry(DisplayName, SmtpAddress, OlAddressEntryUserType.olSmtpAddressEntry);
    }

    internal static class Ids
    {
        public static string New() => Guid.NewGuid().ToString("N").ToUpperInvariant();
    }
}
