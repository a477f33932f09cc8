/*
 * Pairs an email address with a recipient type in a mutable struct, which is copied on every
 * assignment.
 */
namespace Melvimex.Recipients
{
    public struct RequiredRecipient
    {
        public RequiredRecipient(string email, RecipientType type)
        {
            Email = email;
            Type = type;
        }
        public string Email { get; set; }
        public RecipientType Type { get; set; }
    }
}
