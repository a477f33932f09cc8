/*
 * Pairs an id with a nested CommonErrorMessage, and both properties are written to JSON even when
 * null.
 */
namespace Melvimex.Communication.Api.Models
{
	using Newtonsoft.Json;

    public class CommonBatchError 
    {    
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.Default)]
        public string Id { get; set; }
    
        /// <summary>
        /// This type's own Validate returns true for any content.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("error", Required = Newtonsoft.Json.Required.Default)]
        public Melvimex.Communication.Api.Models.CommonErrorMessage Error { get; set; }
    
        public bool Validate()
        {
            // Id is checked first, and Error is skipped once Id fails. Error is handed to
            // ValidatorBase as a whole object.
            return Id_Validator.Validate(Id) && Error_Validator.Validate(Error);
        }
        public static Melvimex.Communication.Api.Base.ValidatorString Id_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        default(int?),
        default(int?),
        null,
        true
        );
        public static Melvimex.Communication.Api.Base.ValidatorBase Error_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(
        true
        );
    }
}
