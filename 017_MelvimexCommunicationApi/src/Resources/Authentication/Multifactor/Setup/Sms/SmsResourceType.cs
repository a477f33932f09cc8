/*
 * Sends GET, POST and PUT requests to the SMS setup path with the bearer token held by the shared
 * ApiClient, and returns unparsed replies wrapped in the matching response types. None of the
 * methods takes a query parameter. POST and PUT differ only in body and result type, and both
 * report invalid bodies to the client's OnValidationError callback before sending.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Sms
{
	public class SmsResourceType
	{
		private readonly ApiClient proxy;
		internal SmsResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}

		/// <summary>
		/// Kept equal to the literal requestUrl in each method below; the methods do not read it.
		/// </summary>
		public string Url { get { return "authentication/multifactor/setup/sms"; } }

		/// <summary>
		/// No try/catch surrounds the send, so a cancelled token or a transport failure reaches the
		/// caller as the exception from SendAsync rather than as a response object.
		/// </summary>
		public virtual async Task<Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Sms.GetResponse> Get( System.Threading.CancellationToken? cancellationToken = default( System.Threading.CancellationToken? ), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null )
		{
			string requestUrl = "authentication/multifactor/setup/sms";
			var method = new HttpMethod( "GET" );
			var requestMessage = new HttpRequestMessage( method, requestUrl );

			// Nothing is sent without a token: a null or empty OAuthAccessToken throws before any
			// other header is added.
			if ( !String.IsNullOrEmpty( proxy.OAuthAccessToken ) )
			{
				requestMessage.Headers.Add( "Authorization", "Bearer " + proxy.OAuthAccessToken );
			}
			else
			{
				throw new InvalidOperationException( "This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)" );
			}

			HttpResponseMessage response;
			// Caller headers go in after Authorization. A duplicate or a header not allowed on
			// requests makes Headers.Add throw, leaving the call unsent.
			if ( additionalHeaders != null )
			{
				foreach ( var kv in additionalHeaders )
				{
					requestMessage.Headers.Add( kv.Key, kv.Value );
				}
			}

			// The factory is consulted only when the caller passed no token, and it receives the
			// finished request so it can base the token on it.
			if ( !cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null )
			{
				cancellationToken = proxy.DefaultCancelTokenFactory( requestMessage );
			}
			if ( cancellationToken.HasValue )
				response = await proxy.Client.SendAsync( requestMessage, completionOption, cancellationToken.Value ).ConfigureAwait( proxy.ConfigAwait );
			else
				response = await proxy.Client.SendAsync( requestMessage, completionOption ).ConfigureAwait( proxy.ConfigAwait );

			// No body is read here. Status, content, headers and reason phrase are copied so that
			// Content on GetResponse can parse a 200 later.
			var result = new Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Sms.GetResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
			return result;
		}

		/// <summary>
		/// Post serializes PostRequestParameter. With a callback set, a phone number that fails its
		/// validator triggers OnValidationError before the body is attached.
		/// </summary>
		public virtual async Task<Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Sms.PostResponse> Post( Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Sms.PostRequestParameter contentBody, System.Threading.CancellationToken? cancellationToken = default( System.Threading.CancellationToken? ), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null )
		{
			string requestUrl = "authentication/multifactor/setup/sms";
			var method = new HttpMethod( "POST" );
			var requestMessage = new HttpRequestMessage( method, requestUrl );

			if ( !String.IsNullOrEmpty( proxy.OAuthAccessToken ) )
			{
				requestMessage.Headers.Add( "Authorization", "Bearer " + proxy.OAuthAccessToken );
			}
			else
			{
				throw new InvalidOperationException( "This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)" );
			}

			HttpResponseMessage response;
			if ( additionalHeaders != null ) 
			{
				foreach ( var kv in additionalHeaders )
				{
					requestMessage.Headers.Add( kv.Key, kv.Value);
				}
			}
			// The callback is informational: once it returns, execution continues to attach and
			// send the same body.
			if ( proxy.OnValidationError != null && !contentBody.Validate() )
			{
				proxy.OnValidationError( contentBody );
			}
			// Attached after validation and before the cancellation factory runs, so the factory
			// sees the body too.
			requestMessage.Content = new ObjectContent( typeof( Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Sms.PostRequestParameter ), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter() );

			if ( !cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null )
			{
				cancellationToken = proxy.DefaultCancelTokenFactory( requestMessage );
			}
			if ( cancellationToken.HasValue )
				response = await proxy.Client.SendAsync( requestMessage, completionOption, cancellationToken.Value ).ConfigureAwait( proxy.ConfigAwait );
			else
				response = await proxy.Client.SendAsync( requestMessage, completionOption ).ConfigureAwait( proxy.ConfigAwait );

			var result = new Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Sms.PostResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
			return result;
		}

		/// <summary>
		/// Put also requires authcode to pass validation; as in Post, a failure only notifies
		/// OnValidationError.
		/// </summary>
		public virtual async Task<Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Sms.PutResponse> Put( Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Sms.PutRequestParameter contentBody, System.Threading.CancellationToken? cancellationToken = default( System.Threading.CancellationToken? ), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null )
		{
			string requestUrl = "authentication/multifactor/setup/sms";
			var method = new HttpMethod( "PUT" );
			var requestMessage = new HttpRequestMessage( method, requestUrl );

			if ( !String.IsNullOrEmpty( proxy.OAuthAccessToken ) )
			{
				requestMessage.Headers.Add( "Authorization", "Bearer " + proxy.OAuthAccessToken );
			}
			else
			{
				throw new InvalidOperationException( "This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)" );
			}

			HttpResponseMessage response;
			if ( additionalHeaders != null ) 
			{
				foreach ( var kv in additionalHeaders )
				{
					requestMessage.Headers.Add( kv.Key, kv.Value);
				}
			}
			if ( proxy.OnValidationError != null && !contentBody.Validate() )
			{
				proxy.OnValidationError( contentBody );
			}
			requestMessage.Content = new ObjectContent( typeof( Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Sms.PutRequestParameter ), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter() );

			if ( !cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null )
			{
				cancellationToken = proxy.DefaultCancelTokenFactory( requestMessage );
			}
			if ( cancellationToken.HasValue )
				response = await proxy.Client.SendAsync( requestMessage, completionOption, cancellationToken.Value ).ConfigureAwait( proxy.ConfigAwait );
			else
				response = await proxy.Client.SendAsync( requestMessage, completionOption ).ConfigureAwait( proxy.ConfigAwait );

			// PutResponse adds no typed content, so callers read the status or RawContent from the
			// base members.
			var result = new Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Sms.PutResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
			return result;
		}
	}
}
