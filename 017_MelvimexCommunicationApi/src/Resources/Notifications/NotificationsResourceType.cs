/*
 * Root of the notifications endpoints. Its constructor builds the Email, Gateways and Push
 * sub-resources once, each sharing the same ApiClient, so client settings such as the access token
 * apply to every call made through them. Url only reports the base path and is not used to build
 * requests here.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Notifications
{
    public class NotificationsResourceType
    {
        private readonly ApiClient proxy;

        public Melvimex.Communication.Api.Resources.Notifications.Email.EmailResourceType Email { get; private set; }

        public Melvimex.Communication.Api.Resources.Notifications.Gateways.GatewaysResourceType Gateways { get; private set; }

        public Melvimex.Communication.Api.Resources.Notifications.Push.PushResourceType Push { get; private set; }

        internal NotificationsResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            this.Email = new Melvimex.Communication.Api.Resources.Notifications.Email.EmailResourceType(proxy);
            this.Gateways = new Melvimex.Communication.Api.Resources.Notifications.Gateways.GatewaysResourceType(proxy);
            this.Push = new Melvimex.Communication.Api.Resources.Notifications.Push.PushResourceType(proxy);
        }

        public string Url
        {
            get { return "notifications"; }
        }
    }
}
