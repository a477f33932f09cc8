using Redemption;
using System.Collections.Generic;

namespace Melvimex.Office.Interop.Recipients;

/// <summary>
/// Reads phone numbers from a recipient, possibly more than one.
/// </summary>
internal interface IPhoneNumberProvider
{
    /// <summary>
    /// Gets the phone numbers of the recipients.
    /// </summary>
    /// <param name="mobileRequired">The phone number needs to be a mobile phone number.</param>
    IEnumerable<string> GetPhoneNumbers(RDORecipient recipient, bool mobileRequired = true);
}
