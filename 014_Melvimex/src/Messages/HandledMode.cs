/*
 * Handling modes, where None is 0 and therefore the default value.
 */
namespace Melvimex.Messages
{
    public enum HandledMode
    {
        None,
        Accept,
        Ignore,
        Resolve,
        AutoResolve,
        IndirectHandled
    }
}
