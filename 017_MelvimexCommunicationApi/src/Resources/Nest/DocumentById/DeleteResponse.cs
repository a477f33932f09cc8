/*
 * Result of deleting a document, carrying only the base response fields.
 */
namespace Melvimex.Communication.Api.Resources.Nest.DocumentById
{
    public class DeleteResponse : Melvimex.Communication.Api.Base.Response
    {
    }
}
