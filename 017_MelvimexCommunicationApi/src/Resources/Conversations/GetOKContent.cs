/*
 * Typed body of a 200 reply to GET conversations: a JSON "items" list of conversations and a
 * "pagination" object. Each is paired with a static validator, and Validate runs them in turn.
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

namespace Melvimex.Communication.Api.Resources.Conversations
{
    public class GetOKContent : ResponseContent
    {
        [JsonProperty("items")]
        public ICollection<Melvimex.Communication.Api.Models.ConversationResponse> Items { get; set; }    
        public static ValidatorArray Items_Validator = new ValidatorArray(null,null, false, true);
        [JsonProperty("pagination")]
        public Melvimex.Communication.Api.Models.CommonPagination Pagination { get; set; }    
        public static ValidatorBase Pagination_Validator = new ValidatorBase(true);
        
        public bool Validate()
        {
            var valid = true;
            // The && chain short-circuits, so once one check fails the later validators are
            // skipped and false is returned.
            valid = valid && Items_Validator.Validate(this.Items);
            valid = valid && Pagination_Validator.Validate(this.Pagination);
            return valid;
        }
    }
}
