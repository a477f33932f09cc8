/*
 * Contract for single sign-on: reading the SSO state for an email address, and adopting a SAML
 * key, with a password that defaults to null.
 */
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Mail;

namespace Melvimex.Core.Authentication.Service.Contracts
{
    public interface ISSOService
    {
        Task<SSOState> GetState(EmailAddress emailAddress);

        Task AdoptSAMLKey(string samlKey, string password = null);
    }
}
