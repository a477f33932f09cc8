using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Runtime.CompilerServices;
using System.Web;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Authentication.Login
{
    /// <summary>
    /// Form fields for the token request. Which ones matter depends on GrantType.
    /// </summary>
    public class PostRequestParameter
    {
        /// <summary>
        /// String value of GrantType
        /// </summary>
        public EGrantType GrantType { get; set; }

        /// <summary>
        /// An email address
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Password
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// identifies the microservice for which an access token is requested (login should always use web_app)
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        /// authorization code needed to get a token
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// redirect uri needed to get a token
        /// </summary>
        public string RedirectUri { get; set; }

        /// <summary>
        /// a valid refresh-token retrieved on a previous login request
        /// </summary>
        public string RefreshToken { get; set; }

        /// <summary>
        /// the requested scope
        /// </summary>
        public string Scope { get; set; }

        /// <summary>
        /// Additional information that defines the duration for which the session of the user is extended
        /// </summary>
        public long MelvimexSessionDuration { get; set; }

        /// <summary>
        /// Fields that convert to null or whitespace are dropped. Unset strings are therefore left
        /// out instead of being sent as empty values.
        /// </summary>
        public FormUrlEncodedContent CreateFormUrlEncoded()
        {
            var dictionary = new Dictionary<string, string>
            {
                { "grant_type", ApiClient.GetAsString(this.GrantType) },
                { "username", ApiClient.GetAsString(this.Username) },
                { "password", ApiClient.GetAsString(this.Password) },
                { "client_id", ApiClient.GetAsString(this.ClientId) },
                { "code", ApiClient.GetAsString(this.Code) },
                { "redirect_uri", ApiClient.GetAsString(this.RedirectUri) },
                { "refresh_token", ApiClient.GetAsString(this.RefreshToken) },
                { "scope", ApiClient.GetAsString(this.Scope) },
                { "melvimex_session_duration", ApiClient.GetAsString(this.MelvimexSessionDuration) },
            };

            return new FormUrlEncodedContent(dictionary
                .Where(s => !string.IsNullOrWhiteSpace(s.Value))
                .ToDictionary(s => s.Key, s => s.Value));
        }
    }
}
