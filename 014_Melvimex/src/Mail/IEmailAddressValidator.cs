/*
 * Checks an email address string and reports its validity as a bool.
 */
namespace Melvimex.Mail
{
    public interface IEmailAddressValidator
    {
        bool IsValid(string emailAddress);
    }
}
