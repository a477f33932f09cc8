/*
 * Describes a file reference with an optional file id and a bool flag. Validate checks only the
 * flag, which as a value type is false when the key is absent, so the file id may be null or
 * missing.
 */
namespace Melvimex.Communication.Api.Models
{
	using Newtonsoft.Json;

    public class CommonFileInfo 
    {    
        [Newtonsoft.Json.JsonProperty("fileId", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
        public string FileId { get; set; }
    
        [Newtonsoft.Json.JsonProperty("smtpOverridden", Required = Newtonsoft.Json.Required.Default)]
        public bool SmtpOverridden { get; set; }
    
        public bool Validate()
        {
            return SmtpOverridden_Validator.Validate(SmtpOverridden);
        }
        /// <summary>
        /// This one is built with false and is left out of Validate.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorString FileId_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        default(int?),
        default(int?),
        null,
        false
        );
        public static Melvimex.Communication.Api.Base.ValidatorBase SmtpOverridden_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(
        true
        );
    }
}
