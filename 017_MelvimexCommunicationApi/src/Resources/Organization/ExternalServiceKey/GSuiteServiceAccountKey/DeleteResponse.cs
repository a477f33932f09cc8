/*
 * Adds nothing to Response, so a DELETE reply offers only the base members.
 */
using Melvimex.Communication.Api.Base;
using System.Net.Http;
namespace Melvimex.Communication.Api.Resources.Organization.ExternalServiceKey.GSuiteServiceAccountKey {
public class DeleteResponse : Response {
}}
