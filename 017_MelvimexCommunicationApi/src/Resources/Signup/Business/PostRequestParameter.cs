/*
 * Body of the business signup POST: an email and a code, sent under the keys email and code and
 * checked by Validate in that order.
 */
using HttpMethod = System.Net.Http.HttpMethod;
using HttpRequestMessage = System.Net.Http.HttpRequestMessage;
using IEnumerable = System.Collections.IEnumerable;
using Validators = Melvimex.Communication.Api.Base;
using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Resources.Signup.Business
{
  public class PostRequestParameter
    {

      [JsonProperty("email")]
      public string Email
      { 
        get; set; 
      }

      [JsonProperty("code")]
      public string Code
      { 
        get; set; 
      }
    

        
    /// <summary>
    /// Verifies that the current content is valid
    /// </summary>
    public bool Validate()
    {
       return Email_Validator.Validate(Email)
          && Code_Validator.Validate(Code)
          && true;
    }
    

        public static Validators.ValidatorString Email_Validator = new Validators.ValidatorString(
          255,
          default(int?),
          @"^([!#-'*+\/-9=?A-Z^-~-]+(\.[!#-'*+\/-9=?A-Z^-~-]+)*)@[a-zA-Z0-9-]+\.[a-zA-Z0-9-.]+$",
          true
        );
        /// <summary>
        /// Passes 100 and 1 as its first two arguments, matching Code_Validator in the create GET
        /// content.
        /// </summary>
        public static Validators.ValidatorString Code_Validator = new Validators.ValidatorString(
          100,
          1,
          default(string),
          true
        );
    }
}
