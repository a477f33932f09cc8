/*
 * Request body for writing a special's user information: the identifier of a message definition
 * and the data for it, each with a static validator. Validate requires both checks to pass, and
 * checks MessageDefinition first.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Specials.SpecialByUuid.UserInformation
{
    public class PutRequestParameter
    {
        ///<summary>
        ///Identifier of the message definition
        ///</summary>
        [JsonProperty("messageDefinition")]
        public string MessageDefinition { get; set; }
        
        public static ValidatorString MessageDefinition_Validator = new ValidatorString(
	                                                                                null,
	                                                                                null,
	                                                                                null,
	                                                                                true
	                                                                                );
        ///<summary>
        ///Values and/or additional info for the definition to be used in the user information message
        ///</summary>
        [JsonProperty("data")]
        public EntityMessageData Data { get; set; }
        
        public static ValidatorBase Data_Validator = new ValidatorBase(true);
        
        public bool Validate()
        {
            // Both validators end with true and neither property ignores nulls, matching the two
            // checks here. A failure on MessageDefinition skips the Data check.
            return MessageDefinition_Validator.Validate(MessageDefinition) && Data_Validator.Validate(Data);
        }
    }
}
