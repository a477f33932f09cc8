/*
 * An action bound to an Outlook email message whose ignore step also revalidates that message.
 */
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Common.Model;

namespace Melvimex.Internal.Models
{
  public class MelvimexHumanErrorAction : MelvimexActionBase
  {
    private readonly IMelvimexMessageOutlookEmail _melvimexMessage;

    public MelvimexHumanErrorAction(IMelvimexMessageOutlookEmail melvimexMessage)
      : base(melvimexMessage)
    {
      _melvimexMessage = melvimexMessage;
    }

    public bool IgnoreHumanErrorAction()
    {
      // Runs the base ignore first and returns its result unchanged after revalidating the
      // envelope.
      var result = Ignore();
      _melvimexMessage?.Validation?.RevalidateEnvelope();
      return result;
    }
  }
}
