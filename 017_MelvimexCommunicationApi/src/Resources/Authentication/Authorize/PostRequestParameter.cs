/*
 * Holds the fields of an authorize POST and turns them into a form-encoded body, using
 * ApiClient.GetAsString for each value.
 */
using System.Linq;

namespace Melvimex.Communication.Api.Resources.Authentication.Authorize
{
    public class PostRequestParameter
    {
        public global::Melvimex.Communication.Api.Models.EResponseType ResponseType { get; set; }

        public string ClientId { get; set; }

        public string RedirectUri { get; set; }

        public string Scope { get; set; }

        public string State { get; set; }

        public string MelvimexRefreshToken { get; set; }

        /// <summary>
        /// Creates a System.Net.Http.FormUrlEncodedContent
        /// </summary>
        public System.Net.Http.FormUrlEncodedContent CreateFormUrlEncoded()
        {
            // Keys are the wire names. ResponseType is a value type, so it is always present
            // before filtering.
            var pairs = new System.Collections.Generic.Dictionary<string, string>
            {
                { "response_type", global::Melvimex.Communication.Api.ApiClient.GetAsString(ResponseType) },
                { "client_id", global::Melvimex.Communication.Api.ApiClient.GetAsString(ClientId) },
                { "redirect_uri", global::Melvimex.Communication.Api.ApiClient.GetAsString(RedirectUri) },
                { "scope", global::Melvimex.Communication.Api.ApiClient.GetAsString(Scope) },
                { "state", global::Melvimex.Communication.Api.ApiClient.GetAsString(State) },
                { "melvimex_refresh_token", global::Melvimex.Communication.Api.ApiClient.GetAsString(MelvimexRefreshToken) }
            };
            // Pairs whose string form is null, empty or whitespace are dropped, so unset fields
            // send nothing. For example, if only response_type and client_id "abc" render
            // non-blank, the body carries just those two pairs.
            return new System.Net.Http.FormUrlEncodedContent(pairs.Where(s => !string.IsNullOrWhiteSpace(s.Value)).ToDictionary(s => s.Key, s => s.Value));
        }
    }
}
