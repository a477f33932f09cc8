using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using System.Threading;
using System.Net;

namespace Melvimex.Communication.Api.Resources.RechtspraakBarCheck
{
    /// <summary>
    /// Client for the bar check. It POSTs a list of e-mail addresses and returns the register
    /// result for each one.
    /// </summary>
    public class RechtspraakBarCheckResourceType
    {
        private readonly ApiClient proxy;
        internal RechtspraakBarCheckResourceType(ApiClient proxy) { this.proxy = proxy; }

        public String Url => "rechtspraak_bar_check";

        
        
        
        
        
        
        
        
        
                /// <summary>
                /// contentBody is always serialized, so null is sent as a JSON null body. It is
                /// also dereferenced whenever OnValidationError is set.
                /// </summary>
                public virtual async Task<PostResponse> Post
                    (PostRequestParameter /* POST request parameter definition */ contentBody // Always explicitly required
                    , CancellationToken? cancellationToken = null // Nullable so default value doesnt have to be a compile time constant expression, since a dynamic default factory method is required and the default value of CancellationToken is a compile time constant
        , HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead
        , System.Collections.Generic.Dictionary<string, string> additionalHeaders = null
        )
                {
                    var url = "rechtspraak_bar_check";
                    // A fixed path with no parameters, so there is no argument check before the
                    // token check.
                    var requestMessage = new HttpRequestMessage(new System.Net.Http.HttpMethod("POST"), url);
        
                    // If OAuth is configured and the api method is secured with OAuth, we set the OAuth credentials
                                if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
                                {
                                    requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
                                }
                                else
                                {
                                    // Thrown before the body is touched, so a missing token takes
                                    // precedence over invalid content.
                                    throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
                                }
                    if (additionalHeaders != null)
                    {
                        foreach (var header in additionalHeaders)
                        {
                            requestMessage.Headers.Add(header.Key, header.Value);
                        }
                    }
        
                    // Serializing and assigning the request body
                    if(proxy.OnValidationError != null && !contentBody.Validate()) {
                        proxy.OnValidationError.Invoke(contentBody);
                    }
                    
                    requestMessage.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter() );

                    // Apply CT factory if required
                    if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
                    {
                        // The token is resolved only after the body is attached, so the factory
                        // sees the complete request.
                        cancellationToken = proxy.DefaultCancelTokenFactory(requestMessage);
                    }

                    var response = (cancellationToken != null) ? await proxy.Client.SendAsync(requestMessage, completionOption, /* return unwrapped response and use the configured Api context to ensure we are not continuing on a specific SynchronizationContext */ cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) :
                                   await proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
    
                    // Non-200 replies come back as normal results, and ContentOK is then null.
                    return new PostResponse {
                        StatusCode = response.StatusCode
                        , RawContent = response.Content
                        , RawHeaders = response.Headers
                        , ReasonPhrase = response.ReasonPhrase
                    };
                }
    }
}
