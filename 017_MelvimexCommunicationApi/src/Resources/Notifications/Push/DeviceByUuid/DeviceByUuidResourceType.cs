/*
 * Deletes one push-notification device. It puts the device identifier into the
 * notifications/push/{device_uuid} path and sends a DELETE with the client's bearer token. The
 * steps are: argument check, token check, extra headers, cancellation token choice, send. It then
 * returns a DeleteResponse holding the raw reply.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using System.Threading;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Notifications.Push.DeviceByUuid
{
    public class DeviceByUuidResourceType
    {
        private readonly ApiClient proxy;

        internal DeviceByUuidResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        public string Url
        {
            get { return "notifications/push/{device_uuid}"; }
        }


        /// <summary>
        /// Delete a push-notification device
        /// </summary>
        public virtual async Task<DeleteResponse> Delete(string deviceUuid, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            var url = "notifications/push/{device_uuid}";
            // This runs before the token check, so a blank id raises ArgumentException even when
            // no token is set. Null, empty and whitespace-only ids are all rejected.
            if(String.IsNullOrWhiteSpace(deviceUuid?.ToString())) throw new ArgumentException("Uri parameter deviceUuid cannot be null or empty!");
            // This is a plain text replacement: deviceUuid "abc-123" gives the path
            // notifications/push/abc-123.
            url = url.Replace("{device_uuid}", deviceUuid.ToString());
            var request = new HttpRequestMessage(new HttpMethod("DELETE"), url);
            if(!String.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request.Headers.Add("Authorization", "Bearer "+ proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            HttpResponseMessage httpResponse;

            // Add additional headers
            if(additionalHeaders != null)
            {
                foreach(var headerFieldKeyValue in additionalHeaders)
                {
                    request.Headers.Add(headerFieldKeyValue.Key, headerFieldKeyValue.Value);
                }
            }

            // Set the cancel token if not already set
            if(cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
            {
                // A token from the caller wins; the factory is asked only when none is passed.
                cancellationToken = proxy.DefaultCancelTokenFactory(request);
            }

            if(cancellationToken != null)
            {
                // The nullable token is unwrapped only inside this branch, where it is known to
                // have a value.
                httpResponse = await proxy.Client.SendAsync(request, completionOption, (CancellationToken)cancellationToken).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                httpResponse = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // Non-success statuses such as 404 are returned here, not thrown.
            return new DeleteResponse { StatusCode = httpResponse.StatusCode, RawContent = httpResponse.Content, RawHeaders = httpResponse.Headers, ReasonPhrase = httpResponse.ReasonPhrase };
        }
    }
}
