/*
 * Result of SignedResourceType.Get. It adds no typed content, so the body is read from RawContent.
 */
namespace Melvimex.Communication.Sign.Resources.Document.Id.Signed;

using Api.Base;
using System.Net.Http;

public class GetResponse: Response
{
}
