namespace Melvimex.Communication.Api.Models
{


#pragma warning disable // Disable all warnings


    public partial class EntityAccount
    {
        /// <summary>
        /// Validates metadata and constraints of all properties
        /// </summary>
        public bool Validate()
        {
            // Active is a bool and so always holds a value. Only Email's length and pattern and
            // Id's presence can make this fail. FullName, OrganizationalUnitName and the
            // collections are never checked, despite their MaxLength settings.
            return Active_Validator.Validate(Active)
                && Email_Validator.Validate(Email)
                && Id_Validator.Validate(Id);
        }

        /// <summary>
        /// Metadata for property `active`
        /// </summary>
        public static Base.ValidatorBase Active_Validator = new Base.ValidatorBase(
        true
        );

        /// <summary>
        /// Metadata for property `email`
        /// </summary>
        public static Base.ValidatorString Email_Validator = new Base.ValidatorString(
        255,
        null,
        @"^([\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$",
        true
        );

        /// <summary>
        /// Metadata for property `fullName`
        /// </summary>
        public static Base.ValidatorString FullName_Validator = new Base.ValidatorString(
        255,
        null,
        null,
        false
        );

        /// <summary>
        /// Metadata for property `functions`
        /// </summary>
        public static Base.ValidatorArray Functions_Validator = new Base.ValidatorArray(
        null,
        null,
        false,
        false
        );

        /// <summary>
        /// Metadata for property `id`
        /// </summary>
        public static Base.ValidatorString Id_Validator = new Base.ValidatorString(
        null,
        null,
        null,
        true
        );

        /// <summary>
        /// Metadata for property `organizationalUnitName`
        /// </summary>
        public static Base.ValidatorString OrganizationalUnitName_Validator = new Base.ValidatorString(
        255,
        null,
        null,
        false
        );

        /// <summary>
        /// Metadata for property `adminRoles`
        /// </summary>
        public static Base.ValidatorArray AdminRoles_Validator = new Base.ValidatorArray(
        null,
        null,
        false,
        false
        );
    }
}
