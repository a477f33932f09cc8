/*
 * Runs account setup unless the application state already reports it complete. It loads the user
 * configurations and turns each one with a non-blank email address into an account fragment. The
 * fragments are added to the fragment store, and only then is the legacy setup service invoked.
 * The fragments are produced lazily, so loading happens up front but conversion and storing
 * alternate inside the handler's loop.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using Melvimex.Accounts;
using Melvimex.Configuration.UserConfiguration;
using Melvimex.Legacy;

namespace Melvimex.OfficePlugin.Accounts
{
    public class SetupAccountsCommand : IRequest
    {
        public class Handler : RequestHandler<SetupAccountsCommand>
        {
            private readonly IAccountFragmentStore _accountFragmentStore;
            private readonly IAccountFragmentProvider _accountFragmentProvider;
            private readonly IUserConfigurationManager _userConfigurationManager;
            private readonly IApplicationState _applicationState;
            private readonly IAccountUtilsFacade _accountUtilsFacade;
            private readonly Legacy.ICompletionAwareAccountSetupServiceFacade _completionAwareAccountSetupServiceFacade;
            private readonly ILogger<SetupAccountsCommand> _logger;

            public Handler(
                IAccountFragmentStore accountFragmentStore,
                IAccountFragmentProvider accountFragmentProvider,
                IUserConfigurationManager userConfigurationManager,
                IApplicationState applicationState,
                IAccountUtilsFacade accountUtilsFacade,
                Legacy.ICompletionAwareAccountSetupServiceFacade completionAwareAccountSetupServiceFacade,
                ILogger<SetupAccountsCommand> logger)
            {
                _accountFragmentStore = accountFragmentStore;
                _accountFragmentProvider = accountFragmentProvider;
                _userConfigurationManager = userConfigurationManager;
                _applicationState = applicationState;
                _accountUtilsFacade = accountUtilsFacade;
                _completionAwareAccountSetupServiceFacade = completionAwareAccountSetupServiceFacade;
                _logger = logger;
            }

            protected override void Handle(SetupAccountsCommand request)
            {
                // Only a true flag skips setup; any other value runs the whole setup again,
                // including adding fragments to the store.
                if (_applicationState.Value.IsAccountsSetupComplete == true)
                {
                    return;
                }

                _logger.LogInformation("Start accounts setup.");
                
                foreach (IAccountFragment fragment in CreateAccountFragments())
                {
                    // A missing AccountId is logged as <empty> rather than a blank, so the trace
                    // still shows that the fragment had none.
                    _logger.LogTrace($"Adding accountfragment '{fragment.EmailAddress}' with accountID '{fragment.AccountId ?? "<empty>"}'");
                    _accountFragmentStore.Add(fragment);
                }

                // Called only after the loop has added every fragment to the store.
                _completionAwareAccountSetupServiceFacade.SetupAccounts();

                _logger.LogInformation("Accounts setup complete.");
            }

            private IEnumerable<IAccountFragment> CreateAccountFragments()
            {
                var mailboxAddresses = _accountUtilsFacade.GetMailboxAddresses();
                _logger.LogInformation($"Creating account fragments. Found {mailboxAddresses.Count} mailbox addresses.");
                // Load runs when this method is called, but the Where and Select below run only as
                // Handle enumerates the result. FromConfig is therefore called once per kept
                // configuration, alternating with the store's Add calls. Configurations whose
                // email address is null, empty or whitespace yield no fragment; for example, three
                // configurations with one blank address give two fragments.
                IEnumerable<UserConfiguration> userConfigurations = _userConfigurationManager.Load();
                
                return userConfigurations
                    .Where(userConfiguration => !string.IsNullOrWhiteSpace(userConfiguration.EmailAddress))
                    .Select(userConfiguration => _accountFragmentProvider.FromConfig(userConfiguration));
            }
        }
    }
}
