/*
 * Wraps a push device deletion reply; no typed body, only base response fields.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Notifications.Push.DeviceByUuid
{
    public class DeleteResponse : Response
    {
    }
}
