/*
 * Wraps the GET reply for one Medvrij enabled service and, when the status is 200, turns the body
 * into this namespace's GetOKContent the first time Content is read.
 */
using System.Net.Http;

namespace Melvimex.Communication.Api.Resources.ConnectedServices.Organization.MedvrijEnabledServices.MedvrijEnabledServiceId
{
	public class GetResponse : Melvimex.Communication.Api.Base.Response
	{
		private Melvimex.Communication.Api.Base.ResponseContent _typedContent;

		public override Melvimex.Communication.Api.Base.ResponseContent Content { 
			get
			{
				if (_typedContent != null)
				{
					// The cached object prevents a second read and parse of the body.
					return _typedContent;
				}
				switch(this.StatusCode)
				{
					case System.Net.HttpStatusCode.OK: {
						// Synchronous wait on the asynchronous read, so it holds the calling
						// thread until the JSON is parsed.
						_typedContent = this.RawContent.ReadAsAsync<Melvimex.Communication.Api.Resources.ConnectedServices.Organization.MedvrijEnabledServices.MedvrijEnabledServiceId.GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
						break;
					}
				}
				// Non-200 replies give null, and the status is checked again on every read.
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
