/*
 * Stores and retrieves email addresses by a string key.
 */
namespace Melvimex.Office.Interop.Mail;

internal interface IEmailAddressCacheProvider
{
    string? Get(string key);
    void Set(string key, string emailAddress);
}
