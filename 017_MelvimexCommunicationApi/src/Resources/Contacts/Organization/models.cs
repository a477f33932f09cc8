/*
 * Describes the JSON shape of a successful organization list reply and the response wrapper that
 * turns the raw HTTP body into it on first access. GetResponse parses only a 200 reply; any other
 * status leaves Content and ContentOK null.
 */
using System.Collections.Generic;
using System.Collections;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Contacts.Organization
{
    public class GetOKContent : ResponseContent {
        [JsonProperty("items")]
        public ICollection<ContactResponse> Items { get; set; }
        
        [JsonProperty("pagination")]
        public CommonPagination Pagination { get; set; }
        public bool Validate() {
            // && short-circuits, so Pagination is checked only when Items passes.
            return Items_Validator.Validate(Items) && Pagination_Validator.Validate(Pagination);
        }
        public static ValidatorArray Items_Validator  = new ValidatorArray(null, null, false, true);
        public static ValidatorBase Pagination_Validator  = new ValidatorBase(true);
    }
    
    public class GetResponse : Response {

        private ResponseContent _typedContent;
        public override Base.ResponseContent Content {
            get {
                // A parsed body is cached, so the content stream is read once and later reads
                // return the same object.
                if (_typedContent!= null)
                    return _typedContent;
                switch (this.StatusCode){
                    case HttpStatusCode.OK:
                        // Blocks the calling thread until the body is read and deserialized.
                        _typedContent = this.RawContent.ReadAsAsync<Resources.Contacts.Organization.GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                    
                }
                return _typedContent;
            }
        }
        
        public virtual GetOKContent ContentOK {
            get {
                // The as cast yields null, not an exception, when Content is null.
                return this.Content as GetOKContent;
            }
        }
    }    
}
