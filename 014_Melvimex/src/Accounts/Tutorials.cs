/*
 * Identifies a tutorial; passed to IAccount.TutorialCheck and TutorialShown.
 */
namespace Melvimex.Accounts
{
    public enum Tutorials
    {
        Message,
        SecondFactor,
        BusinessRule,
        IncomingMessage,
        FirstNormalUser
    }
}
