/*
 * Body of the business create POST: the signup token, administrator and organization details, and
 * the selected features, sent under their JsonProperty keys. Validate checks them in that order
 * and stops at the first failure.
 */
using HttpMethod = System.Net.Http.HttpMethod;
using HttpRequestMessage = System.Net.Http.HttpRequestMessage;
using IEnumerable = System.Collections.IEnumerable;
using Newtonsoft.Json;
using Models = Melvimex.Communication.Api.Models;
using Validators = Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Signup.Business.Create
{
  public class PostRequestParameter
    {

      [JsonProperty("token")]
      public string Token
      { 
        get; set; 
      }

      [JsonProperty("administrator")]
      public Models.EntitySignupBusinessAdministrator Administrator
      { 
        get; set; 
      }

      [JsonProperty("organization")]
      public Models.EntitySignupBusinessOrganization Organization
      { 
        get; set; 
      }

      [JsonProperty("features")]
      public System.Collections.Generic.ICollection<Models.EntitySignupBusinessSelectedFeature> Features
      { 
        get; set; 
      }
    

        
    /// <summary>
    /// Verifies that the current content is valid
    /// </summary>
    public bool Validate()
    {
       // The closing true does not change the result. Because of the cast, Features goes through
       // the Validate call as typed on ValidatorBase.
       return Token_Validator.Validate(Token)
          && Administrator_Validator.Validate(Administrator)
          && Organization_Validator.Validate(this.Organization)
          && ((Validators.ValidatorBase)Features_Validator).Validate(Features)
          && true;
    }
    

        /// <summary>
        /// Uses the same two-shape pattern as the addressbook authenticate token. One shape is eyJ
        /// plus three dot-separated segments. The other is Z with three dot-separated digit groups
        /// and a final segment that may contain slashes.
        /// </summary>
        public static Validators.ValidatorString Token_Validator = new Validators.ValidatorString(
          default(int?),
          default(int?),
          @"^eyJ[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+$|^Z\d+\.\d+\.\d+\.[A-Za-z0-9-_+/]+$",
          true
        );
        /// <summary>
        /// Administrator and Organization share the same single-argument ValidatorBase setup. These
        /// public static fields are writable, so replacing one affects every instance.
        /// </summary>
        public static Validators.ValidatorBase Administrator_Validator = new Validators.ValidatorBase(
          true
        );
        public static Validators.ValidatorBase Organization_Validator = new Validators.ValidatorBase(
          true
        );
        public static Validators.ValidatorArray Features_Validator = new Validators.ValidatorArray(
          default(int?),
          default(int?),
          false,
          true
        );
    }
}
