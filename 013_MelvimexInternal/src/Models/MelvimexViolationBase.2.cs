/*
 * Holds the validation actions that belong to one item and folds them into a single violation
 * result. Changes on the message's validations are debounced per property: each one is queued with
 * a due time, and a timer releases due events. The handler then filters the message's action list
 * to actions that list this item and passes them to SetViolations. SetViolations adds any extra
 * actions from a subclass, updates the stored list and result, and raises ViolationResult only
 * when either has changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Melvimex.Common.Model;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Messages;

namespace Melvimex.Internal.Models
{
    public class MelvimexViolationBase : MelvimexBase, IMelvimexViolationBase
    {
        #region Public Properties & Delegates 

        public EViolationResult ViolationResult { get; private set; }

        public IMelvimexMessageOutlookEmail Message { get; }

        /// <summary>
        /// Returns a new read-only copy on each read, so callers never see later edits to the
        /// internal list.
        /// </summary>
        public IReadOnlyList<IMelvimexValidationAction> ViolationActions
        {
            get { return _violationActions.ToList().AsReadOnly(); }
        }

        #endregion

        #region Ctor 

        public MelvimexViolationBase(IMelvimexMessageOutlookEmail message)
        {
            _violationActions = new List<IMelvimexValidationAction>();

            ViolationResult = EViolationResult.OK;

            Message = message;
            Message.Validations.PropertyChanged += Validations_PropertyChanged_Queued;
        }

        #endregion

        #region Public Methods 

        /// <summary>
        /// Merges the given actions with the subclass's extra actions, removes duplicates and sorts
        /// by ActionType in descending order. The result is the largest ToViolation value, starting
        /// from OK, so an empty set yields OK.
        /// </summary>
        public void SetViolations(IEnumerable<IMelvimexValidationAction> actions)
        {
            var newActions = actions.Concat(GetViolations()).Distinct().OrderByDescending(a => a.ActionType);

            EViolationResult newViolationResult = newActions.Aggregate(EViolationResult.OK, (o, a) =>
            {
                return ToViolation(a) > o ? ToViolation(a) : o;
            });

            // The two Except tests compare contents only, so a change in order alone does not
            // replace the list or raise the event.
            if (newActions.Except(_violationActions).Any() || _violationActions.Except(newActions).Any() || newViolationResult != ViolationResult)
            {
                _violationActions.Clear();
                _violationActions.AddRange(newActions);

                ViolationResult = newViolationResult;

                OnPropertyChanged(EPropertyChanged.ViolationResult);
            }
        }

        #endregion

        #region Protected Methods 

        /// <summary>
        /// Default adds no extra actions; subclasses override this to add their own to every
        /// SetViolations call.
        /// </summary>
        protected virtual IEnumerable<IMelvimexValidationAction> GetViolations()
        {
            return new List<IMelvimexValidationAction>();
        }

        #endregion

        #region Private Methods 

        /// <summary>
        /// A handled action counts as OK whatever its type; an unrecognized type maps to Unknown.
        /// </summary>
        private static EViolationResult ToViolation(IMelvimexValidationAction action)
        {
            if (action.Handled)
            {
                return EViolationResult.OK;
            }

            switch (action.ActionType)
            {
                case ActionType.Error:
                    return EViolationResult.Error;
                case ActionType.Suggestion:
                    return EViolationResult.Suggestion;
                case ActionType.Warning:
                    return EViolationResult.Warning;
                default:
                    return EViolationResult.Unknown;
            }
        }

        private void Validations_PropertyChanged_Queued(object sender, Common.Model.PropertyChangedEventArgs e)
        {
            lock (_eventQueue)
            {
                // Keyed by the changed property, so a later change to the same property replaces
                // the queued entry and pushes its due time 250 ms past now. For example, changes
                // at 0 ms and 100 ms are handled once, after 350 ms.
                _eventQueue[e.ChangedProperty] = (DateTimeOffset.Now.AddMilliseconds(EventQueueOffsetInMilliseconds), e);
            }

            
            // The timer is created on first use; stopping and restarting it resets the interval.
            if (_eventQueueTimer == null)
            {
                _eventQueueTimer = new Timer(EventQueueTimerIntervalInMilliseconds);
                _eventQueueTimer.Elapsed += EventTimer_Elapsed;
            }

            _eventQueueTimer.Stop();
            _eventQueueTimer.Start();
        }

        /// <summary>
        /// Runs on a timer thread every 50 ms while events are queued. Due entries are taken out
        /// under the lock, and the timer stops once the queue is empty; handling happens outside
        /// the lock.
        /// </summary>
        private void EventTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            List<KeyValuePair<EPropertyChanged, (DateTimeOffset, PropertyChangedEventArgs)>> outItems;
            lock (_eventQueue)
            {
                outItems = _eventQueue.Where(modelChangedEvent => modelChangedEvent.Value.Item1 < DateTimeOffset.Now).ToList();
                outItems.ForEach(x => _eventQueue.Remove(x.Key));

                if (_eventQueue.Count == 0)
                {
                    _eventQueueTimer.Stop();
                }
            }

            if (outItems.Count > 0)
            {
                outItems.ForEach(modelChangedEvent => Validations_PropertyChanged(modelChangedEvent.Value.Item2));
            }
        }

        /// <summary>
        /// The event arguments are not used. When the action list is empty, no call is made and the
        /// current violations stay as they are.
        /// </summary>
        private void Validations_PropertyChanged(PropertyChangedEventArgs e)
        {
            if (Message.Validations.ActionList.Count > 0)
            {
                var relatedAppointments = Message.Validations.ActionList.Where(a => a.ForItems != null && a.ForItems.Contains(this));

                SetViolations(relatedAppointments);
            }
        }

        private readonly Dictionary<EPropertyChanged, (DateTimeOffset, PropertyChangedEventArgs)> _eventQueue = new Dictionary<EPropertyChanged, (DateTimeOffset, PropertyChangedEventArgs)>();

        #endregion

        #region Private Member Vars

        private readonly List<IMelvimexValidationAction> _violationActions;
        private Timer _eventQueueTimer = null;

        private const int EventQueueOffsetInMilliseconds = 250;
        private const int EventQueueTimerIntervalInMilliseconds = 50;

        #endregion
    }
}
