/*
 * Contact details for display: mostly settable strings, plus a WPF Color for the ellipse.
 * NameAndEmail is the only read-only member.
 */
using System.Windows.Media;

namespace Melvimex.Core.Message.Model.Contracts
{
    public interface IContactInformation
    {
        Color ColorEllipse { get; set; }

        string EmailAddress { get; set; }
        string FullName { get; set; }
        string ImageString { get; set; }
        string NameAndEmail { get; }
        string OrganizationName { get; set; }
        string PhoneNumber { get; set; }
        string SharedAddressBookName { get; set; }
   }
}
