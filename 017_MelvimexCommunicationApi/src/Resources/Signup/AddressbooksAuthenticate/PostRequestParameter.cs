/*
 * Body of the addressbook authenticate POST: a single token, which Validate checks against a
 * pattern that accepts two shapes.
 */
using HttpMethod = System.Net.Http.HttpMethod;
using HttpRequestMessage = System.Net.Http.HttpRequestMessage;
using IEnumerable = System.Collections.IEnumerable;
using Newtonsoft.Json;
using Validators = Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Signup.AddressbooksAuthenticate
{
  public class PostRequestParameter
    {

      [JsonProperty("token")]
      public string Token
      { 
        get; set; 
      }
    

        
    /// <summary>
    /// Verifies that the current content is valid
    /// </summary>
    public bool Validate()
    {
       return Token_Validator.Validate(Token)
          && true;
    }
    

        /// <summary>
        /// One shape starts with eyJ and has three dot-separated segments of letters, digits,
        /// hyphen, underscore or plus. The other starts with Z, then three dot-separated digit
        /// groups, then a segment that also allows a slash.
        /// </summary>
        public static Validators.ValidatorString Token_Validator = new Validators.ValidatorString(
          default(int?),
          default(int?),
          @"^eyJ[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+$|^Z\d+\.\d+\.\d+\.[A-Za-z0-9-_+/]+$",
          true
        );
    }
}
