/*
 * Holds a message's expiration settings (action, time value and unit, whether expiration is set,
 * and admin-policy flags), starting from a 30-day Delete default. When it is built around an email
 * message, it listens to that message's change events and may copy the account's admin expiration
 * policy over its own values. Each public setter raises the same ExpirationSet notification, and
 * only when the value really changes. Policy lookup runs asynchronously and is not awaited by
 * callers. FillPreferences and GetPreferences copy every field to and from a preferences object
 * without raising notifications.
 */
using System;
using System.Threading.Tasks;
using Melvimex.Common.Model;
using Melvimex.Common.Model.Contracts;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Messages;
using Melvimex.Preferences;

namespace Melvimex.Internal.Models
{
    public class MelvimexMessageExpiration : MelvimexBase, IMelvimexMessageExpiration
    {
        public MelvimexMessageExpiration()
        {
            // The same defaults apply with or without a message, so a fresh instance reads as 30
            // Day units with Delete.
            TimeConstruct = DEFAULT_TIME_PERIOD;
            TimeValue = DEFAULT_PERIOD_TILL_EXPIRATION;
            ExpirationMethod = DEFAULT_EXPIRATION_METHOD;
        }

        public MelvimexMessageExpiration(IMelvimexMessageOutlookEmail message) : this()
        {
            // Only this constructor sets _message; with the parameterless one it stays null, and
            // the policy lookup's null-conditional chain then yields no policy.
            _message = message;
            _message.PropertyChanged += Message_PropertyChanged;
        }

        readonly IMelvimexMessageOutlookEmail _message;

        public bool AdminPolicyIsSet { get; set; }
        public bool AdminPolicyIsUsed { get; set; }
        public const ExpirationMethod DEFAULT_EXPIRATION_METHOD = Melvimex.Messages.ExpirationMethod.Delete;

        public const int DEFAULT_PERIOD_TILL_EXPIRATION = 30;
        public const TimeConstructType DEFAULT_TIME_PERIOD = TimeConstructType.Day;
        public ExpirationMethod? ExpirationMethod { get; set; }
        public bool ExpirationSet { get; set; }
        public TimeConstructType? TimeConstruct { get; set; }
        public double? TimeValue { get; set; }

        /// <summary>
        /// Every setter raises ExpirationSet whatever field changed, so listeners must reread all
        /// fields rather than rely on the event name.
        /// </summary>
        public void SetExpirationMethod(ExpirationMethod? expirationMethod)
        {
            if (ExpirationMethod != expirationMethod)
            {
                ExpirationMethod = expirationMethod;
                OnPropertyChanged(EPropertyChanged.ExpirationSet);
            }
        }

        public void SetExpirationSet(bool expirationSet)
        {
            if (ExpirationSet != expirationSet)
            {
                ExpirationSet = expirationSet;
                OnPropertyChanged(EPropertyChanged.ExpirationSet);
            }
        }

        public void SetAdminPolicyIsUsed(bool adminPolicyIsUsed)
        {
            if (AdminPolicyIsUsed != adminPolicyIsUsed)
            {
                AdminPolicyIsUsed = adminPolicyIsUsed;
                OnPropertyChanged(EPropertyChanged.ExpirationSet);
            }
        }

        public void SetTimeConstruct(TimeConstructType? timeConstruct)
        {
            if (TimeConstruct != timeConstruct)
            {
                TimeConstruct = timeConstruct;
                OnPropertyChanged(EPropertyChanged.ExpirationSet);
            }
        }

        public void SetTimeValue(double? timeValue)
        {
            if (TimeValue != timeValue)
            {
                TimeValue = timeValue;
                OnPropertyChanged(EPropertyChanged.ExpirationSet);
            }
        }

        /// <summary>
        /// Needs the flag plus a positive value: ExpirationSet true with TimeValue 0 or null gives
        /// false, and with 0.5 gives true. The unit is not checked.
        /// </summary>
        public bool ExpirationSetCorrectly
        {
            get
            {
                return ExpirationSet
                    && TimeValue != null
                    && TimeValue > 0;
            }
        }

        public void ResetExpiration()
        {
            SetExpirationSet(false);
            // The task is discarded, so the policy may be applied after this method returns, and
            // an exception from the lookup does not reach the caller.
            _ = TrySetAdminExpiration();
        }

