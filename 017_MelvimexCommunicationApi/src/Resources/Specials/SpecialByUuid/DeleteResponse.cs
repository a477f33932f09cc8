/*
 * Result of deleting one special; it defines no typed body beyond the base Response.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Specials.SpecialByUuid
{
	public class DeleteResponse : Response
	{
		
		
	}
}
