/*
 * Adds nothing to Response, so a POST reply offers only the base members.
 */
using Melvimex.Communication.Api.Base;
using System.Net.Http;
namespace Melvimex.Communication.Api.Resources.Organization.Gateways.Smart.Notifications {
public class PostResponse : Response {
}}
