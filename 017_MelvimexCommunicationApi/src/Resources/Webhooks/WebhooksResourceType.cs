/*
 * Groups the four webhook resources under the webhooks path. Each gets the same ApiClient, so all
 * of them share its HTTP client, access token, validation callback and cancellation settings.
 */
namespace Melvimex.Communication.Api.Resources.Webhooks
{
    /// <summary>A collection of the available webhooks</summary>
    public class WebhooksResourceType
   {
        public Melvimex.Communication.Api.Resources.Webhooks.Chargebee.ChargebeeResourceType Chargebee { get; private set; }
        public Melvimex.Communication.Api.Resources.Webhooks.Kpn.KpnResourceType Kpn { get; private set; }
        public Melvimex.Communication.Api.Resources.Webhooks.Spryng.SpryngResourceType Spryng { get; private set; }
        public Melvimex.Communication.Api.Resources.Webhooks.Messagebird.MessagebirdResourceType Messagebird { get; private set; }

        /// <summary>Resource type url</summary>
        public string Url => "webhooks";

        private readonly ApiClient proxy;

        /// <summary>
        /// Builds every child once, and the private setters mean callers always reach the same
        /// instances. Each request reads the shared ApiClient at call time, so a later change to it
        /// is seen by all four.
        /// </summary>
        internal WebhooksResourceType(ApiClient proxy) { 
            this.proxy = proxy;
            Chargebee = new Melvimex.Communication.Api.Resources.Webhooks.Chargebee.ChargebeeResourceType(proxy);
            Kpn = new Melvimex.Communication.Api.Resources.Webhooks.Kpn.KpnResourceType(proxy);
            Spryng = new Melvimex.Communication.Api.Resources.Webhooks.Spryng.SpryngResourceType(proxy);
            Messagebird = new Melvimex.Communication.Api.Resources.Webhooks.Messagebird.MessagebirdResourceType(proxy);
        }
   }
}
