/*
 * Result of reading one metadata field, with only the base response fields.
 */
namespace Melvimex.Communication.Api.Resources.Nest.DocumentById.Metadata.MetadataFieldName
{
    public class GetResponse : Melvimex.Communication.Api.Base.Response
    {
    }
}
