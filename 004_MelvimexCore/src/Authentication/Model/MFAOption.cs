/*
 * Immutable description of one multi-factor option as shown to the user. Only email-type factors
 * report that a code can be sent to them.
 */
using Melvimex.Communication.Api.Models;

namespace Melvimex.Core.Authentication.Model
{
    public class MFAOption
    {
        public string Id { get; }
        public string Description { get; }
        public string ChallengeInformation { get; }
        public string Label { get; }
        public string Placeholder { get; }
        public EFactorType FactorType { get; }

        public bool CanReceiveCode => FactorType == EFactorType.Email;

        /// <summary>
        /// The constructor takes challengeInformation after label and placeholder, an order that
        /// differs from the property declarations. Positional callers must follow the constructor's
        /// order.
        /// </summary>
        public MFAOption(string id, string description, string label, string placeholder, string challengeInformation, EFactorType factorType)
        {
            Id = id;
            Description = description;
            Label = label;
            Placeholder = placeholder;
            ChallengeInformation = challengeInformation;
            FactorType = factorType;
        }
    }
}
