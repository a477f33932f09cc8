namespace Melvimex.Communication.Api.Resources.Sso.Topicus
{
    using Newtonsoft.Json;
    using Base;
    
    /// <summary>
	/// Response of POST Validate
	/// </summary>
	public class PostResponse:Response
    {
    }
}
