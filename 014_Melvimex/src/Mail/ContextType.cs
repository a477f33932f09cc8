/*
 * Window context kinds, used as the value type of the MailItemWindowState dictionary.
 */
namespace Melvimex.Mail
{
    public enum ContextType
    {
        None,
        Inspector,
        Explorer
    }
}
