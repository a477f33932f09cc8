/*
 * Declares no properties beyond those of ResponseContent.
 */
namespace Melvimex.Communication.Sign.Resources.Document.Id.Signed;

using Api.Base;
using System.Net.Http;

public class GetOKContent : ResponseContent
{
}
