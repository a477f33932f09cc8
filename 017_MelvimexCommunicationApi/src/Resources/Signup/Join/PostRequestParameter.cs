/*
 * Holds the body of the join POST: a single token. Validate checks the token against a pattern
 * that accepts two shapes of dot-separated segments.
 */
using Newtonsoft.Json;
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Signup.Join
{
    public partial class PostRequestParameter
    {
        public static ValidatorString Token_Validator = new ValidatorString(null, null, @"^eyJ[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+$|^Z\d+\.\d+\.\d+\.[A-Za-z0-9-_+/]+$", true);

        [JsonProperty("token")]
        public string Token { get; set; }

        public bool Validate()
        {
            return Token_Validator.Validate(Token);
        }
    }
}
