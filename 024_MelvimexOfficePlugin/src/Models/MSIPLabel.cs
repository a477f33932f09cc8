using System;
using System.Globalization;

namespace Melvimex.OfficePlugin.Models
{
    /// <summary>
    /// A sensitivity (MSIP) label: its id, whether it is enabled and the tenant (site) it belongs to.
    /// Documents carry it as the custom properties MSIP_Label_{id}_Enabled, _SiteId and _SetDate; a
    /// mail carries the same pairs joined in one msip_labels property (ToString).
    /// </summary>
    public class MSIPLabel
    {
        private const string Prefix = "MSIP_Label_";

        public MSIPLabel(string id, bool enabled, string tenantId)
        {
            Id = id;
            Enabled = enabled;
            TenantId = tenantId;
        }

        public string Id { get; }

        public bool Enabled { get; }

        public string TenantId { get; }

        public string EnabledPropertyKey => Prefix + Id + "_Enabled";

        public string EnabledPropertyValue => Enabled ? "true" : "false";

        public string TenantIdPropertyKey => Prefix + Id + "_SiteId";

        public string DatePropertyKey => Prefix + Id + "_SetDate";

        /// <summary>
        /// The moment of setting, in UTC, in ISO 8601 form.
        /// </summary>
        public string DateNowPropertyValue => DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);

        /// <summary>
        /// The msip_labels form: "key=value; " for each of the label's properties.
        /// </summary>
        public override string ToString()
            => $"{EnabledPropertyKey}={EnabledPropertyValue}; {TenantIdPropertyKey}={TenantId}; {DatePropertyKey}={DateNowPropertyValue}; ";
    }
}
