/*
 * Adds nothing to Response, so a logo DELETE reply offers only the base members.
 */
using Melvimex.Communication.Api.Base;
using System.Net.Http;
namespace Melvimex.Communication.Api.Resources.Organization.Logo {
public class DeleteResponse : Response {
}}
