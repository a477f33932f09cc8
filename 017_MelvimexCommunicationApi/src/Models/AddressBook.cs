namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// An address book.
    /// </summary>
    public class AddressBook
    {
    }
}
