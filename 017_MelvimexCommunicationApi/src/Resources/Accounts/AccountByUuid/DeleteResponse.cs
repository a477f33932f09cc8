/*
 * Reply for deleting an account; it adds no members, exposing only what Response provides.
 */
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Accounts.AccountByUuid;
using Melvimex.Communication.Api.Enums;
using Newtonsoft.Json;



namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid
{
	public class DeleteResponse : Response
	{
	}
}
