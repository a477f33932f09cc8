/*
 * Checks address syntax with the DataAnnotations EmailAddressAttribute; a null address counts as
 * valid.
 */
namespace Melvimex.OfficePlugin.Legacy;

using System.ComponentModel.DataAnnotations;
using Melvimex.Mail;

public class EmailAddressValidator : IEmailAddressValidator
{
    public bool IsValid(string emailAddress)
        => new EmailAddressAttribute().IsValid(emailAddress);
}
