/*
 * Event payload that carries a change as an Action applied to a SystemConfiguration, not as a
 * replacement object.
 */
using System;

namespace Melvimex.Configuration
{
    public class SystemConfigurationChangeEventArgs : EventArgs
    {
        public Action<SystemConfiguration> Configure { get; }

        public SystemConfigurationChangeEventArgs(Action<SystemConfiguration> configure)
        {
            Configure = configure;
        }
    }
}
