/*
 * Contract for a contact book tied to one account, through which contacts are created, looked up
 * by email address, updated and given verification methods.
 */
using System.Threading.Tasks;
using Melvimex.Communication.Api.Models;
using Melvimex.Mail;
using Melvimex.Common.Model.Contracts;

namespace Melvimex.Internal.Models.Interfaces
{
    public interface IMelvimexContactBook : IMelvimexBase
    {
        /// <summary>
        /// Together with IMelvimexAccount.ContactBook and IMelvimexContact.Book, this completes the
        /// account, book and contact links in both directions.
        /// </summary>
        IMelvimexAccount Account { get; }

        Task CreateNewContact(string emailAddress);

        IMelvimexContact GetContact(EmailAddress email, bool getSecureEmailDetails);

        Task<System.Collections.Generic.IEnumerable<EntityVerification>> GetVerificationMethod(string email);

        void UpdateContact(IMelvimexContact contact, bool forceUpdateSecureEmailDetails = false);

        Task UpdateSecureEmailContactDetailsAsync(IMelvimexContact contact);
    }
}
