/*
 * Body of a 200 reply to the sign POST, holding the returned Document.
 */
namespace Melvimex.Communication.Sign.Resources.Document.Id.Sign;

using Api.Base;
using System.Net.Http;
using Melvimex.Communication.Sign.Models;

public class PostOKContent: ResponseContent
{
public Document Document { get; set; }

}
