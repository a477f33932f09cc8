/*
 * Result of reading a document version, with only the base response fields.
 */
namespace Melvimex.Communication.Api.Resources.Nest.DocumentById.VersionVersionId
{
    public class GetResponse : Melvimex.Communication.Api.Base.Response
    {
    }
}
