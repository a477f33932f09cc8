using System;
using System.Threading.Tasks;
using System.Windows.Threading;
using Melvimex.Communication.Api.Models;
using Melvimex.Core.Organization.Model;
using Melvimex.Core.Time.Model;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Messages;

namespace Melvimex.Internal.WPF.Wrappers
{
    /// <summary>
    /// Contains information about the expiration core of a message.
    /// </summary>
    public class MessageWrapperMelvimexExpirationCore : NotifyImpl
    {
        /// <summary>
        /// Stays false until a positive TimeValue is set.
        /// </summary>
        private bool       _expirationSetCorrectly;
        private double? _timeValue;

        /// <summary>
        /// Gets or sets the expiration method of the message.
        /// </summary>
        public ExpirationMethod? EExpirMethod { get; set; }

        /// <summary>
        /// Gets the expiration date of the message.
        /// </summary>
        public DateTimeOffset ExpirationDate => ETimeConstructHelper.ToDateOffset(TimeValue, TimeConstruct)!.Value;

        /// <summary>
        /// Gets a value indicating whether the expiration is set correctly.
        /// </summary>
        public bool ExpirationSetCorrectly
        {
            get => _expirationSetCorrectly;
            set
            {
                if (_expirationSetCorrectly != value)
                {
                    _expirationSetCorrectly = value;
                    OnPropertyChanged(nameof(ExpirationSetCorrectly));
                }
            }
        }

        /// <summary>
        /// Gets the time construct for the expiration of the message.
        /// </summary>
        public TimeConstructType? TimeConstruct
        {
            // Defaults to Month through the field initializer, which runs before the constructor
            // even though it is declared below.
            get => _timeConstruct;
            set
            {
                if (_timeConstruct != value)
                {
                    _timeConstruct = value;
                    OnPropertyChanged(nameof(TimeConstruct));
                    OnPropertyChanged(nameof(ExpirationDate));
                }
            }
        }

        /// <summary>
        /// Gets the time value for the expiration of the message.
        /// </summary>
        public double? TimeValue
        {
            get => _timeValue;
            set
            {
                if (_timeValue != value)
                {
                    _timeValue = value;
                    OnPropertyChanged(nameof(TimeValue));
                    OnPropertyChanged(nameof(ExpirationDate));
                    // Null, zero or negative values all count as not set correctly, since a lifted
                    // comparison with null is false.
                    ExpirationSetCorrectly = value > 0;
                }
            }
        }
        private TimeConstructType? _timeConstruct = TimeConstructType.Month;

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageWrapperMelvimexExpirationCore"/> class.
        /// </summary>
        public MessageWrapperMelvimexExpirationCore(Dispatcher dispatcher, IMelvimexIncomingMessage zivMessage) : base(dispatcher)
        {
            // Fire-and-forget. Until the policy arrives, the properties keep their defaults
            // (Month, no value), and exceptions from Initialize are not observed.
            _ = Initialize(zivMessage);
        }

        private async Task Initialize(IMelvimexIncomingMessage zivMessage)
        {
            // The pattern match skips everything when the awaited policy is null.
            if (await zivMessage.Account?.AdminPolicyRevokeDelete?.AdminPolicyExpiration is AdminPolicyStructure adminPolicy)
            {
                // Construct is set before value, so by the time ExpirationSetCorrectly changes,
                // the unit already matches the policy. A missing DefaultDuration sets both to
                // null.
                TimeConstruct = adminPolicy.DefaultDuration?.GetCorrectTimeConstruct();
                TimeValue     = adminPolicy.DefaultDuration?.GetCorrectTimeValue();

                EExpirMethod = adminPolicy.DefaultAction;
            }
        }

    }
}
