/*
 * Exposes the fixed webhooks/kpn path and its reference-by-uuid child, which gets the same
 * ApiClient as this object.
 */
namespace Melvimex.Communication.Api.Resources.Webhooks.Kpn
{
    /// <summary>Provides the location where status updates are delivered to</summary>
    public class KpnResourceType
   {
        public Melvimex.Communication.Api.Resources.Webhooks.Kpn.ReferenceByUuid.ReferenceByUuidResourceType ReferenceByUuid { get; private set; }

        /// <summary>Resource type url</summary>
        public string Url => "webhooks/kpn";

        private readonly ApiClient proxy;

        internal KpnResourceType(ApiClient proxy) { 
            this.proxy = proxy;
            // Created once, here in the constructor; the private setter keeps it the only instance
            // reachable through this property.
            ReferenceByUuid = new Melvimex.Communication.Api.Resources.Webhooks.Kpn.ReferenceByUuid.ReferenceByUuidResourceType(proxy);
        }
   }
}
