/*
 * Marks string properties to encrypt; Version picks the stored text format.
 */
using System;

namespace Melvimex.Synctool.Worker.Settings
{
    [AttributeUsage(AttributeTargets.Property)]
    public class EncryptableAttribute : Attribute
    {
        public int Version { get; set; } = 1;
    }
}
