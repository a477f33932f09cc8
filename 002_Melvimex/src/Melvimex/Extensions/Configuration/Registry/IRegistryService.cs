using System.Collections.Generic;
using Microsoft.Win32;

namespace Melvimex.Extensions.Configuration.Registry
{
    /// <summary>
    /// Service that allows reading and writing data in the registry
    /// </summary>
    public interface IRegistryService
    {
        /// <summary>
        /// Writes a key and value to the registry.
        /// If the key already exists the value will be overwritten.
        /// </summary>
        /// <param name="root">The registry root, where to find the registry keys</param>
        /// <param name="regKeyPath">The registry key path</param>
        /// <param name="valueName">The name for the value that is saved</param>
        /// <param name="value">The value that needs to be saved</param>
        /// <param name="valueKind">The value's kind for example, a string or a 32-bit binary number. Default RegistryValueKind.String</param>
        void CreateRegistryKey(string root, string regKeyPath, string valueName, string value, RegistryValueKind valueKind = RegistryValueKind.String);

        /// <summary>
        /// Deletes a registry key and all it's subkeys or values.
        /// </summary>
        /// <param name="root">The registry root, where to find the registry keys</param>
        /// <param name="regKeyPath">The registry key path</param>
        void DeleteRegistryKey(string root, string regKeyPath);

        /// <summary>
        /// Retrieves all values of the registry key and return it as an IDictionary{string, string}.
        /// </summary>
        /// <param name="root">The registry root, where to find the registry keys</param>
        /// <param name="regKeyPath">The registry key path</param>
        /// <returns></returns>
        IDictionary<string, string> GetRegistryKeyValues(string root, string regKeyPath);
    }
}
