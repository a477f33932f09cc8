/*
 * Turns the raw GET reply into a typed body the first time Content is read. Only a 200 OK is
 * parsed as GetOKContent; any other status leaves Content null.
 */
using Melvimex.Communication.Api.Base;
using System.Net.Http;
using System.Net;
namespace Melvimex.Communication.Api.Resources.Organization.ExternalServiceKey.GSuiteServiceAccountKey {
public class GetResponse : Response {
	private ResponseContent _typedContent;
	public override ResponseContent Content {
		get {
			if (_typedContent != null) {
				return _typedContent;
			}
			switch(StatusCode) {
				case HttpStatusCode.OK:
					// Blocks on the async read, and the result is cached, so the content stream is
					// consumed only once.
					_typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
					break;
				}
			return _typedContent;
		}
	}

	public virtual GetOKContent ContentOK { get { return this.Content as GetOKContent; } }
}}
