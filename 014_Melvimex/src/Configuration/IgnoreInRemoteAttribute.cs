using System;

namespace Melvimex.Configuration
{
    /// <summary>
    /// This attribute is used to mark properties that should be ignored in remote configuration.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoreInRemoteAttribute : Attribute
    {
        /// <summary>
        /// Applied to InstanceId and UserEmailMapping, which are never taken from remote
        /// configuration.
        /// </summary>
        public IgnoreInRemoteAttribute()
        {
        }
    }
}
