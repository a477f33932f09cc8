/*
 * Result of the domain-email PATCH call; it adds no members to Response.
 */
using System.Net.Http;
using System.Net.Http.Formatting;

using Melvimex.Communication.Api.Base;


namespace Melvimex.Communication.Api.Resources.Organization.DomainEmail.DomainByName
{
	public class PatchResponse : Response
	{
	}
}
