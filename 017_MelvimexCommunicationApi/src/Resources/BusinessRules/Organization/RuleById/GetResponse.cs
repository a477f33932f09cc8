/*
 * Wraps the reply for one business rule and parses its body into this namespace's GetOKContent,
 * only for status 200, the first time Content is read. ContentOK returns that result already cast.
 */
using System.Net.Http;

namespace Melvimex.Communication.Api.Resources.BusinessRules.Organization.RuleById
{
	public class GetResponse : Melvimex.Communication.Api.Base.Response
	{
		private Melvimex.Communication.Api.Base.ResponseContent _typedContent;

		public override Melvimex.Communication.Api.Base.ResponseContent Content { 
			get
			{
				if (_typedContent != null)
				{
					// A parsed result is kept, so the body is read and parsed once.
					return _typedContent;
				}
				switch(this.StatusCode)
				{
					case System.Net.HttpStatusCode.OK: {
						// Blocks until the body is read, then maps its JSON onto the single-rule
						// GetOKContent.
						_typedContent = this.RawContent.ReadAsAsync<Melvimex.Communication.Api.Resources.BusinessRules.Organization.RuleById.GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
						break;
					}
				}
				// Every status except 200 gives null, and that status is checked again on each
				// read.
				return _typedContent;
			}
		}
		public virtual GetOKContent ContentOK
		{
			get
			{
				// Null for every status but 200, since as returns null instead of throwing.
				return Content as GetOKContent;
			}
		}
		public GetResponse():base() {
		}

		

	}
}
