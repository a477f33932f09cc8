/*
 * Declares the close and default-text members that the Outlook and command-bar controller
 * contracts inherit.
 */
using AddinExpress.MSO;
 
namespace Melvimex.OfficePlugin.Controllers.Interfaces
{
    public interface IAddinControllerBase
    {
        void Close();
        void SetDefaultTexts(ADXRibbonCustomControl control);
    }
}
