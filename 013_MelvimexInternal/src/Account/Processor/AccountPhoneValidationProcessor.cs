using Melvimex.Accounts;
using Melvimex.Common.Interfaces;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.OfficePlugin.Legacy;

namespace Melvimex.Internal.Account.Processor;

public class AccountPhoneValidationProcessor : IAccountProcessor
{
    private readonly IRetryManager _retryManager;
    private readonly ILogger _logger;

    public AccountPhoneValidationProcessor(IRetryManager retryManager, ILogger logger)
    {
        _retryManager = retryManager;
        _logger = logger;
    }

    /// <summary>
    /// Retries loading phone-validation data through the shared result-handling policy. A
    /// non-Melvimex account or a missing PhoneValidation yields false instead of a call.
    /// </summary>
    public async Task Process(IAccount account)
    {
        try
        {
            await _retryManager.GetAsyncPolicyForResultHandling<bool>()
                .ExecuteAsync(() => (account as IMelvimexAccount)?.PhoneValidation?.LoadPhoneValidationDataAsync() ??
                                    Task.FromResult(false));
        }
        catch (Exception e)
        {
            // Failures are logged and swallowed so the rest of the processor chain still runs.
            _logger.LogException(e);
        }
    }
}
