namespace Melvimex.Communication.Api.Models
{

#pragma warning disable // Disable all warnings


    public partial class EntityBusinessRuleViolations
    {
        /// <summary>
        /// Validates metadata and constraints of all properties
        /// </summary>
        public bool Validate()
        {
            // The two numbers are value types and are always present, even when the JSON omitted
            // them, in which case they are 0. Their validators set no range, so neither a negative
            // count nor a percentage above 100 makes this fail.
            return Violation_Validator.Validate(Violation)
                && TotalNumberOfMessagesSent_Validator.Validate(TotalNumberOfMessagesSent)
                && SecuredMessagesPercentage_Validator.Validate(SecuredMessagesPercentage);
        }

        /// <summary>
        /// Metadata for property `violation`
        /// </summary>
        public static Base.ValidatorString Violation_Validator = new Base.ValidatorString(
        null,
        null,
        null,
        true
        );

        /// <summary>
        /// Metadata for property `totalNumberOfMessagesSent`
        /// </summary>
        public static Base.ValidatorNumber TotalNumberOfMessagesSent_Validator = new Base.ValidatorNumber(
        null,
        null,
        false,
        null,
        false,
        true
        );

        /// <summary>
        /// Metadata for property `securedMessagesPercentage`
        /// </summary>
        public static Base.ValidatorNumber SecuredMessagesPercentage_Validator = new Base.ValidatorNumber(
        null,
        null,
        false,
        null,
        false,
        true
        );
    }
}
