/*
 * Reads and updates the support contacts of one organizational unit's guest portal through a
 * shared ApiClient. Patch and Get both reject a blank unit id, fill the relative path, attach the
 * bearer token and caller headers, choose a cancellation token and send. Patch additionally runs
 * the optional validation hook and serializes a PatchRequestParameter as JSON, omitting null
 * fields. Replies come back wrapped as PatchResponse or GetResponse whatever their status, and
 * typed bodies are parsed later by those classes.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Collections.Generic;

using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.GuestPortal.SupportContacts
{
    public class SupportContactsResourceType
    {
        /// <summary>
        /// Shared client from the internal constructor. Its token and hooks are read at call time,
        /// so changes between calls apply to the next request.
        /// </summary>
        private readonly ApiClient proxy;

        internal SupportContactsResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        public string Url => "organization/{organizational_unit_uuid}/guest_portal/support_contacts";

        public virtual async Task<PatchResponse> Patch(string organizationalUnitUuid, PatchRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            string uri = "organization/{organizational_unit_uuid}/guest_portal/support_contacts";

            // Null, empty or whitespace ids fail with ArgumentException before any request object
            // is built.
            if(string.IsNullOrWhiteSpace(organizationalUnitUuid?.ToString()))
            {
                throw new ArgumentException("Uri parameter organizationalUnitUuid cannot be null or empty!");
            }

            // "ou-3" gives "organization/ou-3/guest_portal/support_contacts", relative to the
            // HttpClient's BaseAddress.
            uri = uri.Replace("{organizational_unit_uuid}", organizationalUnitUuid.ToString());
            var requestMessage = new HttpRequestMessage(new HttpMethod("PATCH"), uri);


            // Both methods require a token; without one they throw InvalidOperationException and
            // send nothing.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }


            HttpResponseMessage responseMessage;

            // A null dictionary adds nothing. Headers.Add throws on content headers such as
            // Content-Type, which belong to the body.
            if (additionalHeaders != null)
            {
                foreach (KeyValuePair<string, string> additionalHeader in additionalHeaders)
                {
                    requestMessage.Headers.Add(additionalHeader.Key, additionalHeader.Value);
                }
            }


            // PatchRequestParameter.Validate returns true, so the handler is not reached here. A
            // null contentBody still throws here when a handler is registered.
            if (proxy.OnValidationError != null && ! contentBody.Validate())
            {
                proxy.OnValidationError.Invoke(contentBody);
            }
            // Json.NET writes only the non-null properties, so unset fields are not sent in the
            // PATCH body.
            requestMessage.Content = new ObjectContent( typeof(PatchRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter() );

            // This runs after the body is attached, so the factory can inspect the full request. A
            // token supplied by the caller skips it.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory.Invoke(requestMessage);
            }

            if (cancellationToken.HasValue)
            {
                responseMessage = await proxy.Client.SendAsync(requestMessage,  completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            } else
            {
                responseMessage = await proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // The reply is wrapped without a status check; PatchResponse.Content parses the body
            // only for 200.
            var response = new PatchResponse();
            response.StatusCode = responseMessage.StatusCode;
            response.RawContent = responseMessage.Content;
            response.RawHeaders = responseMessage.Headers;
            response.ReasonPhrase = responseMessage.ReasonPhrase;
            return response;
        }

        public virtual async Task<GetResponse> Get(string organizationalUnitUuid, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            string uri = "organization/{organizational_unit_uuid}/guest_portal/support_contacts";

            if(string.IsNullOrWhiteSpace(organizationalUnitUuid?.ToString()))
            {
                throw new ArgumentException("Uri parameter organizationalUnitUuid cannot be null or empty!");
            }

            uri = uri.Replace("{organizational_unit_uuid}", organizationalUnitUuid.ToString());
            var requestMessage = new HttpRequestMessage(new HttpMethod("GET"), uri);


            // Checked before sending, as in Patch: a missing token stops the GET with
            // InvalidOperationException.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }


            HttpResponseMessage responseMessage;

            // Caller headers are added after Authorization; a null dictionary is ignored.
            if (additionalHeaders != null)
            {
                foreach (KeyValuePair<string, string> additionalHeader in additionalHeaders)
                {
                    requestMessage.Headers.Add(additionalHeader.Key, additionalHeader.Value);
                }
            }


            // Without a caller token the factory, if set, chooses one. With no token at all,
            // SendAsync runs uncancellable.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory.Invoke(requestMessage);
            }

            if (cancellationToken.HasValue)
            {
                responseMessage = await proxy.Client.SendAsync(requestMessage,  completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            } else
            {
                responseMessage = await proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // The body stays unread here; GetResponse.Content turns a 200 body into GetOKContent
            // on demand.
            var response = new GetResponse();
            response.StatusCode = responseMessage.StatusCode;
            response.RawContent = responseMessage.Content;
            response.RawHeaders = responseMessage.Headers;
            response.ReasonPhrase = responseMessage.ReasonPhrase;
            return response;
        }  
    }
}
