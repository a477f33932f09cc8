/*
 * Typed result of the exempted-domains Delete call; it adds nothing to Response.
 */
using System.Net.Http;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.ExemptedDomains
{
	public class DeleteResponse: Response
	{
	}
}
