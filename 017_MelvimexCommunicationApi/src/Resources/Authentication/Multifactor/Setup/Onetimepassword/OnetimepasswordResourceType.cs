/*
 * Issues the one-time-password setup GET, POST and PUT calls through a shared ApiClient and wraps
 * each reply without reading its body. Each method builds the URL and attaches the client's bearer
 * token, or throws. It then adds caller headers, and for POST and PUT optionally validates and
 * attaches a JSON body. Finally it picks a cancellation token, sends, and copies status, content,
 * headers and reason phrase into a typed response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Onetimepassword
{
	public class OnetimepasswordResourceType
	{
		private readonly ApiClient proxy;
		internal OnetimepasswordResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}

		/// <summary>
		/// Same path as the literal in each method; editing one does not update the others.
		/// </summary>
		public string Url { get { return "authentication/multifactor/setup/onetimepassword"; } }

		public virtual async Task<Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Onetimepassword.GetResponse> Get( Melvimex.Communication.Api.Models.EFlavor flavor, System.Threading.CancellationToken? cancellationToken = default( System.Threading.CancellationToken? ), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null )
		{
			string requestUrl = "authentication/multifactor/setup/onetimepassword";

			{	// QUERY VALUES
				string separator, qs = string.Empty;
				// The tuple assigns separator as Item1 and yields the formatted pair as Item2;
				// since qs is still empty, separator is "" here. Example: if flavor's string form
				// is "x y", qs becomes "flavor=x+y" because UrlEncode turns the space into '+'. A
				// null or whitespace form appends nothing.
				qs += string.IsNullOrWhiteSpace( ApiClient.GetAsString( flavor ) ) ? "" : ( separator = ( qs.Any() ? "&" : "" ), $"{separator}flavor={System.Web.HttpUtility.UrlEncode( ApiClient.GetAsString( flavor ) )}" ).Item2;
				// Only a non-empty query adds '?', as in
				// authentication/multifactor/setup/onetimepassword?flavor=x+y; otherwise the bare
				// path is requested.
				requestUrl += qs.Any() ? $"?{qs}" : "";
			}
			var method = new HttpMethod( "GET" );
			var requestMessage = new HttpRequestMessage( method, requestUrl );

			// Checked before anything is sent: a null or empty token fails fast with
			// InvalidOperationException. A whitespace-only token passes and goes out as "Bearer "
			// plus that text.
			if ( !String.IsNullOrEmpty( proxy.OAuthAccessToken ) )
			{
				requestMessage.Headers.Add( "Authorization", "Bearer " + proxy.OAuthAccessToken );
			}
			else
			{
				throw new InvalidOperationException( "This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)" );
			}

			HttpResponseMessage response;
			// Headers.Add validates each caller header, so a content header such as Content-Type,
			// or a second Authorization value, throws instead of being sent.
			if ( additionalHeaders != null ) 
			{
				foreach ( var kv in additionalHeaders )
				{
					requestMessage.Headers.Add( kv.Key, kv.Value);
				}
			}

			// A token passed by the caller always wins; otherwise the client's factory, if set,
			// receives the fully built request and supplies the token for it.
			if ( !cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null )
			{
				cancellationToken = proxy.DefaultCancelTokenFactory( requestMessage );
			}
			if ( cancellationToken.HasValue )
				response = await proxy.Client.SendAsync( requestMessage, completionOption, cancellationToken.Value ).ConfigureAwait( proxy.ConfigAwait );
			else
				response = await proxy.Client.SendAsync( requestMessage, completionOption ).ConfigureAwait( proxy.ConfigAwait );

			// A non-success status is returned, not thrown; the body stays unread in RawContent
			// until the response's Content getter parses it.
			var result = new Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Onetimepassword.GetResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
			return result;
		}

		public virtual async Task<Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Onetimepassword.PostResponse> Post( Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Onetimepassword.PostRequestParameter contentBody, System.Threading.CancellationToken? cancellationToken = default( System.Threading.CancellationToken? ), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null )
		{
			string requestUrl = "authentication/multifactor/setup/onetimepassword";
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
			// Validate runs only when OnValidationError is set, and a failure does not stop the
			// call: unless the callback throws, the body is still sent. A null contentBody throws
			// here only when the callback is set.
			if ( proxy.OnValidationError != null && !contentBody.Validate() )
			{
				proxy.OnValidationError( contentBody );
			}
			// JsonMediaTypeFormatter serializes through Json.NET, so the JsonProperty names on the
			// parameter type become the wire field names.
			requestMessage.Content = new ObjectContent( typeof( Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Onetimepassword.PostRequestParameter ), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter() );

			if ( !cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null )
			{
				cancellationToken = proxy.DefaultCancelTokenFactory( requestMessage );
			}
			if ( cancellationToken.HasValue )
				response = await proxy.Client.SendAsync( requestMessage, completionOption, cancellationToken.Value ).ConfigureAwait( proxy.ConfigAwait );
			else
				response = await proxy.Client.SendAsync( requestMessage, completionOption ).ConfigureAwait( proxy.ConfigAwait );

			var result = new Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Onetimepassword.PostResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
			return result;
		}

		/// <summary>
		/// Mirrors Post step for step, with PutRequestParameter as the body and PutResponse as the
		/// result.
		/// </summary>
		public virtual async Task<Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Onetimepassword.PutResponse> Put( Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Onetimepassword.PutRequestParameter contentBody, System.Threading.CancellationToken? cancellationToken = default( System.Threading.CancellationToken? ), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null )
		{
			string requestUrl = "authentication/multifactor/setup/onetimepassword";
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
			requestMessage.Content = new ObjectContent( typeof( Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Onetimepassword.PutRequestParameter ), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter() );

			if ( !cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null )
			{
				cancellationToken = proxy.DefaultCancelTokenFactory( requestMessage );
			}
			if ( cancellationToken.HasValue )
				response = await proxy.Client.SendAsync( requestMessage, completionOption, cancellationToken.Value ).ConfigureAwait( proxy.ConfigAwait );
			else
				response = await proxy.Client.SendAsync( requestMessage, completionOption ).ConfigureAwait( proxy.ConfigAwait );

			var result = new Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Onetimepassword.PutResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
			return result;
		}
	}
}
