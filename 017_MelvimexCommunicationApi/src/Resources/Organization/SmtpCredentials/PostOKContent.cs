/*
 * Body of a successful SMTP credential creation: password, username and identifier, each with its
 * own static validator.
 */
#pragma warning disable

using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.SmtpCredentials
{
    public class PostOKContent : Melvimex.Communication.Api.Base.ResponseContent
    {
        
        [JsonProperty("password")]
        public string Password { get; set; }
            
        [JsonProperty("username")]
        public string Username { get; set; }
            
        [JsonProperty("uuid")]
        public string Uuid { get; set; }

        /// <summary>
        /// The &amp;&amp; chain stops at the first failure, so a failing Password skips the
        /// Username and Uuid checks and returns false.
        /// </summary>
        public bool Validate()
        {
            return Password_Validator.Validate(Password)
                && Username_Validator.Validate(Username)
                && Uuid_Validator.Validate(Uuid);
        }

        
        /// <summary>
        /// Static fields are shared by all instances, so reassigning one changes validation for
        /// every PostOKContent.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorString Password_Validator = new Melvimex.Communication.Api.Base.ValidatorString(72, 1, null, true);
        public static Melvimex.Communication.Api.Base.ValidatorString Username_Validator = new Melvimex.Communication.Api.Base.ValidatorString(72, null, null, true);
        public static Melvimex.Communication.Api.Base.ValidatorString Uuid_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, null, true);
    }
}
