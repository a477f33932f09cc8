/*
 * Mail icons for lock, secure forward and secure reply, numbered from zero.
 */
namespace Melvimex.Mail
{
    public enum MailIcon
    {
        Lock,
        SecureForward,
        SecureReply
    }
}
