using Newtonsoft.Json;
namespace Melvimex.Communication.Api.Resources.Nest.DocumentById.Metadata.MetadataFieldName
{
    using System.Net.Http;
    using Melvimex.Communication.Api.Base;

}
