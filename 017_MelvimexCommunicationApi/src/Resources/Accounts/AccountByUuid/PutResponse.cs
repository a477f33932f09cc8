/*
 * Typed reply for an account edit; Content parses the body as PutOKContent for status 200 and
 * returns null for any other status.
 */
using System.Net;
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Accounts.AccountByUuid;
using Melvimex.Communication.Api.Enums;
using Newtonsoft.Json;



namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid
{
	public class PutResponse : Response
	{
		/// <summary>
		/// Filled only after a 200 body is parsed; for other statuses it stays null and each access
		/// repeats the status check.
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
						// Blocks until the body has been read and parsed.
						_typedContent = RawContent.ReadAsAsync<PutOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
						break;
				}
		
				return _typedContent;
			}
		}
		
		/// <summary>
		/// Null for any reply other than 200.
		/// </summary>
		public virtual PutOKContent ContentOK { get { return Content as PutOKContent; } }
	}
}
