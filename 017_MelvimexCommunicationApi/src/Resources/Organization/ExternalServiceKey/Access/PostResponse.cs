/*
 * Typed result of the access Post call; it adds nothing to Response.
 */
using System.Net.Http;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.ExternalServiceKey.Access
{
	public class PostResponse: Response
	{
	}
}
