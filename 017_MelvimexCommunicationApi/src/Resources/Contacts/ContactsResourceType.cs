/*
 * Sends the authenticated GET for the contacts collection and exposes the nested contacts
 * resources. The constructor gives one shared ApiClient to every sub-resource, so the access
 * token, default cancellation factory and HTTP client set on that client apply to all of them. Get
 * builds an optional offset/limit query, requires a bearer token, adds the caller's headers, picks
 * a cancellation token and sends. It returns a GetResponse whose typed body is read later, on
 * demand.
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
using Melvimex.Communication.Api.Resources.Contacts.Autocomplete;
using Melvimex.Communication.Api.Resources.Contacts.EmailByAddress;
using Melvimex.Communication.Api.Resources.Contacts.Organization;
using Melvimex.Communication.Api.Resources.Contacts.Personal;
using Melvimex.Communication.Api.Resources.Contacts.Search;
namespace Melvimex.Communication.Api.Resources.Contacts
{
public class ContactsResourceType
{
	private readonly ApiClient proxy;

	internal ContactsResourceType(ApiClient proxy)
	{
		this.proxy = proxy;
		// Each sub-resource receives the same ApiClient reference, so later changes to its token
		// or settings affect every sub-resource.
		this.EmailByAddress = new EmailByAddressResourceType(proxy);
		this.Autocomplete = new AutocompleteResourceType(proxy);
		this.Personal = new PersonalResourceType(proxy);
		this.Organization = new OrganizationResourceType(proxy);
		this.Search = new SearchResourceType(proxy);
	}
	public string Url { get { return "contacts"; } }

	public EmailByAddressResourceType EmailByAddress { get; private set; }

	public AutocompleteResourceType Autocomplete { get; private set; }

	public PersonalResourceType Personal { get; private set; }

	public OrganizationResourceType Organization { get; private set; }

	public SearchResourceType Search { get; private set; }

	public virtual async Task<GetResponse> Get(long? offset, long? limit, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
	{
		string path = "contacts";
        
        // Generate query string
        string queryStringParameters = string.Empty;
        // A pair is appended only when its value is non-null and renders non-blank, and the &
        // separator is added only if an earlier pair exists. If GetAsString yields "20" for offset
        // and limit is null, the query is offset=20; with both set, offset comes first, as in
        // offset=20&limit=10.
        queryStringParameters += string.IsNullOrWhiteSpace(offset == null ? null : ApiClient.GetAsString(offset)) ? "" : (queryStringParameters.Any() ? "&" : "") + "offset=" + HttpUtility.UrlEncode(ApiClient.GetAsString(offset));
        queryStringParameters += string.IsNullOrWhiteSpace(limit == null ? null : ApiClient.GetAsString(limit)) ? "" : (queryStringParameters.Any() ? "&" : "") + "limit=" + HttpUtility.UrlEncode(ApiClient.GetAsString(limit));
        // With neither value set, the path stays "contacts" with no question mark.
        path = path + (queryStringParameters.Any() ? "?" + queryStringParameters : "");

        var request = new HttpRequestMessage(new HttpMethod("GET"), path);
		
		// The token check runs before anything is sent, so a missing or empty token fails with
		// InvalidOperationException and no request leaves the client.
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
            // These are added after Authorization; content headers such as Content-Type are not
            // accepted by request.Headers and make Add throw.
            foreach(KeyValuePair<string, string> additionalHeader in additionalHeaders)
            {
                request.Headers.Add(additionalHeader.Key, additionalHeader.Value);
            }
        }
        
        // A token passed by the caller wins; the factory is used only when none was passed, and it
        // receives the fully built request.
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

		// The body is not parsed here; GetResponse deserializes it the first time Content is read.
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
