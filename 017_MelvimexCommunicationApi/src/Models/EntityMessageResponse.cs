/*
 * Pairs a message definition string with its free-form EntityMessageData payload under "data", and
 * Validate checks both.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models
{
    public class EntityMessageResponse
    {
        [JsonProperty("messageDefinition")]
        public string MessageDefinition {get; set;}

        [JsonProperty("data")]
        public EntityMessageData Data {get; set;}

        public static ValidatorString MessageDefinition_Validator = new ValidatorString(null, null, null, true);

        public static ValidatorBase Data_Validator = new ValidatorBase(true);

        /// <summary>
        /// EntityMessageData has no Validate of its own, so Data is checked only through
        /// Data_Validator.
        /// </summary>
        public bool Validate()
        {
            return MessageDefinition_Validator.Validate(this.MessageDefinition)
                && Data_Validator.Validate(Data);
        }
    }
}
