/*
 * Adds nothing to Response, so the SMS setup PUT reply exposes only the base members.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Tools;

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Sms
{
	public class PutResponse : Response
	{
	}
}
