/*
 * Describes an issued key: whether it is enabled, its id, the issuing profile, issue and last-use
 * dates kept as raw strings, a name and a list of permission strings. Validate chains every
 * validator built with a final true, in declaration order, and stops at the first failure.
 * LastUsedDate, the one field dropped from JSON when null, is not checked.
 */
namespace Melvimex.Communication.Api.Models
{
    using System.Collections.Generic;
	using Newtonsoft.Json;

    public class ApiKey 
    {    
        /// <summary>
        /// As a value-type bool, an absent enabled key leaves false rather than null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("enabled", Required = Newtonsoft.Json.Required.Default)]
        public bool Enabled { get; set; }
    
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.Default)]
        public string Id { get; set; }
    
        [Newtonsoft.Json.JsonProperty("issuedBy", Required = Newtonsoft.Json.Required.Default)]
        public Melvimex.Communication.Api.Models.ProfileResponse IssuedBy { get; set; }
    
        /// <summary>
        /// The date stays a string with no parsing here, and its validator gets null in the slot
        /// where other models pass a regex.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("issuedDate", Required = Newtonsoft.Json.Required.Default)]
        public string IssuedDate { get; set; }
    
        [Newtonsoft.Json.JsonProperty("lastUsedDate", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
        public string LastUsedDate { get; set; }
    
        [Newtonsoft.Json.JsonProperty("name", Required = Newtonsoft.Json.Required.Default)]
        public string Name { get; set; }
    
        [Newtonsoft.Json.JsonProperty("permissions", Required = Newtonsoft.Json.Required.Default)]
        public System.Collections.Generic.ICollection<string> Permissions { get; set; }
    
        public bool Validate()
        {
            // Permissions_Validator is declared as ValidatorArray but is called through a
            // ValidatorBase cast, so the Validate overload is chosen from what ValidatorBase
            // declares. IssuedBy is handed over as a whole ProfileResponse object.
            return Enabled_Validator.Validate(Enabled) && Id_Validator.Validate(Id) && IssuedBy_Validator.Validate(IssuedBy) && IssuedDate_Validator.Validate(IssuedDate) && Name_Validator.Validate(Name) && ((Melvimex.Communication.Api.Base.ValidatorBase)Permissions_Validator).Validate(Permissions);
        }
        public static Melvimex.Communication.Api.Base.ValidatorBase Enabled_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(
        true
        );
        public static Melvimex.Communication.Api.Base.ValidatorString Id_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        default(int?),
        default(int?),
        null,
        true
        );
        public static Melvimex.Communication.Api.Base.ValidatorBase IssuedBy_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(
        true
        );
        public static Melvimex.Communication.Api.Base.ValidatorString IssuedDate_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        default(int?),
        default(int?),
        null,
        true
        );
        public static Melvimex.Communication.Api.Base.ValidatorString LastUsedDate_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        default(int?),
        default(int?),
        null,
        false
        );
        public static Melvimex.Communication.Api.Base.ValidatorString Name_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        default(int?),
        default(int?),
        null,
        true
        );
        /// <summary>
        /// Takes two unset int? slots followed by two true flags, whereas the string validators
        /// take a pattern slot and a single flag.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorArray Permissions_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(
        default(int?),
        default(int?),
        true,
        true
        );
    }
}
