/*
 * Reads and posts to one conversation starter addressed by its identifier in the URL path. Both
 * methods put the identifier into the route template, attach the bearer token or throw before
 * sending, add any caller headers, and take a cancellation token from the argument or the client's
 * default factory. Post runs the body's Validate only when the client has an OnValidationError
 * callback, and unless that callback throws, it still serializes the body as JSON and sends it.
 * Get returns a response whose typed body is parsed lazily; Post returns a response with only the
 * raw status, headers and content.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace Melvimex.Communication.Api.Resources.ConversationStarters.ConversationStarterUuid
{
public class ConversationStarterUuidResourceType
{
	private readonly ApiClient proxy;

	internal ConversationStarterUuidResourceType(ApiClient proxy)
	{
		this.proxy = proxy;
	}
	public string Url { get { return "conversation_starters/{conversation_starter_uuid}"; } }

	public virtual async Task<GetResponse> Get(string conversationStarterUuid, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
	{
		string path = "conversation_starters/{conversation_starter_uuid}";
        // Whitespace-only identifiers are rejected along with null and empty ones, and the
        // ArgumentException is raised before any request is built.
        if (string.IsNullOrWhiteSpace(conversationStarterUuid?.ToString())) throw new ArgumentException("Uri parameter conversationStarterUuid cannot be null or empty!");
		// The identifier is placed into the template exactly as given, without URL encoding.
		path = path.Replace("{conversation_starter_uuid}", conversationStarterUuid.ToString());

		var request = new HttpRequestMessage(new HttpMethod("GET"), path);
		
		// This check comes after the path step, so a bad identifier is reported before a missing
		// token.
		if (!string.IsNullOrEmpty(this.proxy.OAuthAccessToken))
		{
			request.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken);
		}
		else
		{
		    throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
		}

		HttpResponseMessage result;

        // Add additional headers if any
        if(additionalHeaders != null)
        {
            foreach(KeyValuePair<string, string> additionalHeader in additionalHeaders)
            {
                request.Headers.Add(additionalHeader.Key, additionalHeader.Value);
            }
        }
        
        if(cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
        {
            cancellationToken = proxy.DefaultCancelTokenFactory.Invoke(request);
        }

		if (cancellationToken != null)
		{
		    result = await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(this.proxy.ConfigAwait);
		}
		else
		{
		    result = await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(this.proxy.ConfigAwait);
		}

		return new GetResponse
		{
            StatusCode = result.StatusCode,
            RawContent = result.Content,
            RawHeaders = result.Headers,
            ReasonPhrase = result.ReasonPhrase
        };
    }
	public virtual async Task<PostResponse> Post(string conversationStarterUuid, PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
	{
		string path = "conversation_starters/{conversation_starter_uuid}";
        // Post applies the same identifier rule as Get, so both fail identically on a blank
        // identifier.
        if (string.IsNullOrWhiteSpace(conversationStarterUuid?.ToString())) throw new ArgumentException("Uri parameter conversationStarterUuid cannot be null or empty!");
		path = path.Replace("{conversation_starter_uuid}", conversationStarterUuid.ToString());

		var request = new HttpRequestMessage(new HttpMethod("POST"), path);
		
		if (!string.IsNullOrEmpty(this.proxy.OAuthAccessToken))
		{
			request.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken);
		}
		else
		{
		    throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
		}

		HttpResponseMessage result;

        // Add additional headers if any
        if(additionalHeaders != null)
        {
            foreach(KeyValuePair<string, string> additionalHeader in additionalHeaders)
            {
                request.Headers.Add(additionalHeader.Key, additionalHeader.Value);
            }
        }

        // Because of short-circuit order, Validate runs only when a callback is registered. A null
        // body with a callback set throws NullReferenceException here, and an invalid body is
        // reported but still sent.
        if (this.proxy.OnValidationError != null && !contentBody.Validate())
        {
            this.proxy.OnValidationError(contentBody);
        }

		// The body is serialized through a new JsonMediaTypeFormatter with default settings, which
		// uses Json.NET, so properties marked NullValueHandling.Ignore are left out when null.
		request.Content = new ObjectContent<PostRequestParameter>(contentBody,new JsonMediaTypeFormatter());
        
        // The content is assigned before the factory runs, so a default token factory sees the
        // complete request, body included.
        if(cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
        {
            cancellationToken = proxy.DefaultCancelTokenFactory.Invoke(request);
        }

		if (cancellationToken != null)
		{
		    result = await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(this.proxy.ConfigAwait);
		}
		else
		{
		    result = await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(this.proxy.ConfigAwait);
		}

		// No typed body is parsed for Post; only the status, headers, reason and raw content are
		// carried over.
		return new PostResponse
		{
            StatusCode = result.StatusCode,
            RawContent = result.Content,
            RawHeaders = result.Headers,
            ReasonPhrase = result.ReasonPhrase
        };
    }
}
}
