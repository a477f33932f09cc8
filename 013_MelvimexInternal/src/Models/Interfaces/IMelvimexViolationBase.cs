/*
 * Base for items that carry violations: the owning draft, its validation actions and a violation
 * result. SetViolations assigns the actions.
 */
using System.Collections.Generic;

using Melvimex.Common.Model.Contracts;

namespace Melvimex.Internal.Models.Interfaces
{
  public interface IMelvimexViolationBase : IMelvimexBase, IWeakEventHandlerSource<Common.Model.PropertyChangedEventArgs>, IMelvimexOnPropertyChanged
  {
    IMelvimexMessageOutlookEmail Message { get; }
    IReadOnlyList<IMelvimexValidationAction> ViolationActions { get; }
    EViolationResult ViolationResult { get; }

    void SetViolations(IEnumerable<IMelvimexValidationAction> actions);
  }
}
