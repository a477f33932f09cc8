/*
 * Groups the gateway notification endpoints under notifications/gateways. It holds the shared
 * ApiClient and exposes the Smart sub-resource, which sends the actual requests.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Notifications.Gateways
{
    public class GatewaysResourceType
    {
        private readonly ApiClient proxy;

        public Melvimex.Communication.Api.Resources.Notifications.Gateways.Smart.SmartResourceType Smart { get; private set; }

        internal GatewaysResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            // The child gets the same ApiClient, so a token or cancellation setting set later on
            // the client also applies to its calls.
            this.Smart = new Melvimex.Communication.Api.Resources.Notifications.Gateways.Smart.SmartResourceType(proxy);
        }

        public string Url
        {
            get { return "notifications/gateways"; }
        }
    }
}
