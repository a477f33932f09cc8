/*
 * Body returned with a 406 from the authenticate POST, carrying the token back under the JSON key
 * token.
 */
using Newtonsoft.Json;
using Validators = Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Signup.AddressbooksAuthenticate
{
  /// <summary>
  /// Not acceptable
  /// </summary>
  public partial class PostNotAcceptableContent : Melvimex.Communication.Api.Base.ResponseContent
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
        /// Uses the same pattern and arguments as the request's Token_Validator, so a token that
        /// passed as a request token and comes back unchanged passes here too.
        /// </summary>
        public static Validators.ValidatorString Token_Validator = new Validators.ValidatorString(
          default(int?),
          default(int?),
          @"^eyJ[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+$|^Z\d+\.\d+\.\d+\.[A-Za-z0-9-_+/]+$",
          true
        );
    }
}
