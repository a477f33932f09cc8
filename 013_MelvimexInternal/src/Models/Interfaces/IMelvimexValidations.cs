/*
 * Collects validation actions both as a read-only list and as a string-keyed dictionary, with
 * overall validity and user-interaction flags.
 */
using System;
using System.Collections.Generic;

using Melvimex.Common.Model.Contracts;
using Melvimex.Validation;

namespace Melvimex.Internal.Models.Interfaces
{
  /// <summary>
  /// Interface for representing validation actions and their results.
  /// </summary>
  [Obsolete("Use Melvimex.Validation.IMelvimexBusinessRulesValidations instead.")]
  public interface IMelvimexValidations : IMelvimexBase, IWeakEventHandlerSource<Common.Model.PropertyChangedEventArgs>, IMelvimexOnPropertyChanged, IMelvimexBusinessRulesValidations
  {
    IReadOnlyList<IMelvimexValidationAction> ActionList { get; }
    IDictionary<string, IMelvimexValidationAction> Actions { get; }
    bool IsValid { get; }
    bool UserInteractionRequired { get; }

    /// <summary>
    /// Returns an IDisposable, which callers must keep and dispose, for example with a using
    /// statement.
    /// </summary>
    IDisposable DoAction();

    void Clear();
  }
}
