/*
 * Turns a message's human-error detection results into ignorable actions and tracks which ones the
 * user ignored. It listens to the message's property changes and rebuilds the action list on
 * send-cancel, delay-send or validation changes. Ignored actions are remembered by description, so
 * they stay filtered out across rebuilds.
 */
using System.Collections.Generic;
using Melvimex.Common.Model;
using Melvimex.Communication.Api.Models;
using Melvimex.Internal.Models.Interfaces;
using System.Linq;
using EViolationLevel = Melvimex.Communication.Api.Models.EViolationLevel;
using ActionType = Melvimex.Messages.ActionType;

namespace Melvimex.Internal.Models
{
  public class MelvimexHumanErrorDetection : MelvimexBase
  {
    /// <summary>
    /// Keyed by violation description, so ignoring one hides every violation with the same
    /// description.
    /// </summary>
    public List<string> IgnoredMelvimexHumanErrorActions { get; } = new List<string>();
    public List<MelvimexHumanErrorAction> MelvimexHumanErrorActions { get; private set; } =
      new List<MelvimexHumanErrorAction>();

    private readonly IMelvimexMessageOutlookEmail _melvimexMessage;
    private int _previousHumanErrorActionCount;

    public MelvimexHumanErrorDetection(IMelvimexMessageOutlookEmail melvimexMessage)
    {
      _melvimexMessage = melvimexMessage;
      // Actions are rebuilt only from this subscription.
      _melvimexMessage.PropertyChanged += MelvimexMessage_PropertyChanged;
    }

    private MelvimexHumanErrorAction CreateHumanErrorAction(Violation violation)
    {
      return new MelvimexHumanErrorAction(_melvimexMessage)
      {
        Id = violation.BusinessRuleId,
        Details = violation.Description,
        Blocking = false,
        ActionType = TranslateViolationLevel(violation.ViolationLevel),
        ActionIgnore = () =>
        {
          // Records the ignore and raises a notification on this object, not on the message.
          IgnoredMelvimexHumanErrorActions.Add(violation.Description);
          OnPropertyChanged(EPropertyChanged.MelvimexEmailCancelSend);
          return true;
        }
      };
    }

    private void CreateHumanErrorActions()
    {
      MelvimexHumanErrorActions = _melvimexMessage.Validation.HumanErrorDetectionResults.Select(CreateHumanErrorAction)
        .Where(v => !IgnoredMelvimexHumanErrorActions.Contains(v.Details)).ToList();

      // Notifies only when the count changes; a different set of the same size raises nothing.
      if (_previousHumanErrorActionCount != MelvimexHumanErrorActions.Count)
      {
        _previousHumanErrorActionCount = MelvimexHumanErrorActions.Count;
        OnPropertyChanged(EPropertyChanged.MelvimexEmailHumanErrorActions);
      }
    }

    private ActionType TranslateViolationLevel(EViolationLevel level)
    {
      return level switch
      {
        EViolationLevel.Suggestion => ActionType.Information,
        EViolationLevel.Warning => ActionType.Warning,
        EViolationLevel.Error => ActionType.Blocking,
        _ => ActionType.Blocking
      };
    }

    private void MelvimexMessage_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      switch (e.ChangedProperty)
      {
        case EPropertyChanged.MelvimexEmailCancelSend:
        case EPropertyChanged.MelvimexMessageValidationChanged:
        case EPropertyChanged.MelvimexEmailDelaySend:
          CreateHumanErrorActions();
          break;
      }
    }
  }
}
