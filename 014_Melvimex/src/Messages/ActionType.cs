/*
 * Kinds of action, where Unknown is 0 and therefore default(ActionType).
 */
namespace Melvimex.Messages
{
    public enum ActionType
    {
        Unknown,
        Suggestion,
        Warning,
        Error,
        AutoResolve,
        Information,
        Blocking
    }
}
