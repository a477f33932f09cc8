/*
 * Bare reply to the discovery/account POST; only the base Response fields are filled and no typed
 * body is parsed.
 */
using System.Net.Http;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Discovery.Account
{
	public class PostResponse : Response
	{
	}
}
