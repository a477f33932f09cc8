using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Formatting;
using System.Net.Http;
using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Resources.Authentication.Revoke
{
    /// <summary>
    /// Defines the parameters that can be used to create a revoke.
    /// </summary>
    public class PostRequestParameter
    {
        /// <summary>
        /// Optional hint about the type of the token submitted for revocation
        /// </summary>
        public Models.ETokenTypeHint TokenTypeHint { get; set; }

        /// <summary>
        /// The token to be revoked.
        /// </summary>
        public string Token { get; set; }
        /// <summary>
        /// Get a set of key value pairs of parameters defined for multipart content
        /// </summary>
        /// <returns>
        /// Returns set of key value pairs
        /// </returns>
        public FormUrlEncodedContent CreateFormUrlEncoded()
        {
            // Both values are converted to strings through ApiClient.GetAsString before the blank
            // ones are filtered out.
            var dict = new Dictionary<string, string> {
                { "token_type_hint", ApiClient.GetAsString(TokenTypeHint) },
                { "token", ApiClient.GetAsString(Token) }
             };
            // Entries whose value is null, empty or whitespace are dropped. A hint that maps to a
            // blank string is omitted from the form entirely.
            var req = new FormUrlEncodedContent(dict.Where(s => !String.IsNullOrWhiteSpace(s.Value)).ToDictionary(s => s.Key, s => s.Value));
            return req;
        }
    }
}
