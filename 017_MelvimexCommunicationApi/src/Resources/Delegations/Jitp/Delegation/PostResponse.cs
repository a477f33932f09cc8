/*
 * Bare reply to the token delegation POST: no typed body is parsed, so only the base Response
 * fields are filled.
 */
using System.Net.Http;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Delegations.Jitp.Delegation
{
	public class PostResponse : Response
	{
	}
}
