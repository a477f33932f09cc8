using Melvimex.Communication.Api.Resources.Organization.EmailFooters.Preview;

namespace Melvimex.Communication.Api.Resources.Organization.EmailFooters;

/// <summary>
/// Groups the calls on the organization email footers path and exposes the nested preview resource.
/// </summary>
public class EmailFootersResourceType
{
    private readonly ApiClient proxy;

    public PreviewResourceType Preview { get; private set; }

    internal EmailFootersResourceType(ApiClient proxy)
    {
        this.proxy = proxy;
        // Preview shares this client, so both use the same token, HTTP client and cancel token
        // factory.
        this.Preview = new PreviewResourceType(proxy);
    }


    /// <summary>
    ///     Target Url for this Request
    /// </summary>
    public string Url => $"organization/email_footers";


    /// <summary>
    ///     Get organization email footer
    ///
    /// </summary>
    /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
    /// <param name="completionOption">When the operation should complete (as soon as a  response is available or after reading the whole response content).</param>
    /// <param name="additionalHeaders">Optional, additional headers which are added to the request.</param>
    /// <returns>Response wrapper providing typed and raw access to HTTP response and content.</returns>
    public virtual async global::System.Threading.Tasks.Task<GetResponse> Get(global::System.Threading.CancellationToken? cancellationToken = default(global::System.Threading.CancellationToken?),
        global::System.Net.Http.HttpCompletionOption completionOption = global::System.Net.Http.HttpCompletionOption.ResponseContentRead,
        global::System.Collections.Generic.Dictionary<string, string>? additionalHeaders = null)
    {
        // A relative path, so it resolves against the base address of the shared HTTP client.
        var path = $"organization/email_footers";

        var request = new global::System.Net.Http.HttpRequestMessage(new global::System.Net.Http.HttpMethod("GET"), path);


        // The token is checked on every call rather than once, so a token set or cleared after
        // construction takes effect on the next request.
        if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
        {
            request.Headers.Add("Authorization", $"Bearer {proxy.OAuthAccessToken}");
        }
        else
        {
            // Thrown before anything is sent, so a missing token never reaches the server as an
            // unauthenticated request.
            throw new global::System.InvalidOperationException($"This API call is secured with OAuth, you must provide an access token (set {nameof(proxy.OAuthAccessToken)} before calling this method)");
        }

        if (additionalHeaders != null)
        {
            // Added after the Authorization header, so a duplicate Authorization key here makes
            // Headers.Add throw instead of replacing the token.
            foreach (var header in additionalHeaders)
            {
                request.Headers.Add(header.Key, header.Value);
            }
        }



        // An explicit token, including CancellationToken.None, always wins; the factory is only
        // asked when the caller passed nothing.
        if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
        {
            cancellationToken = proxy.DefaultCancelTokenFactory.Invoke(request);
        }


        var response = cancellationToken.HasValue ?
            await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) :
            await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

        // The content stream is handed over unread, so the typed Content property parses it lazily
        // on first access.
        return new GetResponse()
        {
            StatusCode = response.StatusCode,
            RawContent = response.Content,
            RawHeaders = response.Headers,
            ReasonPhrase = response.ReasonPhrase
        };
    }

    /// <summary>
    ///     Create or update organization email footer
    ///
    /// </summary>
    /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
    /// <param name="completionOption">When the operation should complete (as soon as a  response is available or after reading the whole response content).</param>
    /// <param name="additionalHeaders">Optional, additional headers which are added to the request.</param>
    /// <returns>Response wrapper providing typed and raw access to HTTP response and content.</returns>
    public virtual async global::System.Threading.Tasks.Task<PostResponse> Post(PostRequestParameter contentBody, global::System.Threading.CancellationToken? cancellationToken = default(global::System.Threading.CancellationToken?),
        global::System.Net.Http.HttpCompletionOption completionOption = global::System.Net.Http.HttpCompletionOption.ResponseContentRead,
        global::System.Collections.Generic.Dictionary<string, string>? additionalHeaders = null)
    {
        var path = $"organization/email_footers";

        var request = new global::System.Net.Http.HttpRequestMessage(new global::System.Net.Http.HttpMethod("POST"), path);


        if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
        {
            request.Headers.Add("Authorization", $"Bearer {proxy.OAuthAccessToken}");
        }
        else
        {
            throw new global::System.InvalidOperationException($"This API call is secured with OAuth, you must provide an access token (set {nameof(proxy.OAuthAccessToken)} before calling this method)");
        }

        if (additionalHeaders != null)
        {
            foreach (var header in additionalHeaders)
            {
                request.Headers.Add(header.Key, header.Value);
            }
        }


        // Validation only reports to the callback and never stops the send; with no callback set,
        // invalid bodies go out unchecked.
        if (proxy.OnValidationError != null && !contentBody.Validate())        
                proxy.OnValidationError(contentBody);
        


        // Serialised with the declared parameter type, so JSON names come from the JsonProperty
        // attributes.
        request.Content = new global::System.Net.Http.ObjectContent(typeof(PostRequestParameter), contentBody, new global::System.Net.Http.Formatting.JsonMediaTypeFormatter());

        if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
        {
            cancellationToken = proxy.DefaultCancelTokenFactory.Invoke(request);
        }


        var response = cancellationToken.HasValue ?
            await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) :
            await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

        return new PostResponse()
        {
            StatusCode = response.StatusCode,
            RawContent = response.Content,
            RawHeaders = response.Headers,
            ReasonPhrase = response.ReasonPhrase
        };
    }

}
