/*
 * Describes the upload request as a caller-supplied stream plus length, and the reply whose 200
 * body reports how many contacts were inserted and updated. PostResponse reads and caches that
 * body on first access to Content.
 */
using System.Net;
using System.Net.Http;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Contacts.Personal.Upload
{
    public class PostOKContent : ResponseContent {
        [JsonProperty("inserted")]
        public long Inserted { get; set; }
        
        [JsonProperty("updated")]
        public long Updated { get; set; }
        /// <summary>
        /// Short-circuits, so Updated is checked only when Inserted passes.
        /// </summary>
        public bool Validate() {
            return Inserted_Validator.Validate(Inserted) && Updated_Validator.Validate(Updated);
        }
        public static ValidatorNumber Inserted_Validator  = new ValidatorNumber(null, null, false, null, false, true);
        public static ValidatorNumber Updated_Validator  = new ValidatorNumber(null, null, false, null, false, true);
    }
    
    public class PostRequestParameter {
        public System.IO.Stream DataStream { get; set; }
        /// <summary>
        /// Copied to the Content-Length header as given.
        /// </summary>
        public long? ContentLength { get; set; }
    }
    
    public class PostResponse : Response {

        private ResponseContent _typedContent;
        public override Base.ResponseContent Content {
            get {
                // A parsed body is cached, so the stream is read once; non-200 replies are never
                // read and keep returning null.
                if (_typedContent!= null)
                    return _typedContent;
                switch (this.StatusCode){
                    case HttpStatusCode.OK:
                        // Blocks the caller until the counts are read and deserialized.
                        _typedContent = this.RawContent.ReadAsAsync<Resources.Contacts.Personal.Upload.PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                    
                }
                return _typedContent;
            }
        }
        
        public virtual PostOKContent ContentOK {
            get {
                // Null unless the status was 200.
                return this.Content as PostOKContent;
            }
        }
    }    
}
