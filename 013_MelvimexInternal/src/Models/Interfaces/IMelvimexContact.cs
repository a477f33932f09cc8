/*
 * Contract for a contact, covering name, phone, access code, notification language, picture and
 * verifications. It links back to its IMelvimexContactBook and can be reloaded, filled from a
 * ContactResponse or have its two-factor details updated.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Models;
using Melvimex.Mail;
using Melvimex.Recipients;
using Melvimex.Common.Model.Contracts;

namespace Melvimex.Internal.Models.Interfaces
{
    /// <summary>
    /// Recipients.IMelvimexContact resolves to the Melvimex.Recipients type; the plain name would
    /// bind to this interface instead.
    /// </summary>
    public interface IMelvimexContact : Recipients.IMelvimexContact, IMelvimexBase
    {
        string AccessCode { get; set; }

        IMelvimexContactBook Book { get; set; }

        string FullName { get; set; }

        bool HasData { get; }

        string Identifier { get; set; }

        bool NeedsUpdate { get; }

        string NotificationLanguage { get; set; }

        ContactResponse OriginalContact { get; set; }

        string PersonalContactId { get; }

        string PhoneNumber { get; set; }

        /// <summary>
        /// A masked phone number is exposed separately from PhoneNumber and has only a getter.
        /// </summary>
        string PhoneNumberMasked { get; }

        string PictureURL { get; set; }

        bool UpdateRequested { get; set; }

        bool SuppressVerificationChangeEventOnce { get; set; }

        IList<EntityVerification> Verifications { get; set; }
        Task CreateContactIfNotExistsAsync(string emailAddress);

        void Reload(bool forceContactUpdate = false);

        void SetFromResponse(ContactResponse response);

        /// <summary>
        /// Each detail parameter is optional, so a caller can pass only the fields it names.
        /// </summary>
        Task<bool> UpdateContact2FADetailsAsync(string fullName = "", string notificationLanguage = "", string phoneNumber = "", string accessCode = "");

    }
}
