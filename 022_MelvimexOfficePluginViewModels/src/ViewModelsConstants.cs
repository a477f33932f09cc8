/*
 * Holds the fixed terms-and-conditions address opened by the about dialog's command.
 */
namespace Melvimex.OfficePlugin.ViewModels;

public static class ViewModelsConstants
{
    public const string TermsAndCondition = "https://www.melvimex.eu/terms-and-conditions";
}
