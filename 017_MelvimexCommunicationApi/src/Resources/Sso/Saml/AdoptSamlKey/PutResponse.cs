/*
 * Wraps the key adoption reply. A typed body is parsed and cached only for 404, as
 * PutNotFoundContent, and for 409, as PutConflictContent. Every other status, success included,
 * leaves Content null.
 */
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Sso.Saml.AdoptSamlKey
{
	public class PutResponse : Response
	{
		private ResponseContent _typedContent = null;
		
		public override ResponseContent Content
		{
			get
			{
				if(_typedContent != null)
				{
					return _typedContent;
				}
				
				switch(this.StatusCode)
				{
					case HttpStatusCode.NotFound:
						_typedContent = this.RawContent.ReadAsAsync<PutNotFoundContent>().ConfigureAwait(false).GetAwaiter().GetResult();
						break;
					case HttpStatusCode.Conflict:
						_typedContent = this.RawContent.ReadAsAsync<PutConflictContent>().ConfigureAwait(false).GetAwaiter().GetResult();
						break;
					default: break;
				};
				return _typedContent;
			}
		}
		
		
		/// <summary>
		/// Each accessor casts the same cached Content, so at most one is non-null: on a 404 reply
		/// ContentConflict is null, and on a 409 reply ContentNotFound is null.
		/// </summary>
		public virtual PutNotFoundContent ContentNotFound
		{
			get
			{
				return this.Content as PutNotFoundContent;
			}
		}
		
		public virtual PutConflictContent ContentConflict
		{
			get
			{
				return this.Content as PutConflictContent;
			}
		}
		
		
	}
}
