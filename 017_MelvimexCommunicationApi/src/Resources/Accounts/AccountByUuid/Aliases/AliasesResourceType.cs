/*
 * Lists an account's email aliases with GET and adds one with POST through a shared ApiClient, and
 * exposes the per-address resource as EmailByAddress. Both methods check and insert the account
 * id, attach the client's bearer token, copy caller headers, pick a cancellation token and return
 * the status, raw content, headers and reason phrase without raising for error statuses. Post also
 * passes its body through the client's optional validation hook and serializes it as JSON.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net;
using System.Threading;
using System.Net.Http;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.Aliases
{
    public class AliasesResourceType
    {
        private readonly ApiClient proxy;

		internal AliasesResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            // The child resource gets the same client, so a token or handler set on it also
            // applies to requests under aliases/{email_address}.
            EmailByAddress = new global::Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.Aliases.EmailByAddress.EmailByAddressResourceType(proxy);
        }

		/// <summary>
/// The URL encoded uri for this resource
/// </summary>
public string Url
{
    get
    {
        // Unfilled template; Get and Post build their paths from their own copy of this literal.
        return "accounts/{account_uuid}/aliases";
    }
}

    public global::Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.Aliases.EmailByAddress.EmailByAddressResourceType EmailByAddress{ get; private set;}
        

/// <summary>
/// Example: accountUuid "abc" gives the relative path "accounts/abc/aliases"; a null, empty or
/// whitespace id throws ArgumentException before the token is checked.
/// </summary>
public virtual async Task<GetResponse> Get(string accountUuid, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
{    
    //Build Url
    var sUrl = "accounts/{account_uuid}/aliases";

	if (string.IsNullOrWhiteSpace(accountUuid?.ToString())) {
	   throw new System.ArgumentException("Uri parameter accountUuid cannot be null or empty!");
	}
				sUrl = sUrl.Replace("{account_uuid}", accountUuid.ToString());
	   
	//Build request
    var request = new HttpRequestMessage(new HttpMethod("GET"), sUrl);
       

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

	//Get default cancellation token, if none and factory is set, get cancellation token from factory
	if (!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory != null)
		cancellationToken = this.proxy.DefaultCancelTokenFactory(request);

	//Send request to server
    HttpResponseMessage rsp;

	// When no token was passed, the client's factory, if there is one, supplies a token from the
	// finished request; with neither, the send can't be cancelled.
	if (cancellationToken == null) {
		rsp = await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(this.proxy.ConfigAwait);
	} else {
		rsp = await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(this.proxy.ConfigAwait);
	}

	
	
    
// GetResponse deserializes the items list only when Content is first read and the status is 200
// OK.
return new GetResponse {
        StatusCode = rsp.StatusCode,
        RawContent = rsp.Content,
        RawHeaders = rsp.Headers,
        ReasonPhrase = rsp.ReasonPhrase
};



}


public virtual async Task<PostResponse> Post(string accountUuid,PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
{    
    //Build Url
    var sUrl = "accounts/{account_uuid}/aliases";

	if (string.IsNullOrWhiteSpace(accountUuid?.ToString())) {
	   throw new System.ArgumentException("Uri parameter accountUuid cannot be null or empty!");
	}
				sUrl = sUrl.Replace("{account_uuid}", accountUuid.ToString());
	   
	//Build request
    var request = new HttpRequestMessage(new HttpMethod("POST"), sUrl);
       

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

// An invalid body makes the hook fire but does not stop the send; Validate is skipped when no
// handler is set, and with a handler set a null body throws NullReferenceException.
if (this.proxy.OnValidationError != null && !contentBody.Validate())
    this.proxy.OnValidationError(contentBody);
// The body is attached before the cancellation factory is called, so a factory sees the request
// with its content.
request.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new JsonMediaTypeFormatter());        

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

	
	
    
// A 409 Conflict reply is returned like any other status; PostResponse exposes its body as
// PostConflictContent.
return new PostResponse {
        StatusCode = rsp.StatusCode,
        RawContent = rsp.Content,
        RawHeaders = rsp.Headers,
        ReasonPhrase = rsp.ReasonPhrase
};



}


}
}
