/*
 * Result of IdResourceType.Delete. It adds nothing to the base Response.
 */
namespace Melvimex.Communication.Sign.Resources.Document.Id;

using Api.Base;
using System.Net.Http;

public class DeleteResponse : Response
{
}
