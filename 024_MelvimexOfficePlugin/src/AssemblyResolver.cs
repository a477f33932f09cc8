/*
 * Answers assembly-resolve requests by loading one known dependency from the folder of the
 * executing assembly, caching each result under the requested full name. The handler matches the
 * AppDomain.AssemblyResolve signature and returns null for unrecognized names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Extensions.Logging;

namespace Melvimex.OfficePlugin
{
    internal class AssemblyResolver
    {
        /// <summary>
        /// Static, so every instance shares it; it also serves as the lock object, serializing
        /// concurrent resolve calls.
        /// </summary>
        private static readonly IDictionary<string, Assembly> _manuallyLoadedAssemblies = new Dictionary<string, Assembly>();

        private readonly ILogger<AssemblyResolver> _logger;

        public AssemblyResolver(ILogger<AssemblyResolver> logger)
        {
            this._logger = logger;
        }

        public Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            lock (_manuallyLoadedAssemblies)
            {
                AssemblyName reference = new AssemblyName(args.Name);

                string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                // Keys are full names, so requests differing only in version get separate entries,
                // though both map to one file.
                if (_manuallyLoadedAssemblies.ContainsKey(args.Name)) // We have already manually loaded this assembly.
                {
                    return _manuallyLoadedAssemblies[args.Name];
                }

                Assembly loadedAssembly = null;

                switch (reference.Name)
                {
                    case "Newtonsoft.Json":
                        // LoadFile loads this exact path whatever version was requested.
                        loadedAssembly = Assembly.LoadFile(Path.Combine(folder, "Newtonsoft.Json.dll"));
                        break;
                }

                if (loadedAssembly != null) // We have manually loaded an assembly.
                {
                    this._logger.LogInformation($"CurrentDomain_AssemblyResolve: Loaded {loadedAssembly}");
                    _manuallyLoadedAssemblies[args.Name] = loadedAssembly; // Prevent loading the same assembly over and over again.
                }

                return loadedAssembly; // loadedAssembly is null when we couldn't match the input. See: https://docs.microsoft.com/en-us/dotnet/api/system.appdomain.assemblyresolve?redirectedfrom=MSDN&view=netframework-4.7.2#remarks
            }
        }
    }
}
