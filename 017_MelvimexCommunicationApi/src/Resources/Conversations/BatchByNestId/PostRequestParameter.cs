/*
 * Request body for the lookup by nest id, written as {"nestIds": [...]}. Validate passes NestIds
 * to the shared array validator.
 */
namespace Melvimex.Communication.Api.Resources.Conversations.BatchByNestId
{
    public partial class PostRequestParameter 
    {
        [Newtonsoft.Json.JsonProperty("nestIds")]
        public System.Collections.Generic.ICollection<string> NestIds { get; set; }

        public static Melvimex.Communication.Api.Base.ValidatorArray NestIds_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(null, null, false, false);

        public bool Validate()
        {
            return NestIds_Validator.Validate(NestIds);
        }
    }
}
