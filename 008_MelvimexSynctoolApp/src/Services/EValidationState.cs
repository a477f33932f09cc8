/*
 * Validation outcomes, from Unknown and OK through missing optional or critical items to Error.
 */
namespace Melvimex.Synctool.App.Services
{
    public enum EValidationState
    {
        Unknown,
        OK,
        MissingOptional,
        MissingCritical,
        Error,
    }
}
