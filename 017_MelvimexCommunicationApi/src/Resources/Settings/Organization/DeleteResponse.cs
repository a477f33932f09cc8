/*
 * Result of an organization-settings DELETE, carrying only the base Response fields with no typed
 * body.
 */
using Melvimex.Communication.Api.Base;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Models;



namespace Melvimex.Communication.Api.Resources.Settings.Organization
{
    public class DeleteResponse : Response
    {
    }
}
