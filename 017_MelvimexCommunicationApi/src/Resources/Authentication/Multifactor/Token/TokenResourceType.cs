/*
 * Reads and posts the multifactor token through the shared ApiClient. Get sends a bodiless
 * request, and Post sends a PostRequestParameter as JSON. Both attach the client's bearer token
 * first or throw InvalidOperationException, and replies are wrapped unread in this namespace's
 * response types.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.Token
{
	public class TokenResourceType
	{
		private readonly ApiClient proxy;
		internal TokenResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}

		public string Url { get { return "authentication/multifactor/token"; } }

		/// <summary>
		/// Uses the same send path as the setup resources: no query string, then caller headers,
		/// then an optional token from the caller or the factory.
		/// </summary>
		public virtual async Task<Melvimex.Communication.Api.Resources.Authentication.Multifactor.Token.GetResponse> Get( System.Threading.CancellationToken? cancellationToken = default( System.Threading.CancellationToken? ), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null )
		{
			string requestUrl = "authentication/multifactor/token";
			var method = new HttpMethod( "GET" );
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
					requestMessage.Headers.Add( kv.Key, kv.Value );
				}
			}

			// Leaving cancellationToken null is what lets DefaultCancelTokenFactory supply one;
			// passing CancellationToken.None counts as a value and bypasses the factory.
			if ( !cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null )
			{
				cancellationToken = proxy.DefaultCancelTokenFactory( requestMessage );
			}
			// The client's ConfigAwait flag decides whether the rest of the method resumes on the
			// captured context.
			if ( cancellationToken.HasValue )
				response = await proxy.Client.SendAsync( requestMessage, completionOption, cancellationToken.Value ).ConfigureAwait( proxy.ConfigAwait );
			else
				response = await proxy.Client.SendAsync( requestMessage, completionOption ).ConfigureAwait( proxy.ConfigAwait );

			var result = new Melvimex.Communication.Api.Resources.Authentication.Multifactor.Token.GetResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
			return result;
		}

		/// <summary>
		/// Post needs a non-empty OAuthAccessToken just as Get does, and its body is serialized by
		/// JsonMediaTypeFormatter.
		/// </summary>
		public virtual async Task<Melvimex.Communication.Api.Resources.Authentication.Multifactor.Token.PostResponse> Post( Melvimex.Communication.Api.Resources.Authentication.Multifactor.Token.PostRequestParameter contentBody, System.Threading.CancellationToken? cancellationToken = default( System.Threading.CancellationToken? ), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null )
		{
			string requestUrl = "authentication/multifactor/token";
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
			// Without an OnValidationError callback, && keeps Validate from ever being called.
			// With one, a failing body is reported and still sent.
			if ( proxy.OnValidationError != null && !contentBody.Validate() )
			{
				proxy.OnValidationError( contentBody );
			}
			requestMessage.Content = new ObjectContent( typeof( Melvimex.Communication.Api.Resources.Authentication.Multifactor.Token.PostRequestParameter ), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter() );

			if ( !cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null )
			{
				cancellationToken = proxy.DefaultCancelTokenFactory( requestMessage );
			}
			if ( cancellationToken.HasValue )
				response = await proxy.Client.SendAsync( requestMessage, completionOption, cancellationToken.Value ).ConfigureAwait( proxy.ConfigAwait );
			else
				response = await proxy.Client.SendAsync( requestMessage, completionOption ).ConfigureAwait( proxy.ConfigAwait );

			// PostResponse parses a 200 body into PostOKContent on first Content access; other
			// statuses leave Content null.
			var result = new Melvimex.Communication.Api.Resources.Authentication.Multifactor.Token.PostResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
			return result;
		}
	}
}
