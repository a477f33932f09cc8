/*
 * Turns an IAccountFragment into a full IAccount.
 */
namespace Melvimex.Accounts
{
    public interface IMelvimexAccountFactory
    {
        IAccount Make(IAccountFragment accountFragment);
    }
}
