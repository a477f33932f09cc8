// Stand-in for the Snowplow tracker (Snowplow.Tracker); written from the callers, not recalled from the vendor.
using System.Collections.Generic;

namespace Snowplow.Tracker.Models.Contexts
{
    /// <summary>Operating system and device details of a desktop client, built with the Set... methods.</summary>
    public class DesktopContext : IContext
    {
        private readonly Dictionary<string, object> _data = new Dictionary<string, object>();

        public DesktopContext SetOsType(string osType)
        {
            _data["osType"] = osType;
            return this;
        }

        public DesktopContext SetOsVersion(string osVersion)
        {
            _data["osVersion"] = osVersion;
            return this;
        }

        public DesktopContext SetOsServicePack(string osServicePack)
        {
            _data["osServicePack"] = osServicePack;
            return this;
        }

        public DesktopContext SetOsIs64Bit(bool osIs64Bit)
        {
            _data["osIs64Bit"] = osIs64Bit;
            return this;
        }

        public DesktopContext SetDeviceProcessorCount(int deviceProcessorCount)
        {
            _data["deviceProcessorCount"] = deviceProcessorCount;
            return this;
        }

        public DesktopContext Build()
        {
            return this;
        }

        public SelfDescribingJson GetJson()
        {
            return new SelfDescribingJson(Constants.SCHEMA_DESKTOP, new Dictionary<string, object>(_data));
        }
    }
}
