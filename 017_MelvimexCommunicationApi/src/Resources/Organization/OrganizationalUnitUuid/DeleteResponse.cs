/*
 * Gives the organizational-unit delete call its own result type; it adds nothing, so status,
 * headers and raw body come from Response.
 */
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.ResourceExtensions;
using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid
{
    public class DeleteResponse : Response
    {
    }
} // Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid
