using System.Windows.Media;
using Melvimex.Core.Message.Model.Contracts;

namespace Melvimex.Internal.Models
{
    /// <summary>
    /// Contact data used by the message views.
    /// </summary>
    public class ContactInformation : IContactInformation
    {
        /// <summary>
        /// A WPF color, presumably for the contact's avatar ellipse.
        /// </summary>
        public Color ColorEllipse { get; set; }

        /// <summary>
        /// The email address of the contact.
        /// </summary>
        public string EmailAddress { get; set; }

        /// <summary>
        /// The full name of the contact.
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// The image string of the contact.
        /// </summary>
        public string ImageString { get; set; }

        /// <summary>
        /// The name and email address of the contact in the format "FullName &lt;EmailAddress&gt;".
        /// Can also be the email address itself if no full name is available.
        /// </summary>
        public string NameAndEmail => string.IsNullOrWhiteSpace(FullName) ? EmailAddress : $"{FullName} <{EmailAddress}>";

        /// <summary>
        /// The organization name of the contact.
        /// </summary>
        public string OrganizationName { get; set; }

        /// <summary>
        /// The phone number of the contact.
        /// </summary>
        public string PhoneNumber { get; set; }

        /// <summary>
        /// The name of the shared address book the contact is taken from.
        /// </summary>
        public string SharedAddressBookName { get; set; }
    }
}
