using Melvimex.Communication.Api.Resources.Organization.DomainOwnership.DomainByName;

namespace Melvimex.Communication.Api.Resources.Organization.DomainOwnership;

/// <summary>
/// Lists, claims and verifies organization domains, and exposes the per-name resource for a single
/// domain.
/// </summary>
public class DomainOwnershipResourceType
{
    private readonly ApiClient proxy;

    public DomainByNameResourceType DomainByName { get; private set; }

    internal DomainOwnershipResourceType(ApiClient proxy)
    {
        this.proxy = proxy;
        // The nested resource shares this client and so the same token and settings.
        this.DomainByName = new DomainByNameResourceType(proxy);
    }


    /// <summary>
    ///     Target Url for this Request
    /// </summary>
    public string Url => $"organization/domain_ownership";


    /// <summary>
    ///     Get organization domains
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
        var path = $"organization/domain_ownership";

        var request = new global::System.Net.Http.HttpRequestMessage(new global::System.Net.Http.HttpMethod("GET"), path);


        // Every call needs a non-empty token and throws before sending otherwise.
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



        // The factory is asked only when the caller passes no token at all.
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
    ///     Add a domain to the organization.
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
        var path = $"organization/domain_ownership";

        // POST claims a new domain; a bad domain comes back as 400 with a typed error.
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


        // The domain pattern is only reported through the callback; a non-matching domain is still
        // sent and left for the server to reject.
        if (proxy.OnValidationError != null && !contentBody.Validate())        
                proxy.OnValidationError(contentBody);
        


        // The alias enum goes through the tolerant string converter on its property, so it is
        // written as a string.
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

    /// <summary>
    ///     Verify a claimed domain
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
        var path = $"organization/domain_ownership";

        // PUT verifies a domain already claimed, using the token from the claim step.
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


        // A failed token format check only triggers the callback, and the request is still sent.
        if (proxy.OnValidationError != null && !contentBody.Validate())        
                proxy.OnValidationError(contentBody);
        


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
