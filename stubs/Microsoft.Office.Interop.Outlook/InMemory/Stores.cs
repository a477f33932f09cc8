// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): in-memory stores, folders and accounts; a store's
// PropertyAccessor answers the MAPI entry-id properties of its IPM subtree and default folders.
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
            PropertyAccessor = new StoreProperties(this);
            // Only these five default folders exist. GetDefaultFolder for any other type, such as
            // the calendar or contacts, throws KeyNotFoundException from the dictionary, where
            // Outlook returns that folder.
            AddDefault(OlDefaultFolders.olFolderInbox, "Inbox");
            AddDefault(OlDefaultFolders.olFolderDrafts, "Drafts");
            AddDefault(OlDefaultFolders.olFolderOutbox, "Outbox");
            AddDefault(OlDefaultFolders.olFolderSentMail, "Sent Items");
            AddDefault(OlDefaultFolders.olFolderDeletedItems, "Deleted Items");
        }

        internal Session Owner { get; }
        public MailFolder Root { get; }
        public string DisplayName { get; set; }
        /// <summary>
        /// A random 32-digit upper-case hex string, much shorter than the ids Outlook hands out;
        /// folder entry ids are made the same way.
        /// </summary>
        public string StoreID { get; } = Ids.New();
        public OlExchangeStoreType ExchangeStoreType { get; set; } = OlExchangeStoreType.olNotExchange;
        public bool IsCachedExchange { get; set; }
        public bool IsInstantSearchEnabled { get; set; } = true;
        public NameSpace Session => Owner;
        public PropertyAccessor PropertyAccessor { get; }

        public MAPIFolder GetRootFolder() => Root;

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType) => _defaultFolders[FolderType];

        public IEnumerable<MailFolder> AllFolders() => Root.SelfAndDescendants();

        private void AddDefault(OlDefaultFolders type, string name) => _defaultFolders[type] = (MailFolder)Root.FolderList.Add(name);

        internal bool TryGetDefaultFolder(OlDefaultFolders type, out MailFolder folder) => _defaultFolders.TryGetValue(type, out folder);
    }

    /// <summary>
    /// A store's MAPI properties: the entry ids of its IPM subtree (the root folder) and of its default folders
    /// (PR_IPM_SUBTREE_ENTRYID, PR_IPM_OUTBOX_ENTRYID, PR_IPM_WASTEBASKET_ENTRYID, PR_IPM_SENTMAIL_ENTRYID,
    /// PR_IPM_DRAFTS_ENTRYID) as binary, read from the store's folders; any other property as set.
    /// </summary>
    public class StoreProperties : PropertyBag
    {
        private const string PropTag = "http://schemas.microsoft.com/mapi/proptag/0x";

        private static readonly Dictionary<string, OlDefaultFolders?> EntryIdTags = new Dictionary<string, OlDefaultFolders?>(StringComparer.OrdinalIgnoreCase)
        {
            [PropTag + "35E00102"] = null,
            [PropTag + "35E20102"] = OlDefaultFolders.olFolderOutbox,
            [PropTag + "35E30102"] = OlDefaultFolders.olFolderDeletedItems,
            [PropTag + "35E40102"] = OlDefaultFolders.olFolderSentMail,
            [PropTag + "36D70102"] = OlDefaultFolders.olFolderDrafts,
        };

        private readonly MessageStore _store;

        public StoreProperties(MessageStore store)
        {
            _store = store;
        }

        public override object GetProperty(string SchemaName)
        {
            if (SchemaName != null && !Values.ContainsKey(SchemaName) && EntryIdTags.TryGetValue(SchemaName, out var type))
            {
                MailFolder folder = _store.Root;
                if (type is OlDefaultFolders defaultType && !_store.TryGetDefaultFolder(defaultType, out folder))
                {
                    folder = null;
                }

                if (folder != null)
                {
                    return EntryIdBytes(folder.EntryID);
                }
            }

            return base.GetProperty(SchemaName);
        }

        /// <summary>An entry id (hex text, two characters a byte) as the bytes MAPI holds.</summary>
        private static byte[] EntryIdBytes(string entryId)
        {
            var bytes = new byte[entryId.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(entryId.Substring(2 * i, 2), 16);
            }

            return bytes;
        }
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
        /// <summary>
        /// Fixed at olMailItem for every folder, whatever it holds, whereas Outlook gives each
        /// folder the type of item it is made for.
        /// </summary>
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
