/*
 * Contract that reads phone numbers from an address book as strings.
 */
using System.Collections.Generic;
using Melvimex.Mail;
using Melvimex.Preferences;

namespace Melvimex.Recipients;

public interface IRecipientStore
{
    IEnumerable<string> GetPhoneNumbersFromAddressBook(bool mobileRequired = true);
}
