/*
 * Typed content for a 200 reply from the signing-order POST, with no members of its own.
 */
namespace Melvimex.Communication.Sign.Resources.SigningOrders.Orders;

using Api.Base;
using System.Net.Http;

public class PostOKContent: ResponseContent
{
}
