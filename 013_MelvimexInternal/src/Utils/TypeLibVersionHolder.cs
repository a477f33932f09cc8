/*
 * Holds a required type library version and the list of available versions, plus three registry
 * key strings kept private; the list is stored by reference as given, so later changes made by the
 * caller show through.
 */
using System.Collections.Generic;

namespace Melvimex.Internal.Utils
{
	public class TypeLibVersionHolder
	{
		public List<string> AvailableVersions { get; }
		public string RequiredVersion { get; }

		private readonly string _registryKey;
		private readonly string _registryKeyAddress;
		private readonly string _registryKeyForType;

		public TypeLibVersionHolder(string registryKey, string requiredVersion, string registryKeyForType, List<string> availableVersions, string registryKeyAddress)
		{
			_registryKey = registryKey;
			RequiredVersion = requiredVersion;
			_registryKeyForType = registryKeyForType;
			AvailableVersions = availableVersions;
			_registryKeyAddress = registryKeyAddress;
		}
	}
}
