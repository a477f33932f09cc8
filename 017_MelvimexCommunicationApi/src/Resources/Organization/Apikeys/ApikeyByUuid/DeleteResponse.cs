using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.Apikeys.ApikeyByUuid
{
    /// <Summary>
    /// HTTP Response Messages for Delete
    /// </Summary>
    public class DeleteResponse: Response
    {    
    }
}
