/*
 * Adds nothing to Response, so callers see only the base class's members.
 */
using System.Net.Http;

using Newtonsoft.Json;

using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Addressbooks.AddressbookByUuid
{
    public class PostResponse : Response
    {
    }
}
