/*
 * Keeps the validation actions that apply to one message item and condenses them into a single
 * ViolationResult. Property changes from Message.Validations are debounced: each change is queued
 * under its changed property with a due time 250 ms ahead, and a 50 ms timer delivers entries once
 * they are due. The delivered handler passes the actions whose ForItems contain this instance to
 * SetViolations. SetViolations merges them with GetViolations, which subclasses may override, and
 * raises ViolationResult only when the action set or the result changes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Melvimex.Common.Manager;
using Melvimex.Common.Model;
using Melvimex.Common.Model.Contracts;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Messages;

#nullable enable

// ReSharper disable once CheckNamespace
namespace Melvimex.Internal.Models
{

  /// <inheritdoc cref="Interfaces.IMelvimexViolationBase" />
  public class MelvimexViolationBase : MelvimexBase, Interfaces.IMelvimexViolationBase
  {
    /// <summary>
    /// A repeated change of the same property within this delay replaces the queued entry and moves
    /// its due time later, so only the last change is delivered.
    /// </summary>
    private const int EventQueueOffsetInMilliseconds = 250;

    private const int EventQueueTimerIntervalInMilliseconds = 50;

    /// <summary>
    /// Locked on every access, because System.Timers.Timer raises Elapsed on a thread-pool thread.
    /// </summary>
    private readonly Dictionary<EPropertyChanged, (DateTimeOffset DateTimeOffset,
        PropertyChangedEventArgs PropertyChangedEventArgs)>
      _eventQueue = new();

    private readonly List<IMelvimexValidationAction> _violationActions;

    private System.Timers.Timer? _eventQueueTimer;

    public MelvimexViolationBase(IMelvimexMessageOutlookEmail message)
    {
      _violationActions = new List<IMelvimexValidationAction>();

      ViolationResult = EViolationResult.OK;

      Message = message;

      Message.Validations.PropertyChanged += Validations_PropertyChanged_Queued;
    }

    public IMelvimexMessageOutlookEmail Message { get; }

    /// <summary>
    /// Returns a copy, so callers never see later updates.
    /// </summary>
    public IReadOnlyList<IMelvimexValidationAction> ViolationActions => _violationActions.ToList().AsReadOnly();

    public EViolationResult ViolationResult { get; private set; }

    public void SetViolations(IEnumerable<IMelvimexValidationAction> actions)
    {
      var violations = actions.Concat(GetViolations())
        .Distinct()
        .OrderByDescending(a => a.ActionType);

      // Keeps the highest EViolationResult value among the actions, where handled actions count as
      // OK; for example, a handled Error with an unhandled Warning gives Warning.
      var violation = violations.Aggregate(EViolationResult.OK,
        (o, a) => ToViolation(a) > o
          ? ToViolation(a)
          : o
      );

      // Except compares the two sets in both directions, so a change in order or in duplicates
      // alone raises no notification.
      if (violations.Except(_violationActions).Any()
          || _violationActions.Except(violations).Any()
          || violation != ViolationResult)
      {
        _violationActions.Clear();
        _violationActions.AddRange(violations);
        ViolationResult = violation;

        OnPropertyChanged(EPropertyChanged.ViolationResult, null, null);
      }
    }

    protected virtual IEnumerable<IMelvimexValidationAction> GetViolations()
    {
      return new List<IMelvimexValidationAction>
      {
      };
    }

    private static EViolationResult ToViolation(IMelvimexValidationAction action)
    {
      return action.Handled
        ? EViolationResult.OK
        : action.ActionType switch
        {
          ActionType.Error      => EViolationResult.Error,
          ActionType.Suggestion => EViolationResult.Suggestion,
          ActionType.Warning    => EViolationResult.Warning,
          _                      => EViolationResult.Unknown
        };
    }

    private void Validations_PropertyChanged_Queued(object sender, PropertyChangedEventArgs e)
    {
      lock (_eventQueue)
      {
        _eventQueue[e.ChangedProperty] = (DateTimeOffset.Now.AddMilliseconds(EventQueueOffsetInMilliseconds), e);
      }

      if (_eventQueueTimer == null)
      {
        _eventQueueTimer = new System.Timers.Timer(EventQueueTimerIntervalInMilliseconds);
        _eventQueueTimer.Elapsed += EventTimer_Elapsed;
      }

      // Stop then Start restarts the interval on each incoming change.
      _eventQueueTimer.Stop();
      _eventQueueTimer.Start();
    }

    private void EventTimer_Elapsed(object sender, ElapsedEventArgs e)
    {
      List<KeyValuePair<EPropertyChanged, (DateTimeOffset DateTimeOffset, PropertyChangedEventArgs PropertyChangedEventArgs)>> eventsToFire;

      lock (_eventQueue)
      {
        // Only entries whose due time has passed are taken; the rest wait for a later tick, and
        // the timer stops once the queue is empty.
        eventsToFire = _eventQueue.Where(modelChangedEvent => modelChangedEvent.Value.DateTimeOffset < DateTimeOffset.Now).ToList();

        eventsToFire.ForEach(x => _eventQueue.Remove(x.Key));

        if (_eventQueue.Count == 0)
          _eventQueueTimer?.Stop();
      }

      // Handlers run outside the lock, so a new change arriving meanwhile can still be queued.
      if (eventsToFire.Count > 0)
        eventsToFire.ForEach(modelChangedEvent => Validations_PropertyChanged(modelChangedEvent.Value.PropertyChangedEventArgs));
    }

    private void Validations_PropertyChanged(PropertyChangedEventArgs e)
    {
      // When ActionList is empty nothing is called, so the current violations and result stay as
      // they are.
      if (Message.Validations.ActionList.Count > 0)
        SetViolations(Message.Validations.ActionList
          .Where(a => a.ForItems?.Contains(this) == true)
        );
    }
  }

}
