namespace Melvimex.Communication.Api.Resources.Organization.EmailAsDefaultVerification;

/// <summary>
/// Reads and sets whether email is the default verification method.
/// </summary>
public class EmailAsDefaultVerificationResourceType
{
    private readonly ApiClient proxy;


    internal EmailAsDefaultVerificationResourceType(ApiClient proxy)
    {
        this.proxy = proxy;

    }


    /// <summary>
    ///     Target Url for this Request
    /// </summary>
    public string Url => $"organization/email_as_default_verification";


    /// <summary>
    ///     Get E-mail as default verification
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
        var path = $"organization/email_as_default_verification";

        var request = new global::System.Net.Http.HttpRequestMessage(new global::System.Net.Http.HttpMethod("GET"), path);


        // Requires an access token and throws before sending when it is null or empty.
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



        // A caller token, even CancellationToken.None, bypasses the factory.
        if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
        {
            cancellationToken = proxy.DefaultCancelTokenFactory.Invoke(request);
        }


        var response = cancellationToken.HasValue ?
            await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) :
            await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

        return new GetResponse()
        {
            StatusCode = response.StatusCode,
            RawContent = response.Content,
            RawHeaders = response.Headers,
            ReasonPhrase = response.ReasonPhrase
        };
    }

    /// <summary>
    ///     Put E-mail as default verification
    ///
    /// </summary>
    /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
    /// <param name="completionOption">When the operation should complete (as soon as a  response is available or after reading the whole response content).</param>
    /// <param name="additionalHeaders">Optional, additional headers which are added to the request.</param>
    /// <returns>Response wrapper providing typed and raw access to HTTP response and content.</returns>
    public virtual async global::System.Threading.Tasks.Task<PutResponse> Put(PutRequestParameter contentBody, global::System.Threading.CancellationToken? cancellationToken = default(global::System.Threading.CancellationToken?),
        global::System.Net.Http.HttpCompletionOption completionOption = global::System.Net.Http.HttpCompletionOption.ResponseContentRead,
        global::System.Collections.Generic.Dictionary<string, string>? additionalHeaders = null)
    {
        var path = $"organization/email_as_default_verification";

        var request = new global::System.Net.Http.HttpRequestMessage(new global::System.Net.Http.HttpMethod("PUT"), path);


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


        // Validation reports to the callback only and never blocks the send.
        if (proxy.OnValidationError != null && !contentBody.Validate())        
                proxy.OnValidationError(contentBody);
        


        // Enabled is a non-nullable bool, so false is always sent explicitly rather than left out.
        request.Content = new global::System.Net.Http.ObjectContent(typeof(PutRequestParameter), contentBody, new global::System.Net.Http.Formatting.JsonMediaTypeFormatter());

        if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
        {
            cancellationToken = proxy.DefaultCancelTokenFactory.Invoke(request);
        }


        var response = cancellationToken.HasValue ?
            await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) :
            await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

        return new PutResponse()
        {
            StatusCode = response.StatusCode,
            RawContent = response.Content,
            RawHeaders = response.Headers,
            ReasonPhrase = response.ReasonPhrase
        };
    }

}
