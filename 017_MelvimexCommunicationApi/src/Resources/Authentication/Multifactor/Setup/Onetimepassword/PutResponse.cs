using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Onetimepassword
{
    #region Usings

    #endregion

    /// <summary>
    /// Response of OnetimepasswordResourceType.Put
    /// </summary>
    public class PutResponse : Response
    {
    }
}
