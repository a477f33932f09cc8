/*
 * Wraps a business_rules/organization GET reply and turns its body into this namespace's
 * GetOKContent when Content is first read. Only status 200 is parsed, and ContentOK returns that
 * result cast.
 */
using System.Net.Http;

namespace Melvimex.Communication.Api.Resources.BusinessRules.Organization
{
	public class GetResponse : Melvimex.Communication.Api.Base.Response
	{
		private Melvimex.Communication.Api.Base.ResponseContent _typedContent;

		public override Melvimex.Communication.Api.Base.ResponseContent Content { 
			get
			{
				// The parsed body is cached once it is non-null, so the HTTP content is read once.
				if (_typedContent != null)
				{
					return _typedContent;
				}
				switch(this.StatusCode)
				{
					case System.Net.HttpStatusCode.OK: {
						// This is a blocking read of the body, so it holds the calling thread
						// until the JSON has been read.
						_typedContent = this.RawContent.ReadAsAsync<Melvimex.Communication.Api.Resources.BusinessRules.Organization.GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
						break;
					}
				}
				// For any other status this stays null and is checked again on every read.
				return _typedContent;
			}
		}
		public virtual GetOKContent ContentOK
		{
			get
			{
				// Null unless the status was 200, because the as cast does not throw.
				return Content as GetOKContent;
			}
		}
		public GetResponse():base() {
		}

		

	}
}
