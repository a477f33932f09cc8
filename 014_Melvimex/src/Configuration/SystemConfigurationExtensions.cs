/*
 * Snapshots every public property of a SystemConfiguration into a name-to-value dictionary by
 * reflection, derived getters included.
 */
using System.Collections.Generic;
using System.Linq;

namespace Melvimex.Configuration
{
    public static class SystemConfigurationExtensions
    {
        public static Dictionary<string, object> ToDictionary(this SystemConfiguration systemConfiguration)
        {
            // A null argument makes GetValue throw.
            return typeof(SystemConfiguration)
                .GetProperties()
                .ToDictionary(
                p => p.Name,
                p => p.GetValue(systemConfiguration)
                );
        }
    }
}
