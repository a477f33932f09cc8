namespace Melvimex.Communication.Api.Models
{


#pragma warning disable // Disable all warnings


    public partial class EntityAccountOrInvite
    {
        /// <summary>
        /// Validates metadata and constraints of all properties
        /// </summary>
        public bool Validate()
        {
            // Only Email is checked, so an entry carrying neither an accountId nor an inviteId
            // still passes. The 255-character limits on FullName and OrganizationalUnitName are
            // never enforced by this call.
            return Email_Validator.Validate(Email);
        }

        /// <summary>
        /// Metadata for property `accountId`
        /// </summary>
        public static Base.ValidatorString AccountId_Validator = new Base.ValidatorString(
        null,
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
        /// Metadata for property `inviteId`
        /// </summary>
        public static Base.ValidatorString InviteId_Validator = new Base.ValidatorString(
        null,
        null,
        null,
        false
        );

        /// <summary>
        /// Metadata for property `inviteStatus`
        /// </summary>
        public static Base.ValidatorBase InviteStatus_Validator = new Base.ValidatorBase(
        false
        );

        /// <summary>
        /// Metadata for property `isActive`
        /// </summary>
        public static Base.ValidatorBase IsActive_Validator = new Base.ValidatorBase(
        false
        );

        /// <summary>
        /// Metadata for property `isAdmin`
        /// </summary>
        public static Base.ValidatorBase IsAdmin_Validator = new Base.ValidatorBase(
        false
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
    }
}
