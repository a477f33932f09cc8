using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using System.Threading;
using Melvimex.Communication.Api.Exceptions;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Nest.DocumentById.Metadata.MetadataFieldName;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using System.ComponentModel.DataAnnotations;

namespace Melvimex.Communication.Api.Resources.Nest.DocumentById.Metadata.MetadataFieldName
{
    
    /// <summary>
    /// Gives access to one named metadata field of one document under
    /// nest/{document_id}/metadata/{metadata_field_name}. Both placeholders are filled per call, so
    /// one instance serves every document and field.
    /// </summary>
    public class MetadataFieldNameResourceType
    {
        private readonly ApiClient proxy;
    
        internal MetadataFieldNameResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }
    
    
        /// <summary>
        /// This is the unfilled template. Get and Post build their own copy of the same string and
        /// replace the placeholders there.
        /// </summary>
        public string Url
        {
            get
            {
                return ("nest/{document_id}/metadata/{metadata_field_name}");
            }
        }
        /// <summary>
        /// Gets metadata fields with the specified name from the specified document.
        /// </summary>
        /// <param name="documentId">
        /// The ID of the document. The ID must exist, otherwise an HTTP 404 status is returned indicating that the document does not exist. The User must be the owner of the document, otherwise an HTTP 403 status is returned indicating that the user does not have permission to read the document.       
        /// </param>
        /// <param name="metadataFieldName">
        /// -metadataFieldName: The name of the metadata field.
        /// </param>
        public virtual async Task<GetResponse> Get(string documentId, string metadataFieldName, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            // set default values
            string path = "nest/{document_id}/metadata/{metadata_field_name}";
    
            // process url parameters
            if (string.IsNullOrWhiteSpace(documentId?.ToString()))
            {
                // A value made only of whitespace is rejected as well as null or empty. Without
                // this check the path would keep an empty segment and the literal template text.
                throw new ArgumentException("Uri parameter documentId cannot be null or empty!");
            }
            // The ID is inserted as given, with no URL escaping. An ID containing "/" or "?" would
            // change the path that is requested.
            path = path.Replace("{document_id}", documentId.ToString());
    
    
            // process url parameters
            if (string.IsNullOrWhiteSpace(metadataFieldName?.ToString()))
            {
                throw new ArgumentException("Uri parameter metadataFieldName cannot be null or empty!");
            }
            // The field name is inserted unescaped too. A name such as "a/b" would add a path
            // segment instead of naming one field.
            path = path.Replace("{metadata_field_name}", metadataFieldName.ToString());
    
            // set method and uri
            var requestMessage = new HttpRequestMessage(new HttpMethod("GET"), path);
    
            // set authentication headers
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                // The token is read on every call, so a token set later on the shared client
                // applies to calls made after that.
                requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                // The request is never sent without a token, and this check runs before the custom
                // headers and the body are handled.
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
    
            HttpResponseMessage response;
    
            if (additionalHeaders != null)
            {
                foreach (var headerPair in additionalHeaders)
                {
                    // Headers.Add throws if a key is already present or is a content header. A key
                    // of "Authorization" would collide with the bearer header added above.
                    requestMessage.Headers.Add(headerPair.Key, headerPair.Value);
                }
            }
    
            // execute the request
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                // The default factory is used only when the caller passed no token. An explicit
                // CancellationToken.None still counts as a value, so it bypasses the factory.
                cancellationToken = proxy.DefaultCancelTokenFactory(requestMessage);
            }
            if (cancellationToken != null)
            {
                // Send errors and cancellation propagate out of this call. An HTTP error status
                // does not throw; it comes back in StatusCode.
                response = await proxy.Client.SendAsync(requestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
    
            // The response content is handed over unread, and its lifetime now belongs to the
            // caller through RawContent.
            return new GetResponse()
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };
        }
        /// <summary>
        /// Sets a metadata field in the specified document.
        /// </summary>
        /// <param name="documentId">
        /// The ID of the document. The ID must exist, otherwise an HTTP 404 status is returned indicating that the document does not exist. The User must be the owner of the document, otherwise an HTTP 403 status is returned indicating that the user does not have permission to read the document.       
        /// </param>
        /// <param name="metadataFieldName">
        /// -metadataFieldName: The name of the metadata field.
        /// </param>
        public virtual async Task<PostResponse> Post(string documentId, string metadataFieldName, PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            // set default values
            string path = "nest/{document_id}/metadata/{metadata_field_name}";
    
            // process url parameters
            if (string.IsNullOrWhiteSpace(documentId?.ToString()))
            {
                // Post uses the same path rules as Get: a null, empty or whitespace ID is rejected
                // before any request is built.
                throw new ArgumentException("Uri parameter documentId cannot be null or empty!");
            }
            path = path.Replace("{document_id}", documentId.ToString());
    
    
            // process url parameters
            if (string.IsNullOrWhiteSpace(metadataFieldName?.ToString()))
            {
                throw new ArgumentException("Uri parameter metadataFieldName cannot be null or empty!");
            }
            path = path.Replace("{metadata_field_name}", metadataFieldName.ToString());
    
            // set method and uri
            var requestMessage = new HttpRequestMessage(new HttpMethod("POST"), path);
    
            // set authentication headers
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                // The bearer header is added before additionalHeaders, so a second "Authorization"
                // entry in additionalHeaders makes Headers.Add throw.
                requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
    
            HttpResponseMessage response;
    
            if (additionalHeaders != null)
            {
                foreach (var headerPair in additionalHeaders)
                {
                    requestMessage.Headers.Add(headerPair.Key, headerPair.Value);
                }
            }
    
            // Validation
            if (proxy.OnValidationError != null && !contentBody.Validate())
                proxy.OnValidationError(contentBody);
    
    
            // The formatter is declared on the parameter type, so the body is serialized as that
            // type and its OnSerializing hook runs.
            requestMessage.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new JsonMediaTypeFormatter());
    
            // execute the request
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(requestMessage);
            }
            if (cancellationToken != null)
            {
                response = await proxy.Client.SendAsync(requestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
    
            return new PostResponse()
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };
        }
    }
}
