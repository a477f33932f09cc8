using Newtonsoft.Json;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.FactorByUuid
{
    #region Usings

    #endregion

    /// <summary>
    /// Response of FactorByUuidResourceType.Delete
    /// </summary>
    public class DeleteResponse : Response
    {
    }
}
