/*
 * Result of reading a document's metadata, with only the base response fields.
 */
namespace Melvimex.Communication.Api.Resources.Nest.DocumentById.Metadata
{
    public class GetResponse : Melvimex.Communication.Api.Base.Response
    {
    }
}
