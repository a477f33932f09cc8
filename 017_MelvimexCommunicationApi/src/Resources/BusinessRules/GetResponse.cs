/*
 * Wraps a business_rules GET reply and turns its raw body into a GetOKContent on first read of
 * Content. Only a 200 status is parsed. ContentOK gives the same object already cast.
 */
using System.Net.Http;

namespace Melvimex.Communication.Api.Resources.BusinessRules
{
	public class GetResponse : Melvimex.Communication.Api.Base.Response
	{
		private Melvimex.Communication.Api.Base.ResponseContent _typedContent;

		public override Melvimex.Communication.Api.Base.ResponseContent Content { 
			get
			{
				// A non-null result is cached, so the body is read and deserialized at most once.
				if (_typedContent != null)
				{
					return _typedContent;
				}
				switch(this.StatusCode)
				{
					case System.Net.HttpStatusCode.OK: {
						// Blocks the calling thread until the body has been read and deserialized
						// from JSON.
						_typedContent = this.RawContent.ReadAsAsync<Melvimex.Communication.Api.Resources.BusinessRules.GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
						break;
					}
				}
				// Any status other than 200 returns null, and such a status is checked again on
				// every read.
				return _typedContent;
			}
		}
		public virtual GetOKContent ContentOK
		{
			get
			{
				// The as cast yields null for any status other than 200 instead of throwing.
				return Content as GetOKContent;
			}
		}
		public GetResponse():base() {
		}

		

	}
}
