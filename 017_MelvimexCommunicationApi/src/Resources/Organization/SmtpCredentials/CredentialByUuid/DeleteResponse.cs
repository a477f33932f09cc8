/*
 * Typed result of deleting one SMTP credential; it adds nothing to Response, so the content stays
 * raw.
 */
#pragma warning disable

using Newtonsoft.Json;
using System.Net.Http;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.SmtpCredentials.CredentialByUuid
{
    public class DeleteResponse : Melvimex.Communication.Api.Base.Response
    {
    }

}
