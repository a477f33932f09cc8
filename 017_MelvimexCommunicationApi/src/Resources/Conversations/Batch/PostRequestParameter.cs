/*
 * Request body for the batch conversation lookup, written as {"ids": [...]}. Validate passes Ids
 * to the shared array validator.
 */
namespace Melvimex.Communication.Api.Resources.Conversations.Batch
{
    public partial class PostRequestParameter 
    {
        [Newtonsoft.Json.JsonProperty("ids")]
        public System.Collections.Generic.ICollection<string> Ids { get; set; }

        public static Melvimex.Communication.Api.Base.ValidatorArray Ids_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(null, null, false, false);

        public bool Validate()
        {
            return Ids_Validator.Validate(Ids);
        }
    }
}
