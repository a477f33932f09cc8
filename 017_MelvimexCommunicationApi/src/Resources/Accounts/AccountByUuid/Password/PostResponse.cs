/*
 * Password Post fills its inherited status, reason phrase, headers and content.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.Password
{
	public class PostResponse : Base.Response
	{
	}
}
