/*
 * Body for joining a signup addressbook: an email plus a contact profile, sent under the keys
 * email and profile.
 */
using HttpMethod = System.Net.Http.HttpMethod;
using HttpRequestMessage = System.Net.Http.HttpRequestMessage;
using IEnumerable = System.Collections.IEnumerable;
using Newtonsoft.Json;
using Models = Melvimex.Communication.Api.Models;
using Validators = Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Signup.AddressbooksSignupUuidOrLeaveToken
{
  public class PostRequestParameter
    {

      [JsonProperty("email")]
      public string Email
      { 
        get; set; 
      }

      [JsonProperty("profile")]
      public Models.ContactProfile Profile
      { 
        get; set; 
      }
    

        
    /// <summary>
    /// Verifies that the current content is valid
    /// </summary>
    public bool Validate()
    {
       // Short-circuits: if the email fails its check, the profile validator is not called.
       return Email_Validator.Validate(Email)
          && Profile_Validator.Validate(Profile)
          && true;
    }
    

        public static Validators.ValidatorString Email_Validator = new Validators.ValidatorString(
          255,
          default(int?),
          @"^([!#-'*+\/-9=?A-Z^-~-]+(\.[!#-'*+\/-9=?A-Z^-~-]+)*)@[a-zA-Z0-9-]+\.[a-zA-Z0-9-.]+$",
          true
        );
        public static Validators.ValidatorBase Profile_Validator = new Validators.ValidatorBase(
          true
        );
    }
}
