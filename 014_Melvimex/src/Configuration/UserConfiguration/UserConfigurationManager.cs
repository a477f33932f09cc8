/*
 * Keeps per-account configuration on disk, one folder per account id under the user data path.
 * Load merges the configurations read from those folders with a fresh entry for each mailbox
 * address not yet covered. Update copies an account's id, aliases, enabled flag and encrypted
 * refresh token into its configuration and queues it for writing. Remove deletes the account's
 * folder. Accounts or configurations without an id are neither written nor deleted.
 */
namespace Melvimex.Configuration.UserConfiguration
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using Microsoft.Extensions.Logging;

    using Melvimex.Accounts;
    using Melvimex.Legacy;

    internal class UserConfigurationManager : IUserConfigurationManager
    {
        private readonly IUserConfigurationFileReader _userConfigurationFileReader;
        private readonly IUserConfigurationFileWriterQueue _userConfigurationFileWriterQueue;
        private readonly IAccountUtilsFacade _accountUtilsFacade;
        private readonly ISecureDataEncryptorFacade _secureDataEncryptorFacade;
        private readonly IPathProvider _pathProvider;
        private readonly ILogger<UserConfigurationManager> _logger;

        public UserConfigurationManager(IUserConfigurationFileReader userConfigurationFileReader, IUserConfigurationFileWriterQueue userConfigurationFileWriterQueue, IAccountUtilsFacade accountUtilsFacade, ISecureDataEncryptorFacade secureDataEncryptorFacade, IPathProvider pathProvider, ILogger<UserConfigurationManager> logger)
        {
            _userConfigurationFileReader = userConfigurationFileReader;
            _userConfigurationFileWriterQueue = userConfigurationFileWriterQueue;
            _accountUtilsFacade = accountUtilsFacade;
            _secureDataEncryptorFacade = secureDataEncryptorFacade;
            _pathProvider = pathProvider;
            _logger = logger;
        }

        public IEnumerable<UserConfiguration> Load()
        {
            var configurationList = this.LoadExisting();

            foreach (var emailAddress in _accountUtilsFacade.GetMailboxAddresses())
            {
                _logger.LogDebug($@"Processing mailbox address {emailAddress}");
                // The match is case-insensitive, and configurations with no email address never
                // match, so a stored entry for the same address in different casing covers the
                // mailbox.
                if (!configurationList.Any(item => item.EmailAddress?.Equals(emailAddress, StringComparison.OrdinalIgnoreCase) ?? false))
                {
                    // New entries carry only the email and are not written to disk here.
                    configurationList.Add(new UserConfiguration { EmailAddress = emailAddress });
                }
            }

            return configurationList;
        }

        public void Remove(UserConfiguration userConfiguration)
        {
            if (string.IsNullOrEmpty(userConfiguration.AccountId))
            {
                return;
            }

            // Example: an id 'abc' deletes <UserDataPath>/abc with all its contents, including the
            // configuration file.
            var dir = Path.Combine(_pathProvider.UserDataPath, userConfiguration.AccountId);
            try
            {
                Directory.Delete(dir, true);
            }
            catch (Exception ex)
            {
                // A missing or locked folder is only logged, and the caller continues regardless.
                _logger.LogWarning($@"Could not remove userconfigfolder ({ex.Message})");
            }
        }

        public void Update(UserConfiguration userConfiguration, IAccount account)
        {
            // Configurations of accounts without an id are left unchanged and unwritten, so an
            // account's settings are not persisted until it has an id.
            if (account.AccountId == null)
            {
                return;
            }

            _logger.LogDebug($@"Updating user configuration with email {userConfiguration.EmailAddress} and account id {userConfiguration.AccountId}");

            userConfiguration.AccountId = account.AccountId;
            userConfiguration.Aliases = account.GetAliases();
            userConfiguration.IsEnabled = account.GetIsEnabled();
            var refreshTokenValue = account.GetRefreshTokenValue();
            // A null or empty token leaves any previously stored Secret in place.
            if (!string.IsNullOrEmpty(refreshTokenValue))
            {
                try
                {
                    // The encryption key is requested per account id under the name 'Secret'.
                    userConfiguration.Secret = _secureDataEncryptorFacade.Encrypt(
                        _secureDataEncryptorFacade.GetKey(account.AccountId, "Secret"),
                        refreshTokenValue);
                }
                catch (Exception exception)
                {
                    // If encryption throws, the secret is cleared so the refresh token is not
                    // written to disk.
                    userConfiguration.Secret = null;
                    _logger.LogDebug(exception, $@"Failed to encrypt the token for account {userConfiguration.AccountId}");
                }
            }

            // This runs after the id has been copied from the account, so a delegate id equal to
            // the account's own id is caught before writing.
            if ((userConfiguration.AccountId != null) && (userConfiguration.AccountId == userConfiguration.DelegateAccountId))
            {
                // cannot be self delegation
                userConfiguration.DelegateAccountId = null;
                _logger.LogWarning($@"Account with id {userConfiguration.AccountId} has his own id set as a DelegateAccountId. Setting DelegateAccountId to null");
            }

            // Writing goes through the writer queue rather than straight to disk in this method.
            _userConfigurationFileWriterQueue.Write(userConfiguration);
        }

        private List<UserConfiguration> LoadExisting()
        {
            var result = new List<UserConfiguration>();

            var userPath = _pathProvider.UserDataPath;
            // Creating the folder on first use lets the directory listing below succeed when no
            // user data exists yet.
            if (!Directory.Exists(userPath))
            {
                Directory.CreateDirectory(userPath);
            }

            var directories = Directory.GetDirectories(userPath);
            foreach (var path in directories)
            {
                var configurationItem = this.LoadFromPath(Path.Combine(path, _pathProvider.UserConfigurationFile));
                // Folders whose configuration file reads as null are skipped.
                if (configurationItem != null)
                {
                    _logger.LogDebug($@"Adding user configuration from disk with email {configurationItem.EmailAddress}");
                    result.Add(configurationItem);
                }
            }

            return result;
        }

        private UserConfiguration LoadFromPath(string path)
        {
            // Blocks the calling thread until the asynchronous read finishes; exceptions from the
            // read propagate to Load.
            return _userConfigurationFileReader.ReadAsync(path).GetAwaiter().GetResult();
        }
    }
}
