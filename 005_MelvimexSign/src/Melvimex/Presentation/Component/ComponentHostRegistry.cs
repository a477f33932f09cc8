using System;
using System.Collections.Generic;
using Melvimex.Presentation.Component.Contracts;

namespace Melvimex.Presentation.Component
{
    /// <summary>
    /// The hosted controls by their key: a host creates the control registered under a key it is given.
    /// </summary>
    public class ComponentHostRegistry
    {
        private readonly Dictionary<string, Func<IHostedControl>> _components = new Dictionary<string, Func<IHostedControl>>();

        /// <summary>
        /// A later registration under the same key replaces the earlier one.
        /// </summary>
        public void Register<T>(string key) where T : IHostedControl, new()
        {
            _components[key] = () => new T();
        }
    }
}
