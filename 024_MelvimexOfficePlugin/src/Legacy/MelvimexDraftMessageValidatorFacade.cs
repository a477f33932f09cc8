/*
 * Adapts the draft message's own Validate method to the IMelvimexDraftMessageValidator interface.
 */
namespace Melvimex.OfficePlugin.Legacy;

using Melvimex.Messages;
using Melvimex.Office.Interop.Messages;

internal class MelvimexDraftMessageValidatorFacade : IMelvimexDraftMessageValidator
{
    public void Validate(IMelvimexDraftMessage message)
    {
        message.Validate();
    }
}
