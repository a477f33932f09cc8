/*
 * Holds, as read-only values, a required type-library version, a list of available versions and
 * three registry key strings, all passed in by the caller.
 */
using System.Collections.Generic;

namespace Melvimex.Internal.Utils
{
  public class TypeLibVersionHolder
  {
    private readonly string _registryKey;
    private readonly string _registryKeyAddress;
    private readonly string _registryKeyForType;

    public List<string> AvailableVersions { get; }

    public string RequiredVersion { get; }

    public TypeLibVersionHolder(string registryKey, string requiredVersion, string registryKeyForType, List<string> availableVersions, string registryKeyAddress)
    {
      this._registryKey = registryKey;
      this.RequiredVersion = requiredVersion;
      this._registryKeyForType = registryKeyForType;
      // The caller's list is stored by reference, so later changes to it show through
      // AvailableVersions.
      this.AvailableVersions = availableVersions;
      this._registryKeyAddress = registryKeyAddress;
    }
  }
}
