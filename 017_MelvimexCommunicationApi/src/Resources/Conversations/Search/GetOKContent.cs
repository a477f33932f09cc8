/*
 * Typed body of a 200 reply to GET conversations/search: a JSON "items" list of search results,
 * checked by Validate through one static array validator.
 */
using System.Collections.Generic;
using System.Web;
using System.Net.Http;
using System.Net.Http.Formatting;
using Newtonsoft.Json;
using Melvimex;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Conversations.Search
{
    public class GetOKContent : ResponseContent
    {
        [JsonProperty("items")]
        public ICollection<Melvimex.Communication.Api.Models.ConversationSearchResponse> Items { get; set; }    
        public static ValidatorArray Items_Validator = new ValidatorArray(null,null, false, true);
        
        public bool Validate()
        {
            var valid = true;
            // With only one validator, Validate returns exactly that validator's verdict on Items.
            valid = valid && Items_Validator.Validate(this.Items);
            return valid;
        }
    }
}
