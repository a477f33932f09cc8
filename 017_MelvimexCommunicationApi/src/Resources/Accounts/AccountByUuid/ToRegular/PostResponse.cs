/*
 * Reply type for the ToRegular POST; it adds no members, so callers get only what Response itself
 * provides.
 */
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.ToRegular;
using Melvimex.Communication.Api.Enums;
using Newtonsoft.Json;



namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.ToRegular
{
	public class PostResponse : Response
	{
	}
}
