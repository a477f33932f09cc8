namespace Melvimex.Communication.Api.Resources.Organization.EmailFooters.Preview;

/// <summary>
/// Sends a footer to the preview path without saving it, using the same body shape as the footer
/// update.
/// </summary>
public class PreviewResourceType
{
    private readonly ApiClient proxy;


    internal PreviewResourceType(ApiClient proxy)
    {
        this.proxy = proxy;

    }


    /// <summary>
    ///     Target Url for this Request
    /// </summary>
    public string Url => $"organization/email_footers/preview";


    /// <summary>
    ///     Preview organization email footer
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
        var path = $"organization/email_footers/preview";

        var request = new global::System.Net.Http.HttpRequestMessage(new global::System.Net.Http.HttpMethod("POST"), path);


        // The token is checked per call, and a missing token throws before any request is sent.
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


        // A failed check only triggers the callback; the request is sent either way.
        if (proxy.OnValidationError != null && !contentBody.Validate())        
                proxy.OnValidationError(contentBody);
        


        request.Content = new global::System.Net.Http.ObjectContent(typeof(PostRequestParameter), contentBody, new global::System.Net.Http.Formatting.JsonMediaTypeFormatter());

        if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
        {
            // The factory receives the finished request, including its content, so it can pick a
            // timeout per call.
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
