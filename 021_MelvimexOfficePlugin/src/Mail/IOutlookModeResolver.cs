/*
 * Declares how the current Outlook mode is determined, as an OutlookMode value.
 */
namespace Melvimex.OfficePlugin.Mail
{
    using Melvimex.Office.Interop;

    public interface IOutlookModeResolver
    {
        OutlookMode GetOutlookMode();
    }
}
