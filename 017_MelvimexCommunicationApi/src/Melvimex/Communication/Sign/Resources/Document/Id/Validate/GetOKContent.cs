/*
 * Typed content for a 200 reply from the validate GET, with no members of its own.
 */
namespace Melvimex.Communication.Sign.Resources.Document.Id.Validate;

using Api.Base;
using System.Net.Http;

public class GetOKContent: ResponseContent
{
}
