namespace Melvimex.Communication.Api.Models
{


#pragma warning disable // Disable all warnings


    public partial class EntityAlias
    {
        /// <summary>
        /// Validates metadata and constraints of all properties
        /// </summary>
        public bool Validate()
        {
            // EmailAddress is the only property, so the whole model is valid exactly when the
            // address is present, at most 255 characters long and matches the pattern.
            return EmailAddress_Validator.Validate(EmailAddress);
        }

        /// <summary>
        /// Metadata for property `emailAddress`
        /// </summary>
        public static Base.ValidatorString EmailAddress_Validator = new Base.ValidatorString(
        255,
        null,
        @"^([\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$",
        true
        );
    }
}
