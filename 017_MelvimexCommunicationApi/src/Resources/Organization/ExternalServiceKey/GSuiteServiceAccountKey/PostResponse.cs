/*
 * Typed result of the service account key Post; it adds nothing to Response.
 */
using System.Net.Http;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.ExternalServiceKey.GSuiteServiceAccountKey
{
	public class PostResponse: Response
	{
	}
}
