/*
 * Represents an action that can be marked handled or ignored, and raises a Handled property-change
 * notification when that state settles. HandleAction buffers every Handled write made while its
 * delegate runs and applies the final value once afterwards. Ignore runs the ActionIgnore delegate
 * through HandleAction inside the message's validation DoAction scope. Setting HandledMode to
 * Ignore also latches OnceIgnored.
 */
using System;

using Melvimex.Common.Types;
using Melvimex.Communication.Api.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Messages;

namespace Melvimex.Internal.Models
{
    public class MelvimexActionBase : MelvimexBase, IMelvimexActionBase
    {
        private readonly IMelvimexMessageOutlookEmail _melvimexMessage;
        private bool _delayedHandled;
        /// <summary>
        /// While true, the Handled setter stores writes in _delayedHandled instead of _handled and
        /// raises no notification; volatile so a setter on another thread sees the flag change.
        /// </summary>
        private volatile bool _delayHandled;
        private bool _handled;
        private HandledMode _handledMode;

        public Func<bool> ActionIgnore { get; set; }

        public bool ActionShouldBeIgnoredForAnalytics { get; set; }

        public ActionType ActionType { get; set; }

        public bool Blocking { get; set; }

        public bool CanIgnore
        {
            // Ignoring is possible only when an ignore delegate is present and the action is not
            // yet handled.
            get { return this.ActionIgnore != null && !this.Handled; }
        }

        public string Details { get; set; }

        public bool Handled
        {
            get { return _handled; }
            // Equal values are dropped before the delay flag is consulted, so no notification
            // fires for a no-op write.
            set
            {
                if (_handled == value)
                {
                    return;
                }

                if (!this._delayHandled)
                {
                    _handled = value;
                    this.OnPropertyChanged(Common.Model.EPropertyChanged.Handled);
                }
                else
                {
                    this._delayedHandled = value;
                }
            }
        }

        public HandledMode HandledMode
        {
            get => _handledMode;
            // Only the Ignore mode sets OnceIgnored, and nothing here clears it, so it stays true
            // after a later mode change.
            internal set
            {
                _handledMode = value;
                if (_handledMode == HandledMode.Ignore)
                    OnceIgnored = true;
            }
        }

        public string Id { get; set; }

        public bool IgnoreOnceAcceptedOrResolved { get; set; }

        public bool IsServerSideBusinessRule { get; set; }

        public bool OnceIgnored { get; set; }

        public EViolationType? ViolationType { get; set; }

        public MelvimexActionBase(IMelvimexMessageOutlookEmail melvimexMessage)
        {
            this._delayHandled = false;
            this._melvimexMessage = melvimexMessage;
        }

        /// <summary>
        /// Seeds the buffer with the current Handled value, runs the delegate with notifications
        /// deferred, then in finally writes the buffered value back once. Example: Handled false,
        /// delegate returns true, so the buffer becomes true, the final write raises one
        /// notification, and HandledMode becomes handleMode. If the delegate throws, the exception
        /// is logged, the buffer keeps its seeded value, and the mode is set only if that value was
        /// already true.
        /// </summary>
        public void HandleAction(Func<bool> action, HandledMode handleMode)
        {
            if (action == null)
                return;

            try
            {
                this._delayHandled = true;
                this._delayedHandled = this.Handled;

                this.Handled = action.Invoke();
            }
            catch (Exception x)
            {
                _melvimexLogReporter.LogException(x, ELogLevel.Error);
            }
            finally
            {
                this._delayHandled = false;
                this.Handled = this._delayedHandled;
                if (this.Handled)
                {
                    this.HandledMode = handleMode;
                }
            }
        }

        public bool Ignore()
        {
            // Returns the Handled value after the attempt, whether or not the ignore delegate ran.
            if (this.CanIgnore && !this.Handled)
            {
                var handleMode = HandledMode.Ignore;

                using (_melvimexMessage.Validations.DoAction())
                {
                    this.HandleAction(this.ActionIgnore, handleMode);
                }
            }

            return this.Handled;
        }

        public void IndirectHandled()
        {
            // An Accept mode is preserved; any other mode is replaced by IndirectHandled before
            // Handled is forced to true.
            this.HandledMode = this.HandledMode == HandledMode.Accept ? HandledMode.Accept : HandledMode.IndirectHandled;
            this.Handled = true;
        }
    }
}
