// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): an in-memory address book entry, which is
// also the Exchange user or distribution list it stands for when its type says so.
namespace Microsoft.Office.Interop.Outlook.InMemory
{
    public class AddressBookEntry : AddressEntry, ExchangeUser, ExchangeDistributionList
    {
        public AddressBookEntry(string name, string address, OlAddressEntryUserType type, string primarySmtpAddress = null)
        {
            Name = name;
            Address = address;
            AddressEntryUserType = type;
            PrimarySmtpAddress = primarySmtpAddress ?? address;
        }

        public string ID { get; } = Ids.New();
        public string Name { get; set; }
        public string Address { get; set; }
        public string PrimarySmtpAddress { get; set; }
        public OlAddressEntryUserType AddressEntryUserType { get; set; }

        /// <summary>The members, for a distribution list.</summary>
        public AddressEntryList MemberList { get; } = new AddressEntryList();

        public AddressEntries Members => AddressEntryUserType == OlAddressEntryUserType.olExchangeDistributionListAddressEntry ? MemberList : null;
        public PropertyAccessor PropertyAccessor { get; } = new PropertyBag();
        public object MAPIOBJECT => this;

        public ExchangeUser GetExchangeUser() =>
            AddressEntryUserType == OlAddressEntryUserType.olExchangeUserAddressEntry || AddressEntryUserType == OlAddressEntryUserType.olExchangeRemoteUserAddressEntry ? this : null;

        public ExchangeDistributionList GetExchangeDistributionList() =>
            AddressEntryUserType == OlAddressEntryUserType.olExchangeDistributionListAddressEntry ? this : null;
    }
}
