using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Functions.FunctionByUuid.Members.MemberByUuid
{
	/// <summary>
    /// The resonse of &lt;see cref="MemberByUuidResourceType.Delete"/&gt;.
	/// </summary>
	public class DeleteResponse : Response
	{
	}

}
