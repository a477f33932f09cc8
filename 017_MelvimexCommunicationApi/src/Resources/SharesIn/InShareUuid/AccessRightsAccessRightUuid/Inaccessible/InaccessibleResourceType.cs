/*
 * Marks one access right of an incoming share as inaccessible by sending an empty,
 * OAuth-authorized POST to a path built from the two identifiers. Both identifiers are checked and
 * substituted first. The bearer header, caller headers and cancellation token are then added, and
 * the reply is wrapped in a PostResponse without any status check.
 */
using Melvimex.Communication.Api.Base;
using System;
using System.Text;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Linq;
using System.Net.Http.Headers;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.AccessRightsAccessRightUuid.Inaccessible;

namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.AccessRightsAccessRightUuid.Inaccessible
{
    public class InaccessibleResourceType
    {
        /// <summary>
        /// Shared client that supplies the token, sender, token factory and await flag.
        /// </summary>
        private readonly ApiClient proxy;

        internal InaccessibleResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// A template with two placeholders. Post copies it into its own builder and fills them
        /// there, so this property is never substituted.
        /// </summary>
        public string Url
        {
            get { return "shares_in/{in_share_uuid}/access_rights/{access_right_uuid}/inaccessible"; }
        }
 
        /// <summary>
        /// Make the access right as inaccessible
        /// </summary>
        public virtual async Task<PostResponse> Post(string inShareUuid, string accessRightUuid, System.Threading.CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            var urlBuilder = new StringBuilder();
            urlBuilder.Append("shares_in/{in_share_uuid}/access_rights/{access_right_uuid}/inaccessible");
            // Checked in order, so when both are blank the exception names inShareUuid; blank
            // means null, empty or only whitespace.
            if (string.IsNullOrWhiteSpace(inShareUuid == null ? null : inShareUuid.ToString())) throw new ArgumentException("Uri parameter inShareUuid cannot be null or empty!");
            // Values go in without URL encoding: inShareUuid "abc" and accessRightUuid "def" give
            // "shares_in/abc/access_rights/def/inaccessible".
            urlBuilder.Replace("{in_share_uuid}", inShareUuid == null ? null : inShareUuid.ToString());
            if (string.IsNullOrWhiteSpace(accessRightUuid == null ? null : accessRightUuid.ToString())) throw new ArgumentException("Uri parameter accessRightUuid cannot be null or empty!");
            urlBuilder.Replace("{access_right_uuid}", accessRightUuid == null ? null : accessRightUuid.ToString());

            // No content is attached, so the POST has an empty body.
            var request_ = new HttpRequestMessage(new HttpMethod("POST"), urlBuilder.ToString());

            // A null or empty token throws only after both identifiers pass, so bad identifiers
            // are reported first.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request_.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            HttpResponseMessage response_;

            if (additionalHeaders != null)
                foreach (var enclosure in additionalHeaders)
                    request_.Headers.Add(enclosure.Key, enclosure.Value);

            // The caller's token wins; the client's factory is asked only when none was given.
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(request_);

            if (cancellationToken != null)
                response_ = await proxy.Client.SendAsync(request_, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                response_ = await proxy.Client.SendAsync(request_, completionOption).ConfigureAwait(proxy.ConfigAwait);

            var status_ = response_.StatusCode;

            // PostResponse adds no typed body, so callers inspect the status and raw content
            // themselves.
            return new PostResponse
            {
                StatusCode = status_,
                RawContent = response_.Content,
                RawHeaders = response_.Headers,
                ReasonPhrase = response_.ReasonPhrase
            };
        }
 
    }
}
