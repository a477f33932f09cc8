/*
 * Result of deleting a document version, with only the base response fields.
 */
namespace Melvimex.Communication.Api.Resources.Nest.DocumentById.VersionVersionId
{
    public class DeleteResponse : Melvimex.Communication.Api.Base.Response
    {
    }
}
