using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Functions.FunctionByUuid.Members
{
	/// <summary>
    /// The resonse of &lt;see cref="MembersResourceType.Post"/&gt;.
	/// </summary>
	public class PostResponse : Response
	{
	}

}
