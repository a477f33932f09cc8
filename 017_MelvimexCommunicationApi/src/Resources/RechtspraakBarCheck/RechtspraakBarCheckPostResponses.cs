/*
 * Types for the rechtspraak_bar_check POST. PostRequestParameter is the body sent, holding an
 * optional list of emails. PostResponse wraps the reply, turning a 200 body into PostOKContent
 * with its items collection on the first read of Content and caching it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using System.Net;

namespace Melvimex.Communication.Api.Resources.RechtspraakBarCheck
{
    public class PostOKContent : ResponseContent
    {

          /* Field:  (via $ref) */
          [JsonProperty("items")]
              public ICollection<EntityRechtspraakBarCheck> Items
              { get; set; }
                /// <summary>
                /// Items has no NullValueHandling setting, so a null collection is written as null.
                /// Its validator is built with required set to true.
                /// </summary>
                public static ValidatorArray Items_Validator = new ValidatorArray(null, null, /* isNullable: */ false, /* required: */ true);
        public Boolean Validate()
        {
            
                if(!Items_Validator.Validate(Items)) return false;
              return true;
        }
    }
    
    
    public class PostRequestParameter
    {

          /* Field:  (via $ref) */
          [JsonProperty("emails", NullValueHandling = NullValueHandling.Ignore)]
              public ICollection<String> Emails
              { get; set; }
                /// <summary>
                /// Emails is left out of the serialized request body when it is null.
                /// </summary>
                public static ValidatorArray Emails_Validator = new ValidatorArray(null, 1, /* isNullable: */ false, /* required: */ false);
        public Boolean Validate()
        {
            
            return true;
        }
    }
    
    
    public class PostResponse : Response
    {
        // private interpretation of content
        private ResponseContent _typedContent = null;

        // parse the generic response content object into its suggested (schema infered) type
        public override ResponseContent Content
        {
            get
            {
                if (_typedContent != null) return _typedContent;

                switch (StatusCode)
                {
                    // As in the profile GetResponse, only status 200 is parsed, synchronously, and
                    // only a non-null result is cached.
                    case HttpStatusCode.OK: { _typedContent = RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult(); break; }
                    
                }
                
                return _typedContent;
            }
        }

          // provides the strictly typed content for http status 200, otherwise null
          public virtual PostOKContent ContentOK
          {
              // Null unless the status was 200 and the body parsed.
              get { return Content as PostOKContent; }
          }
        
        
    }
}
