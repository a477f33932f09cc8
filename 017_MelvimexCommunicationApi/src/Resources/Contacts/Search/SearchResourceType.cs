/*
 * Sends the authenticated GET for contact search, with a search term and an optional limit as
 * query parameters. It follows the same sequence as the contacts listing: build the path, demand a
 * bearer token, add caller headers, choose a cancellation token and send. The raw response is
 * wrapped in a GetResponse that parses the body only when Content is read.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace Melvimex.Communication.Api.Resources.Contacts.Search
{
public class SearchResourceType
{
	private readonly ApiClient proxy;

	internal SearchResourceType(ApiClient proxy)
	{
		this.proxy = proxy;
	}
	public string Url { get { return "contacts/search"; } }

	public virtual async Task<GetResponse> Get(string term, long? limit, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
	{
		string path = "contacts/search";
        
        // Generate query string
        string queryStringParameters = string.Empty;
        // A null, empty or whitespace-only term is dropped rather than sent. Otherwise it passes
        // through HttpUtility.UrlEncode, which writes spaces as +, so a term with a space goes out
        // joined by a plus sign.
        queryStringParameters += string.IsNullOrWhiteSpace(term == null ? null : ApiClient.GetAsString(term)) ? "" : (queryStringParameters.Any() ? "&" : "") + "term=" + HttpUtility.UrlEncode(ApiClient.GetAsString(term));
        // The & is prepended only when the term was included, so with a blank term the query
        // starts directly with limit.
        queryStringParameters += string.IsNullOrWhiteSpace(limit == null ? null : ApiClient.GetAsString(limit)) ? "" : (queryStringParameters.Any() ? "&" : "") + "limit=" + HttpUtility.UrlEncode(ApiClient.GetAsString(limit));
        path = path + (queryStringParameters.Any() ? "?" + queryStringParameters : "");

        var request = new HttpRequestMessage(new HttpMethod("GET"), path);
		
		// A missing token throws only after the query has been built, and before any header or
		// network work.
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
        
        // The caller's token wins; otherwise the factory builds one from the finished request;
        // otherwise SendAsync runs with no token.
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
}
}
