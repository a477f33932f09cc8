/*
 * Builds and sends the HTTP calls for one account's profile at the relative path
 * profile/{account_uuid}, and exposes four child resources that share the same ApiClient. Get,
 * Patch and Post each run the same steps in the same order: check the UUID, expand the path
 * template, attach the bearer token from the shared client, add the caller's headers, optionally
 * attach a JSON body, choose a cancellation token, then send through the client's HttpClient. None
 * of them inspects the status code. Each copies the raw status, content, headers and reason phrase
 * into a response object whose Content property parses the body later.
 */
namespace Melvimex.Communication.Api.Resources.Profile.AccountByUuid
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Net.Http;
    using Newtonsoft.Json;
    using Melvimex.Communication.Api.Base;
    using Melvimex.Communication.Api.Models;
public class AccountByUuidResourceType
{
        
        /// <summary>
        /// Shared client that supplies the HttpClient, OAuth token, cancellation-token factory,
        /// ConfigureAwait flag and validation-error handler. It is passed in rather than created,
        /// so every resource built from it sees the same token and settings at call time.
        /// </summary>
        private readonly ApiClient proxy;
        public Melvimex.Communication.Api.Resources.Profile.AccountByUuid.Picture.PictureResourceType Picture { get; private set; }
        
        public Melvimex.Communication.Api.Resources.Profile.AccountByUuid.Signature.SignatureResourceType Signature { get; private set; }
        
        public Melvimex.Communication.Api.Resources.Profile.AccountByUuid.Aliases.AliasesResourceType Aliases { get; private set; }
        
