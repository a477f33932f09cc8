/*
 * Plain addressee record: recipient type, email address, phone number and a lookup flag.
 */
using Melvimex.Mail;
using Melvimex.Recipients;

namespace Melvimex.Internal.Models
{
  public class MelvimexAddresseeBase
  {
    public RecipientType AddresseeType { get; set; }
    public EmailAddress EmailAddress { get; set; }
    public bool TriedToGetPhoneFromOutlookContacts { get; set; }
    public string PhoneNumber { get; set; }

    public override string ToString()
    {
      // In the verbatim interpolated string the trailing "}}" emits one literal closing brace
      // after the type.
      return $@"{EmailAddress.Original}, Type: {AddresseeType}}}";
    }
  }
}
