/*
 * Violation outcome levels; default(EViolationResult) is Unknown, because Unknown is 0.
 */
namespace Melvimex.Internal.Models
{
    public enum EViolationResult
    {
        Unknown,
        OK,
        Suggestion,
        Warning,
        Error
    }
}
