/*
 * Holds the 200 body of the batch lookup: the conversations that were found, in items, and any
 * per-id failures, in errors.
 */
using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Resources.Conversations.Batch
{
    public partial class PostOKContent : Melvimex.Communication.Api.Base.ResponseContent
    {
        [Newtonsoft.Json.JsonProperty("items")]
        public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.ConversationResponse> Items { get; set; }

        /// <summary>
        /// A null Errors is left out when writing JSON, and an explicit null in the JSON leaves the
        /// property unset.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("errors", Required = Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.CommonBatchError> Errors { get; set; }


        public static Melvimex.Communication.Api.Base.ValidatorArray Items_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(null, null, false, false);
        public static Melvimex.Communication.Api.Base.ValidatorArray Errors_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(null, null, false, false);

        /// <summary>
        /// The result depends on Items alone; Errors has a validator of its own that is not applied
        /// here.
        /// </summary>
        public bool Validate()
        {
            return Items_Validator.Validate(Items);
        }
    }
}
