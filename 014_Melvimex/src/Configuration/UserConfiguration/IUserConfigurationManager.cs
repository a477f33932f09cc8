using System.Collections.Generic;
using Melvimex.Accounts;

namespace Melvimex.Configuration.UserConfiguration
{
    /// <summary>
    /// Defines a model for the user configuration store.
    /// </summary>
    public interface IUserConfigurationManager
    {
        /// <summary>
        /// Gets a collection of all available user configurations.
        /// </summary>
        /// <returns>A collection of available user configurations.</returns>
        IEnumerable<UserConfiguration> Load();

        /// <summary>
        /// Remove a archived user configuration.
        /// </summary>
        /// <param name="userConfiguration">The user configuration to archive.</param>
        void Remove(UserConfiguration userConfiguration);

        /// <summary>
        /// Updates an account configuration with actual properties
        /// </summary>
        /// <param name="userConfiguration">The configuration to update</param>
        /// <param name="account">The account corresponding to the configuration</param>
        void Update(UserConfiguration userConfiguration, IAccount account);
    }
}
