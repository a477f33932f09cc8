namespace Melvimex.Communication.Api.Models
{


#pragma warning disable // Disable all warnings


    public partial class EntityAuditLogCategory
    {
        /// <summary>
        /// Validates metadata and constraints of all properties
        /// </summary>
        public bool Validate()
        {
            // Both properties are optional and unconstrained, so this always returns true.
            return true;
        }

        /// <summary>
        /// Metadata for property `category`
        /// </summary>
        public static Base.ValidatorString Category_Validator = new Base.ValidatorString(
        null,
        null,
        null,
        false
        );

        /// <summary>
        /// Metadata for property `categoryLabel`
        /// </summary>
        public static Base.ValidatorString CategoryLabel_Validator = new Base.ValidatorString(
        null,
        null,
        null,
        false
        );
    }
}
