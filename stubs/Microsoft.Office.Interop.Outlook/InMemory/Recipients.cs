// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): in-memory recipients of an item.
using System.Linq;

namespace Microsoft.Office.Interop.Outlook.InMemory
{
    public class MailRecipient : Recipient
    {
        private readonly Session _session;

        public MailRecipient(Session session, string nameOrAddress, int type = (int)OlMailRecipientType.olTo)
        {
            _session = session;
            Text = nameOrAddress;
            Type = type;
        }

        /// <summary>What was typed for this recipient.</summary>
        public string Text { get; }

        internal string DisplayName { get; set; }
        public AddressBookEntry Entry { get; private set; }

        public string Name => DisplayName ?? Entry?.Name ?? Text;
        public string Address => Entry?.Address;
        public string EntryID => Entry?.ID;
        public int Type { get; set; }
        public bool Resolved => Entry != null;
        public AddressEntry AddressEntry => Entry;
        public PropertyAccessor PropertyAccessor { get; } = new PropertyBag();

        /// <summary>
        /// Resolves only against the session's AddressBook or text shaped like an SMTP address,
        /// through Session.Resolve, whereas Outlook uses the profile's address books. Once an entry
        /// is found it is kept, and later calls do not look again.
        /// </summary>
        public bool Resolve()
        {
            Entry ??= _session?.Resolve(Text);
            return Entry != null;
        }

        internal MailRecipient CopyTo(Session session, int type)
        {
            var copy = new MailRecipient(session, Text, type) { DisplayName = DisplayName, Entry = Entry };
            return copy;
        }
    }

    public class RecipientList : ComList<Recipient>, Recipients
    {
        private readonly Mail _mail;

        public RecipientList(Mail mail) : base(r => r.Name)
        {
            _mail = mail;
        }

        public Recipient this[object Index] => Get(Index);

        public Recipient Add(string Name)
        {
            var recipient = new MailRecipient(_mail.Owner?.Namespace, Name);
            List.Add(recipient);
            _mail.Changed("Recipients");
            return recipient;
        }

        public void Remove(int Index)
        {
            List.Remove(Get(Index));
            _mail.Changed("Recipients");
        }

        public bool ResolveAll() => List.Cast<MailRecipient>().Select(r => r.Resolve()).ToList().All(r => r);

        /// <summary>The names of the recipients of one type, joined by "; " (as the To, CC and BCC fields show them).</summary>
        public string Names(OlMailRecipientType type) => string.Join("; ", List.Where(r => r.Type == (int)type).Select(r => r.Name));
    }
}
