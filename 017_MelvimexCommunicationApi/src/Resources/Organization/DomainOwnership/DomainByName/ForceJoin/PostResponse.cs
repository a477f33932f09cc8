/*
 * Result of the force_join POST call; it adds no members to Response.
 */
using System.Net.Http;
using System.Net.Http.Formatting;

using Melvimex.Communication.Api.Base;


namespace Melvimex.Communication.Api.Resources.Organization.DomainOwnership.DomainByName.ForceJoin
{
	public class PostResponse : Response
	{
	}
}
