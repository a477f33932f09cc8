/*
 * Returns an object form of the implementer for serialization; IMelvimexAccountFacade and IAccount
 * inherit it.
 */
namespace Melvimex
{
    public interface IAsSerializable
    {
        object AsSerializable();
    }
}
