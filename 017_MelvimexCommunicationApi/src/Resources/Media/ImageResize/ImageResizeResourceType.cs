using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using System.Threading;
using Melvimex.Communication.Api.Exceptions;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Media.ImageResize;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using System.ComponentModel.DataAnnotations;

namespace Melvimex.Communication.Api.Resources.Media.ImageResize
{
    /// <summary>
    /// Sends an image-resize request for a file that is already stored, and returns the resulting
    /// URL on HTTP 200.
    /// </summary>
    public class ImageResizeResourceType
    {
        private readonly ApiClient proxy;
    
        internal ImageResizeResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }
    
    
        public string Url
        {
            get
            {
                return ("media/image_resize");
            }
        }
        /// <summary>
        /// ImageResizer for Umbraco &amp; .NET (systemdrawing GDI+)<br/>-- fitIn: How should the image fit into the resized format?<br/>-- crop: When fitting an image against a bounding box, how much cropping is acceptable? Is the operation still ok when up-scaling is required to avoid cropping.<br/>-- hAlign: When cropping, which portion of the image is most important?<br/>-- hFlip: Whether to flip the image horizontally before any other operations.<br/>-- resize: The resize constraint for the image, if any.<br/>-- source: The name of a media file already stored in filesystem media store.<br/>-- trim: Threshold-based whitespace trimming happens before any resizing. Edge color is compared to background color within the specified fuzziness. Defaults to 10, meaning that most colors will match. 20% of edge color is acceptable. Rarely, one may have to set the trim value to 255 or -255 to trim every pixel within a photograph. Dimensions are based on the new bounding box of trimmed whitespace.<br/>-- vAlign: When cropping, which portion of the image is most important?<br/>-- vFlip: Whether to flip the image vertically before any other operations.
        /// </summary>
        public virtual async Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            // set default values
            string path = "media/image_resize";
    
            // set method and uri
            var requestMessage = new HttpRequestMessage(new HttpMethod("POST"), path);
    
            // set authentication headers
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                // The token check happens before the body is built, so a missing token throws even
                // when contentBody is invalid.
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
                    // Each custom header is added to the request headers. A content header name
                    // such as Content-Type makes Headers.Add throw.
                    requestMessage.Headers.Add(headerPair.Key, headerPair.Value);
                }
            }
    
            // Validation
            if (proxy.OnValidationError != null && !contentBody.Validate())
                proxy.OnValidationError(contentBody);
    
    
            // Options left null are omitted by NullValueHandling.Ignore, so the server applies its
            // own defaults.
            requestMessage.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new JsonMediaTypeFormatter());
    
            // execute the request
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                // The factory receives the finished request, including its body, and can choose a
                // timeout per request.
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
