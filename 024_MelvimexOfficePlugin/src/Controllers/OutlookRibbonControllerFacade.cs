/*
 * Forwards ribbon updates to the ribbon controller of the module's Outlook controller. That
 * controller is resolved through the add-in module on each access, so the call always reaches the
 * one present at call time.
 */
namespace Melvimex.OfficePlugin.Controllers;

using Melvimex.Internal.Models.Interfaces;
using Melvimex.Messages;
using Melvimex.OfficePlugin.Addin;
using Melvimex.OfficePlugin.Controllers.Interfaces;
using Melvimex.OfficePlugin.Legacy;

public class OutlookRibbonControllerFacade : IOutlookRibbonControllerFacade
{
    private readonly IAddinModule _addinModule;

    public OutlookRibbonControllerFacade(IAddinModule addinModule)
    {
        _addinModule = addinModule;
    }

    public IOutlookRibbonController OutlookRibbonController => _addinModule.OutlookController.RibbonController;

    public void UpdateAll(IMelvimexMessageBase message)
    {
        // This cast throws InvalidCastException if the message doesn't also implement
        // ILegacyMelvimexMessageBase.
        OutlookRibbonController.UpdateAll((ILegacyMelvimexMessageBase)message);
    }
}