        public Melvimex.Communication.Api.Resources.Profile.AccountByUuid.RechtspraakBar.RechtspraakBarResourceType RechtspraakBar { get; private set; }
        /// <summary>
        /// Every child resource receives this same client, so setting the token once on the client
        /// covers this resource and all four children.
        /// </summary>
        internal AccountByUuidResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            this.Picture = new Melvimex.Communication.Api.Resources.Profile.AccountByUuid.Picture.PictureResourceType(proxy);
            this.Signature = new Melvimex.Communication.Api.Resources.Profile.AccountByUuid.Signature.SignatureResourceType(proxy);
            this.Aliases = new Melvimex.Communication.Api.Resources.Profile.AccountByUuid.Aliases.AliasesResourceType(proxy);
            this.RechtspraakBar = new Melvimex.Communication.Api.Resources.Profile.AccountByUuid.RechtspraakBar.RechtspraakBarResourceType(proxy);
            
        }
    
        /// <summary>Gets the URL</summary>
        public string Url
        {
           // Returns the template with the placeholder still in it; the call methods expand their
           // own copy of the same literal and do not read this property.
           get { return "profile/{account_uuid}"; }
           
        }

        /// <summary>Returns a profile<br />Required OAuth Scopes: organization, profile, melvimex_employee, melvimex_organization</summary>
        /// <param name="accountUuid">The UUID of the user of which the profile information must be returned</param>
        public virtual async Task<GetResponse> Get(string accountUuid, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            // The path is relative, so HttpClient resolves it against its BaseAddress when
            // sending; the client therefore needs a base address set.
            var uriString = "profile/{account_uuid}";
            var httpMethod = new HttpMethod("GET");
            
            // Null, empty and whitespace-only values are rejected before any request is built; the
            // value is not otherwise checked for UUID format.
            if (string.IsNullOrWhiteSpace(accountUuid?.ToString()))
                throw new ArgumentException("Uri parameter accountUuid cannot be null or empty!");
            // The value is inserted as-is with no escaping. For example, "3f2a" turns the template
            // into "profile/3f2a".
            uriString = uriString.Replace("{account_uuid}", accountUuid.ToString());

            var request = new HttpRequestMessage(httpMethod, uriString);
            // The token is read from the client on every call, so a token cleared after
            // construction makes later calls throw InvalidOperationException instead of sending.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            else
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            
            HttpResponseMessage response;
            // Caller headers are added after Authorization and go on the request headers;
            // HttpRequestHeaders.Add rejects content headers such as Content-Type, so those cannot
            // be passed this way.
            if (additionalHeaders != null)
            {
                foreach (var header in additionalHeaders)
                    request.Headers.Add(header.Key, header.Value);
            }
            // An explicit token takes precedence. If none is given, the client's factory, if set,
            // receives the built request and may supply one. If neither yields a token, the
            // request is sent without one.
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(request);
            if (cancellationToken != null)
            {
                // The ConfigureAwait flag comes from the client, so whether the continuation
                // resumes on the caller's context is a client-wide setting.
                response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            // Non-success statuses do not throw, so callers must check StatusCode. The body is
            // handed over unread and is parsed only when the response's Content getter is used.
            var apiResponse = new GetResponse();
                apiResponse.StatusCode = response.StatusCode;
                apiResponse.RawContent = response.Content;
                apiResponse.RawHeaders = response.Headers;
                apiResponse.ReasonPhrase = response.ReasonPhrase;

            return apiResponse;
            
        }


        /// <summary>Update the profile<br />Required OAuth Scopes: organization, profile, melvimex_employee, melvimex_organization</summary>
        /// <param name="accountUuid">The UUID of the user of which the profile information must be updated</param>
        public virtual async Task<PatchResponse> Patch(string accountUuid, PatchRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            // Same template, checks, header handling and cancellation rules as Get; only the
            // method, the JSON body and the response type differ.
            var uriString = "profile/{account_uuid}";
            var httpMethod = new HttpMethod("PATCH");
            
            if (string.IsNullOrWhiteSpace(accountUuid?.ToString()))
                throw new ArgumentException("Uri parameter accountUuid cannot be null or empty!");
            uriString = uriString.Replace("{account_uuid}", accountUuid.ToString());

            var request = new HttpRequestMessage(httpMethod, uriString);
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            else
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            
            HttpResponseMessage response;
            if (additionalHeaders != null)
            {
                foreach (var header in additionalHeaders)
                    request.Headers.Add(header.Key, header.Value);
            }
            
            // Broadcast validation
            if (proxy.OnValidationError != null)
                if (!contentBody.Validate())
                    proxy.OnValidationError(contentBody);

            
                // Validation runs only when OnValidationError is set, and a failing body is
                // reported to it but still sent. PatchRequestParameter.Validate always returns
                // true, so the handler never fires for Patch. JsonMediaTypeFormatter serializes
                // with Json.NET, so the parameter's JsonProperty settings decide which fields
                // appear.
                request.Content = new ObjectContent<PatchRequestParameter>(contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());

            
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(request);
            if (cancellationToken != null)
            {
                response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            var apiResponse = new PatchResponse();
                apiResponse.StatusCode = response.StatusCode;
                apiResponse.RawContent = response.Content;
                apiResponse.RawHeaders = response.Headers;
                apiResponse.ReasonPhrase = response.ReasonPhrase;

            return apiResponse;
            
        }

        /// <summary>Sets the profile pciture<br />Required OAuth Scopes: organization, profile, picture, melvimex_employee, melvimex_organization</summary>
        /// <param name="accountUuid">The UUID of the user of which the profile picture must be edited</param>
        public virtual async Task<PostResponse> Post(string accountUuid, PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            var uriString = "profile/{account_uuid}";
            var httpMethod = new HttpMethod("POST");
            
            if (string.IsNullOrWhiteSpace(accountUuid?.ToString()))
                throw new ArgumentException("Uri parameter accountUuid cannot be null or empty!");
            uriString = uriString.Replace("{account_uuid}", accountUuid.ToString());

            var request = new HttpRequestMessage(httpMethod, uriString);
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            else
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            
            HttpResponseMessage response;
            if (additionalHeaders != null)
            {
                foreach (var header in additionalHeaders)
                    request.Headers.Add(header.Key, header.Value);
            }
            
            // Broadcast validation
            if (proxy.OnValidationError != null)
                if (!contentBody.Validate())
                    proxy.OnValidationError(contentBody);

            
                // As in Patch, validation only reports to OnValidationError and never stops the
                // send; the body is written as JSON through JsonMediaTypeFormatter.
                request.Content = new ObjectContent<PostRequestParameter>(contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());

            
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(request);
            if (cancellationToken != null)
            {
                response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            // The raw status, content, headers and reason phrase are copied exactly as in Get and
            // Patch, with no status check here.
            var apiResponse = new PostResponse();
                apiResponse.StatusCode = response.StatusCode;
                apiResponse.RawContent = response.Content;
                apiResponse.RawHeaders = response.Headers;
                apiResponse.ReasonPhrase = response.ReasonPhrase;

            return apiResponse;
            
        }
        }
}
