/*
 * Adds nothing to Response, so a logo POST reply offers only the base members.
 */
using Melvimex.Communication.Api.Base;
using System.Net.Http;
namespace Melvimex.Communication.Api.Resources.Organization.Logo {
public class PostResponse : Response {
}}
