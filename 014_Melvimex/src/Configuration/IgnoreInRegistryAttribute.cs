/*
 * Property-only marker attribute with no data; SystemConfiguration places it on InstanceId and
 * UserEmailMapping.
 */
using System;

namespace Melvimex.Configuration
{
    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoreInRegistryAttribute : Attribute
    {
        public IgnoreInRegistryAttribute()
        {
        }
    }
}
