/*
 * Holds the 200 body of a lookup by nest id: the matching conversations with their nest ids, in
 * items, and any per-id failures, in errors.
 */
using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Resources.Conversations.BatchByNestId
{
    public partial class PostOKContent : Melvimex.Communication.Api.Base.ResponseContent
    {
        [Newtonsoft.Json.JsonProperty("items")]
        public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.ConversationWithNestIdsResponse> Items { get; set; }

        /// <summary>
        /// A null Errors is left out when writing JSON and is not set when the JSON holds null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("errors", Required = Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.CommonBatchError> Errors { get; set; }


        public static Melvimex.Communication.Api.Base.ValidatorArray Items_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(null, null, false, false);
        public static Melvimex.Communication.Api.Base.ValidatorArray Errors_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(null, null, false, false);

        /// <summary>
        /// Only Items affects the result; the Errors validator is not used here.
        /// </summary>
        public bool Validate()
        {
            return Items_Validator.Validate(Items);
        }
    }
}
