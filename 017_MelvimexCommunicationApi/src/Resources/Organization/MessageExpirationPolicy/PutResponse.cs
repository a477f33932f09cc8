/*
 * Wraps the message expiration policy PUT reply. On the first read of Content, a 200 OK body is
 * parsed as PutOKContent and cached; any other status leaves Content and ContentOK null.
 */
using Melvimex.Communication.Api.Base;
using System.Net.Http;
using System.Net;
namespace Melvimex.Communication.Api.Resources.Organization.MessageExpirationPolicy {
public class PutResponse : Response {
	private ResponseContent _typedContent;
	public override ResponseContent Content {
		get {
			if (_typedContent != null) {
				return _typedContent;
			}
			switch(StatusCode) {
				case HttpStatusCode.OK:
					// Blocks on the async read, and the cached result means the stream is read
					// once.
					_typedContent = RawContent.ReadAsAsync<PutOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
					break;
				}
			return _typedContent;
		}
	}

	public virtual PutOKContent ContentOK { get { return this.Content as PutOKContent; } }
}}
