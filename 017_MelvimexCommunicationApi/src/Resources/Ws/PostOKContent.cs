/*
 * Holds the LoginToken returned by an OK reply to POST ws: a token string and its lifetime in
 * seconds. Validate returns true only if both pass their validators.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Ws
{
    /// <summary>  
    /// LoginToken response content
    /// </summary>
    public class PostOKContent : ResponseContent
    {
		/// <summary>
		/// Accepts either of two token shapes given by the pattern; Token is required.
		/// </summary>
		public static ValidatorString Token_Validator = new ValidatorString(null,null,@"^eyJ[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+$|^Z\d+\.\d+\.\d+\.[A-Za-z0-9-_+/]+$",true);
		
        [JsonProperty("token")]
        public  string Token { get; set; }
        
		public static ValidatorNumber TokenExpirySeconds_Validator = new ValidatorNumber(null,null,false,null,false,true);
		
        /// <summary>
        /// Non-nullable, so a reply without this member deserializes to 0 instead of failing.
        /// </summary>
        [JsonProperty("tokenExpirySeconds")]
        public  long TokenExpirySeconds { get; set; }
        
        public bool Validate()
        {
            return Token_Validator.Validate(Token) &&  
                    TokenExpirySeconds_Validator.Validate(TokenExpirySeconds);
        }
    }
}
