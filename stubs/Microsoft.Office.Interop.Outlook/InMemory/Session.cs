// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): the in-memory MAPI session (NameSpace):
// stores, accounts, an address book, and look-ups by entry id.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook.InMemory
{
    public class Session : NameSpace
    {
        private readonly OutlookApp _app;

        public Session(OutlookApp app)
        {
            _app = app;
        }

        public StoreList StoreList { get; } = new StoreList();
        public AccountList AccountList { get; } = new AccountList();

        /// <summary>Entries that recipients resolve against (besides plain SMTP addresses).</summary>
        public List<AddressBookEntry> AddressBook { get; } = new List<AddressBookEntry>();

        /// <summary>The folder <see cref="PickFolder"/> returns (null: the user cancelled).</summary>
        public MAPIFolder FolderToPick { get; set; }

        public Application Application => _app;
        internal OutlookApp App => _app;
        public Accounts Accounts => AccountList;
        public Stores Stores => StoreList;
        public object MAPIOBJECT => this;

        public MessageStore DefaultStore => (MessageStore)StoreList.List.First();

        public MailAccount DefaultAccount => (MailAccount)AccountList.List.FirstOrDefault();

        /// <summary>
        /// Built from the first added account, so it is null before any AddAccount, whereas Outlook
        /// reports the user logged on to the profile.
        /// </summary>
        public Recipient CurrentUser => DefaultAccount?.CurrentUser;

        public MessageStore AddStore(string displayName)
        {
            var store = new MessageStore(this, displayName);
            StoreList.List.Add(store);
            return store;
        }

        public MailAccount AddAccount(string userName, string smtpAddress, MessageStore deliveryStore)
        {
            var account = new MailAccount(this, userName, smtpAddress, deliveryStore);
            AccountList.List.Add(account);
            return account;
        }

        public Recipient CreateRecipient(string RecipientName) => new MailRecipient(this, RecipientName);

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType) => DefaultStore.GetDefaultFolder(FolderType);

        public MAPIFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore = null)
        {
            return StoresFor(EntryIDStore).SelectMany(s => s.AllFolders()).FirstOrDefault(f => f.EntryID == EntryIDFolder)
                ?? throw new COMException("The folder with entry id " + EntryIDFolder + " could not be found.");
        }

        public object GetItemFromID(string EntryIDItem, object EntryIDStore = null)
        {
            // Finds only Mail items lying in some store's folders, whereas Outlook also finds
            // other item types.
            return StoresFor(EntryIDStore).SelectMany(s => s.AllFolders()).SelectMany(f => f.ItemList.List.OfType<Mail>()).FirstOrDefault(m => m.EntryID == EntryIDItem)
                ?? throw new COMException("The item with entry id " + EntryIDItem + " could not be found.");
        }

        public Store GetStoreFromID(string ID)
        {
            return StoreList.List.FirstOrDefault(s => s.StoreID == ID) ?? throw new COMException("The store with id " + ID + " could not be found.");
        }

        /// <summary>
        /// Returns FolderToPick without showing any dialog, unlike Outlook, which asks the user.
        /// </summary>
        public MAPIFolder PickFolder() => FolderToPick;

        /// <summary>Finds the address book entry for a name or address, or makes an SMTP entry for an address.</summary>
        internal AddressBookEntry Resolve(string nameOrAddress)
        {
            if (string.IsNullOrWhiteSpace(nameOrAddress))
            {
                return null;
            }

            string text = nameOrAddress.Trim();
            // The first match wins, so a name shared by two entries still resolves, whereas
            // Outlook treats such a name as ambiguous and leaves it unresolved.
            var entry = AddressBook.FirstOrDefault(e => string.Equals(e.Name, text, StringComparison.OrdinalIgnoreCase)
                                                       || string.Equals(e.Address, text, StringComparison.OrdinalIgnoreCase)
                                                       || string.Equals(e.PrimarySmtpAddress, text, StringComparison.OrdinalIgnoreCase));
            if (entry != null)
            {
                return entry;
            }

            int at = text.IndexOf('@');
            if (at > 0 && at < text.Length - 1 && text.IndexOf(' ') < 0)
            {
                return new AddressBookEntry(text, text, OlAddressEntryUserType.olSmtpAddressEntry);
            }

            return null;
        }

        private IEnumerable<MessageStore> StoresFor(object storeId)
        {
            var id = storeId as string;
            return StoreList.List.Cast<MessageStore>().Where(s => string.IsNullOrEmpty(id) || s.StoreID == id);
        }
    }
}
