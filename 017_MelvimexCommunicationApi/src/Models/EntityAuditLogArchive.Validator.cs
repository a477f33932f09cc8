namespace Melvimex.Communication.Api.Models
{

#pragma warning disable // Disable all warnings


    public partial class EntityAuditLogArchive
    {
        /// <summary>
        /// Validates metadata and constraints of all properties
        /// </summary>
        public bool Validate()
        {
            // The only property, Name, is optional and has no constraints, so this always returns
            // true.
            return true;
        }

        /// <summary>
        /// Metadata for property `name`
        /// </summary>
        public static Base.ValidatorString Name_Validator = new Base.ValidatorString(
        null,
        null,
        null,
        false
        );
    }
}
