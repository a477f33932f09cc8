/*
 * One validation action for a draft, with labels and tooltips for accept, ignore and resolve. It
 * records the items it applies to and a parent action id, and offers Accept, Resolve, AutoResolve
 * and Replace.
 */
using System;
using System.Collections.Generic;

using Melvimex.Common.Model.Contracts;

namespace Melvimex.Internal.Models.Interfaces
{
  public interface IMelvimexValidationAction : IMelvimexActionBase, IMelvimexBase, IWeakEventHandlerSource<Common.Model.PropertyChangedEventArgs>, IMelvimexOnPropertyChanged
  {
    /// <summary>
    /// Accept and resolve behaviour is held in settable Func&lt;bool&gt; delegates. The same action
    /// type can therefore carry different handlers per violation.
    /// </summary>
    Func<bool> ActionAccept { get; set; }
    Func<bool> ActionResolve { get; set; }
    bool CanAccept { get; }
    bool CanResolve { get; }
    IEnumerable<IMelvimexViolationBase> ForItems { get; set; }
    bool Internal { get; set; }
    string LabelAccept { get; set; }
    string LabelIgnore { get; set; }
    string LabelResolve { get; set; }
    string LearnMore { get; set; }
    IMelvimexMessageOutlookEmail Message { get; }
    string Name { get; set; }
    string TooltipAccept { get; set; }
    string TooltipIgnore { get; set; }
    string TooltipResolve { get; set; }
    string ParentActionId { get; set; }
    bool HandlingRequiresUserInteraction { get; }

    bool Accept();
    bool AutoResolve();
    void Replace(IMelvimexValidationAction action, bool keepHandled = false);
    bool Resolve();
  }
}
