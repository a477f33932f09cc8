/*
 * Deletes or patches one email alias of an account, addressed by the account id and the alias
 * address in the path. Each method checks both values, account first, inserts the account id as
 * given and the address escaped, then attaches the client's bearer token and caller headers, picks
 * a cancellation token and sends with no body. The reply's status, raw content, headers and reason
 * phrase come back in a response type that adds no typed body.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net;
using System.Threading;
using System.Net.Http;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.Aliases.EmailByAddress
{
    public class EmailByAddressResourceType
    {
        /// <summary>
        /// Set once, by the parent aliases resource, which passes its own client.
        /// </summary>
        private readonly ApiClient proxy;

		internal EmailByAddressResourceType(ApiClient proxy)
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
        // Unfilled template; both methods repeat this literal and do not read it.
        return "accounts/{account_uuid}/aliases/{email_address}";
    }
}      

public virtual async Task<DeleteResponse> Delete(string accountUuid,string emailAddress, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
{    
    //Build Url
    var sUrl = "accounts/{account_uuid}/aliases/{email_address}";

	// The account id is checked and inserted before the address is looked at, so when both are
	// missing the error names accountUuid.
	if (string.IsNullOrWhiteSpace(accountUuid?.ToString())) {
	   throw new System.ArgumentException("Uri parameter accountUuid cannot be null or empty!");
	}
				sUrl = sUrl.Replace("{account_uuid}", accountUuid.ToString());

	if (string.IsNullOrWhiteSpace(emailAddress?.ToString())) {
	   throw new System.ArgumentException("Uri parameter emailAddress cannot be null or empty!");
	}
				// The address is escaped, so characters it may hold, such as '#', '?' or
				// '/', stay within its path segment.
				sUrl = sUrl.Replace("{email_address}", Uri.EscapeDataString(emailAddress.ToString()));
	   
	//Build request
    var request = new HttpRequestMessage(new HttpMethod("DELETE"), sUrl);
       

    // As in the aliases resource, only a null or empty token is refused, and caller headers are
    // added after Authorization.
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

	// No body is attached, so a cancellation factory sees only the URL and headers.
	if (cancellationToken == null) {
		rsp = await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(this.proxy.ConfigAwait);
	} else {
		rsp = await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(this.proxy.ConfigAwait);
	}

	
	
    
// Every returned status, error or not, comes back as data; DeleteResponse reads no typed body from
// it.
return new DeleteResponse {
        StatusCode = rsp.StatusCode,
        RawContent = rsp.Content,
        RawHeaders = rsp.Headers,
        ReasonPhrase = rsp.ReasonPhrase
};



}


/// <summary>
/// Patch takes no body parameter, so the PATCH goes out with no content; otherwise it repeats
/// Delete step for step, escaping of the address included.
/// </summary>
public virtual async Task<PatchResponse> Patch(string accountUuid,string emailAddress, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
{    
    //Build Url
    var sUrl = "accounts/{account_uuid}/aliases/{email_address}";

	if (string.IsNullOrWhiteSpace(accountUuid?.ToString())) {
	   throw new System.ArgumentException("Uri parameter accountUuid cannot be null or empty!");
	}
				sUrl = sUrl.Replace("{account_uuid}", accountUuid.ToString());

	if (string.IsNullOrWhiteSpace(emailAddress?.ToString())) {
	   throw new System.ArgumentException("Uri parameter emailAddress cannot be null or empty!");
	}
				// The address is escaped as in Delete.
				sUrl = sUrl.Replace("{email_address}", Uri.EscapeDataString(emailAddress.ToString()));
	   
	//Build request
    var request = new HttpRequestMessage(new HttpMethod("PATCH"), sUrl);
       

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

	if (cancellationToken == null) {
		rsp = await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(this.proxy.ConfigAwait);
	} else {
		rsp = await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(this.proxy.ConfigAwait);
	}

	
	
    
// PatchResponse leaves the body in RawContent for the caller to read.
return new PatchResponse {
        StatusCode = rsp.StatusCode,
        RawContent = rsp.Content,
        RawHeaders = rsp.Headers,
        ReasonPhrase = rsp.ReasonPhrase
};



}

}
}
