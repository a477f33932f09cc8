/*
 * Contract for a contact whose only member is a settable EmailAddress.
 */
using Melvimex.Mail;

namespace Melvimex.Recipients;

public interface IMelvimexContact
{
    EmailAddress EmailAddress { get; set; }

}
