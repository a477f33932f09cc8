/*
 * Message body formats, where PlainText is 0 and HTML is 1.
 */
namespace Melvimex.Mail
{
    public enum BodyType
    {
        PlainText,
        HTML
    }
}
