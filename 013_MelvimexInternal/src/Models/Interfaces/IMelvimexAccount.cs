/*
 * Contract for a full account, combining the token, facade, serialization and non-PI account
 * contracts with settings, profile, phone validation, address books, a contact book and
 * admin-policy helpers. SessionManager reaches Profile through an as-cast from IAccount, so
 * accounts signed in there are expected to implement this interface.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Core.Organization.Model.Contracts;
using Melvimex.Http;
using Melvimex.Mail;

namespace Melvimex.Internal.Models.Interfaces
{
    public interface IMelvimexAccount : IAccount, INonPIAccount, ITokenOwner, IMelvimexAccountFacade, IAsSerializable, Common.Model.Contracts.IMelvimexBase
    {
        IMelvimexAccountSettings Settings { get; }

        /// <summary>
        /// Profile has a setter, so the profile object can be replaced at runtime.
        /// </summary>
        IMelvimexProfile Profile { get; set; }

        IMelvimexPhoneValidation PhoneValidation { get; }

        IMelvimexAddressBooks AddressBooks { get; }

        IMelvimexContactBook ContactBook { get; }

        ICollection<string> AdminPolicyEventHandlerInClass { get; }

        IMelvimexAdminPolicyRevokeDelete AdminPolicyRevokeDelete { get; }

        IMelvimexConnectedServices ConnectedServices { get; }

        IMelvimexAdminPolicyRevokeHandlerHelper MelvimexEventHandlerHelper { get; set; }

        Task<IMelvimexIncomingConversation> GetConversation(string conversationId);

        Task<IEnumerable<IMelvimexIncomingConversation>> GetUpdatedConversationsSyncSentItemsAsync(DateTime date, int offset, int limit, string filterLabel);
    }
}
