/*
 * Carries no typed content, so callers of the metadata POST use only the base Response members.
 */
using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Resources.Nest.DocumentById.Metadata.MetadataFieldName
{
    using System.Net.Http;
    using Melvimex.Communication.Api.Base;

    
    public class PostResponse : Melvimex.Communication.Api.Base.Response
    {
        
    }
}
