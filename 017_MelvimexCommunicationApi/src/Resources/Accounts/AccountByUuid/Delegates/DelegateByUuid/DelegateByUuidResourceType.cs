/*
 * Removes one delegate from an account with a DELETE whose path carries both the account id and
 * the delegate id. It checks and inserts each id in turn, attaches the client's bearer token and
 * caller headers, picks a cancellation token and returns the reply's status, raw content, headers
 * and reason phrase, raising nothing for error statuses.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net;
using System.Threading;
using System.Net.Http;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.Delegates.DelegateByUuid
{
    public class DelegateByUuidResourceType
    {
        private readonly ApiClient proxy;

		internal DelegateByUuidResourceType(ApiClient proxy)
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
        return "accounts/{account_uuid}/delegates/{delegate_uuid}";
    }
}      

public virtual async Task<DeleteResponse> Delete(string accountUuid,string delegateUuid, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
{    
    //Build Url
    var sUrl = "accounts/{account_uuid}/delegates/{delegate_uuid}";

	if (string.IsNullOrWhiteSpace(accountUuid?.ToString())) {
	   throw new System.ArgumentException("Uri parameter accountUuid cannot be null or empty!");
	}
				sUrl = sUrl.Replace("{account_uuid}", accountUuid.ToString());

	// Checked only after the account id, so when both are missing the error names accountUuid.
	if (string.IsNullOrWhiteSpace(delegateUuid?.ToString())) {
	   throw new System.ArgumentException("Uri parameter delegateUuid cannot be null or empty!");
	}
				// Inserted as given: account "abc" and delegate "def" give
				// "accounts/abc/delegates/def".
				sUrl = sUrl.Replace("{delegate_uuid}", delegateUuid.ToString());
	   
	//Build request
    var request = new HttpRequestMessage(new HttpMethod("DELETE"), sUrl);
       

    // Only a null or empty token is refused, and only after both ids have passed.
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

	
	
    
// No body was sent and DeleteResponse adds no typed body, so the result carries only what the
// reply held.
return new DeleteResponse {
        StatusCode = rsp.StatusCode,
        RawContent = rsp.Content,
        RawHeaders = rsp.Headers,
        ReasonPhrase = rsp.ReasonPhrase
};



}


}
}
