/*
 * Empty typed body for a 200 reply from the backup-code content download; it declares no
 * properties of its own.
 */
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Runtime.CompilerServices;
using System.Web;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Authentication
    .Multifactor.Backupcodes.Download.Content
{
    public class GetOKContent : ResponseContent
    {
    }
}