        async Task TrySetAdminExpiration()
        {
            // The policy task is awaited only when it exists, since awaiting a null task would
            // throw.
            var expirationPolicy = _message?.Account?.AdminPolicyRevokeDelete?.AdminPolicyExpiration != null
                 ? await _message?.Account?.AdminPolicyRevokeDelete?.AdminPolicyExpiration
                 : null;

            if (expirationPolicy != null)
            {
                // Nothing changes unless the policy enables automatic expiration and differs from
                // the current action, value and unit.
                if (expirationPolicy?.AutomaticScheduledExpiration == true
                    && !expirationPolicy.Equals(ExpirationMethod, TimeValue, TimeConstruct))
                {
                    var changed = false;

                    // Fields are assigned directly instead of through the setters so that at most
                    // one notification is raised for all the changes below.
                    if (ExpirationMethod != expirationPolicy.DefaultAction)
                    {
                        ExpirationMethod = expirationPolicy.DefaultAction;
                        changed = true;
                    }
                    if (TimeValue != expirationPolicy.DefaultDuration?.GetCorrectTimeValue())
                    {
                        TimeValue = expirationPolicy.DefaultDuration?.GetCorrectTimeValue();
                        changed = true;
                    }
                    if (TimeConstruct != expirationPolicy.DefaultDuration?.GetCorrectTimeConstruct())
                    {
                        TimeConstruct = expirationPolicy.DefaultDuration?.GetCorrectTimeConstruct();
                        changed = true;
                    }
                    if (AdminPolicyIsSet != expirationPolicy.AutomaticScheduledExpiration)
                    {
                        // AutomaticScheduledExpiration is true on this path, so this always ends
                        // up true here.
                        AdminPolicyIsSet = expirationPolicy.AutomaticScheduledExpiration == true;
                        changed = true;
                    }
                    // Marks the current values as coming from the policy, which lets later message
                    // events re-apply it.
                    if (AdminPolicyIsUsed != AdminPolicyIsSet)
                    {
                        AdminPolicyIsUsed = AdminPolicyIsSet;
                        changed = true;
                    }
                    if (changed)
                        OnPropertyChanged(EPropertyChanged.ExpirationSet);
                }
            }
        }

        void Message_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Events are ignored entirely while the message is not sent with Melvimex.
            if (_message.SendWithMelvimex)
            {
                if (e.ChangedProperty == EPropertyChanged.TrySetAdminExpiration
                    || e.ChangedProperty == EPropertyChanged.SendWithMelvimex
                    || e.ChangedProperty == EPropertyChanged.SetAdminExpirationPolicy)
                {
                    // The policy is applied only when the user has not set expiration, or when the
                    // current values already came from the policy, so an explicit user choice is
                    // not overwritten.
                    if (!ExpirationSet || AdminPolicyIsUsed)
                    {
                        _ = TrySetAdminExpiration();
                    }
                }
            }
        }

        public void FillPreferences(MelvimexMessageExpirationPreferences expiration)
        {
            // A null preferences object leaves the current values, including the constructor
            // defaults, untouched.
            if (expiration == null)
            {
                return;
            }

            // Direct assignment raises no change event, so listeners are not told about restored
            // preferences.
            ExpirationMethod = expiration.ExpirationMethod;
            ExpirationSet = expiration.ExpirationSet;
            AdminPolicyIsSet = expiration.AdminPolicyIsSet;
            AdminPolicyIsUsed = expiration.AdminPolicyIsUsed;
            TimeConstruct = expiration.TimeConstruct;
            TimeValue = expiration.TimeValue;
        }

        /// <summary>
        /// Explicit interface implementation, reachable only through an IMelvimexMessageExpiration
        /// reference; it returns a new snapshot of the same six fields FillPreferences reads.
        /// </summary>
        MelvimexMessageExpirationPreferences IMelvimexMessageExpiration.GetPreferences()
        {
            return new MelvimexMessageExpirationPreferences
            {
                ExpirationMethod = ExpirationMethod,
                ExpirationSet = ExpirationSet,
                AdminPolicyIsSet = AdminPolicyIsSet,
                AdminPolicyIsUsed = AdminPolicyIsUsed,
                TimeConstruct = TimeConstruct,
                TimeValue = TimeValue,
            };
        }
    }
}
