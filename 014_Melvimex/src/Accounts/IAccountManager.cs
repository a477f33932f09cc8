/*
 * Declares account lifecycle operations keyed by email or fragment: lookup, creation, removal,
 * enabling, disabling and clearing delegation.
 */
using Melvimex.Mail;

namespace Melvimex.Accounts
{
    public interface IAccountManager
    {
        IAccount GetOrCreateAccount(EmailAddress email);

        IAccount GetAccount(EmailAddress email);

        IAccount Create(IAccountFragment accountFragment);

        void Remove(IAccount account);

        void Enable(IAccount account);

        void Disable(IAccount account);

        void ClearDelegation(IAccount account);
    }
}
