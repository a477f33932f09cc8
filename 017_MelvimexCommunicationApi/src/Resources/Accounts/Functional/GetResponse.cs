/*
 * Reply to the functional account listing; Content reads the body as GetOKContent only when the
 * status is 200 and caches the parsed result.
 */
using System.Net;
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Accounts;
using Melvimex.Communication.Api.Enums;
using Newtonsoft.Json;



namespace Melvimex.Communication.Api.Resources.Accounts.Functional
{
	public class GetResponse : Response
	{
		/// <summary>
		/// Stays null for non-200 replies, so the property then returns null on every access.
		/// </summary>
		private ResponseContent _typedContent;

		public override ResponseContent Content
		{
			get
			{
				// Use the cached value if we have one...
				if (_typedContent != null)
				{
					return _typedContent;
				}


				switch (StatusCode)
				{
					case HttpStatusCode.OK:
						// Blocks the calling thread while the body is read and parsed.
						_typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
						break;
				}
		
				return _typedContent;
			}
		}
		
		public virtual GetOKContent ContentOK { get { return Content as GetOKContent; } }
	}
}
