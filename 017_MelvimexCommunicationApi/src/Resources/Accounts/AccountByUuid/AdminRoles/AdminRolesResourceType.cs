/*
 * Sends GET, PUT and DELETE requests for the admin roles of one account through a shared ApiClient
 * and wraps each reply in a response object. Every method runs the same steps in order: check the
 * account id and put it into the path, create the request, attach the client's bearer token, copy
 * caller headers, serialize a JSON body where there is one, pick a cancellation token, send, and
 * copy status, raw content, headers and reason phrase into the result. An error status is not
 * turned into an exception here, so callers check StatusCode or the typed content.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net;
using System.Threading;
using System.Net.Http;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.AdminRoles
{
    public class AdminRolesResourceType
    {
        /// <summary>
        /// Shared client whose token, cancellation factory, validation handler and await flag are
        /// read on every call, so changes to it apply to later requests.
        /// </summary>
        private readonly ApiClient proxy;

		internal AdminRolesResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

		/// <summary>
/// The URL encoded uri for this resource
/// </summary>
public string Url
{
    get
    {
        // Returns the template with its placeholder unfilled; the methods below repeat this
        // literal and do not read the property, so a path change has to be made in both places.
        return "accounts/{account_uuid}/admin_roles";
    }
}      

public virtual async Task<GetResponse> Get(string accountUuid, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
{    
    //Build Url
    var sUrl = "accounts/{account_uuid}/admin_roles";

	// Null, empty and whitespace-only ids are all rejected before any request work, so this
	// ArgumentException comes before a missing-token error.
	if (string.IsNullOrWhiteSpace(accountUuid?.ToString())) {
	   throw new System.ArgumentException("Uri parameter accountUuid cannot be null or empty!");
	}
				// The id goes in as given: "abc" yields the relative path
				// "accounts/abc/admin_roles".
				sUrl = sUrl.Replace("{account_uuid}", accountUuid.ToString());
	   
	//Build request
    var request = new HttpRequestMessage(new HttpMethod("GET"), sUrl);
       

    // Only a null or empty token is refused; any other value, whitespace included, is sent as
    // "Bearer " followed by the token.
    if (!string.IsNullOrEmpty(this.proxy.OAuthAccessToken)) {
        request.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken);
    }
    else {
        throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
    }


	// Caller headers are added after Authorization; HttpRequestHeaders.Add throws for content
	// header names such as Content-Type, so those can't be supplied here.
	if (additionalHeaders != null) {
		foreach (var ah in additionalHeaders) {
		    request.Headers.Add(ah.Key, ah.Value);
		}
	}		

	//Get default cancellation token, if none and factory is set, get cancellation token from factory
	if (!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory != null)
		cancellationToken = this.proxy.DefaultCancelTokenFactory(request);

	//Send request to server
    HttpResponseMessage rsp;

	// The factory just above runs only when the caller passed no token, and it gets the finished
	// request; a null here means no token was passed and no factory is set.
	if (cancellationToken == null) {
		rsp = await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(this.proxy.ConfigAwait);
	} else {
		rsp = await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(this.proxy.ConfigAwait);
	}

	
	
    
// Exceptions from SendAsync propagate; every status that comes back, 4xx and 5xx included, is
// returned here as data.
return new GetResponse {
        StatusCode = rsp.StatusCode,
        RawContent = rsp.Content,
        RawHeaders = rsp.Headers,
        ReasonPhrase = rsp.ReasonPhrase
};



}


public virtual async Task<PutResponse> Put(string accountUuid,PutRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
{    
    //Build Url
    var sUrl = "accounts/{account_uuid}/admin_roles";

	if (string.IsNullOrWhiteSpace(accountUuid?.ToString())) {
	   throw new System.ArgumentException("Uri parameter accountUuid cannot be null or empty!");
	}
				sUrl = sUrl.Replace("{account_uuid}", accountUuid.ToString());
	   
	//Build request
    var request = new HttpRequestMessage(new HttpMethod("PUT"), sUrl);
       

    if (!string.IsNullOrEmpty(this.proxy.OAuthAccessToken)) {
        request.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken);
    }
    else {
        throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
    }


	if (additionalHeaders != null) {
		foreach (var ah in additionalHeaders) {
		    request.Headers.Add(ah.Key, ah.Value);
		}
	}		

// Validate runs only when a handler is set; an invalid body is reported to the handler and then
// sent anyway unless the handler throws, and with a handler set a null body throws
// NullReferenceException.
if (this.proxy.OnValidationError != null && !contentBody.Validate())
    this.proxy.OnValidationError(contentBody);
request.Content = new ObjectContent(typeof(PutRequestParameter), contentBody, new JsonMediaTypeFormatter());        

	//Get default cancellation token, if none and factory is set, get cancellation token from factory
	if (!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory != null)
		cancellationToken = this.proxy.DefaultCancelTokenFactory(request);

	//Send request to server
    HttpResponseMessage rsp;

	if (cancellationToken == null) {
		rsp = await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(this.proxy.ConfigAwait);
	} else {
		rsp = await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(this.proxy.ConfigAwait);
	}

	
	
    
return new PutResponse {
        StatusCode = rsp.StatusCode,
        RawContent = rsp.Content,
        RawHeaders = rsp.Headers,
        ReasonPhrase = rsp.ReasonPhrase
};



}


public virtual async Task<DeleteResponse> Delete(string accountUuid,DeleteRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
{    
    //Build Url
    var sUrl = "accounts/{account_uuid}/admin_roles";

	if (string.IsNullOrWhiteSpace(accountUuid?.ToString())) {
	   throw new System.ArgumentException("Uri parameter accountUuid cannot be null or empty!");
	}
				sUrl = sUrl.Replace("{account_uuid}", accountUuid.ToString());
	   
	//Build request
    var request = new HttpRequestMessage(new HttpMethod("DELETE"), sUrl);
       

    if (!string.IsNullOrEmpty(this.proxy.OAuthAccessToken)) {
        request.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken);
    }
    else {
        throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
    }


	if (additionalHeaders != null) {
		foreach (var ah in additionalHeaders) {
		    request.Headers.Add(ah.Key, ah.Value);
		}
	}		

if (this.proxy.OnValidationError != null && !contentBody.Validate())
    this.proxy.OnValidationError(contentBody);
request.Content = new ObjectContent(typeof(DeleteRequestParameter), contentBody, new JsonMediaTypeFormatter());        

	//Get default cancellation token, if none and factory is set, get cancellation token from factory
	if (!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory != null)
		cancellationToken = this.proxy.DefaultCancelTokenFactory(request);

	//Send request to server
    HttpResponseMessage rsp;

	if (cancellationToken == null) {
		rsp = await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(this.proxy.ConfigAwait);
	} else {
		rsp = await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(this.proxy.ConfigAwait);
	}

	
	
    
// DeleteResponse reads a DeleteOKContent body only when the status is 200 OK.
return new DeleteResponse {
        StatusCode = rsp.StatusCode,
        RawContent = rsp.Content,
        RawHeaders = rsp.Headers,
        ReasonPhrase = rsp.ReasonPhrase
};



}


}
}
