/*
 * Sends the signing order of a message's sign documents to the signing service. Process checks the
 * feature flag and looks up the sign session for the message ID. It then passes the session's
 * document view models, with the account, to the signing order service. A SigningOrderSetException
 * is logged at information level and not rethrown, so the caller carries on.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Configuration;
using Melvimex.Core.Message.Processor.Contracts;
using Melvimex.Sign.Message.Exception;
using Melvimex.Sign.Message.Service.Contracts;
using Melvimex.Sign.Session.Provider.Contracts;

namespace Melvimex.Sign.Document.Processor
{
    public class SigningOrderProcessor : ISigningOrderProcessor
    {
        private readonly ISigningOrderService _signingOrderService;
        private readonly ISignSessionProvider _signSessionProvider;
        private readonly IOptionsMonitor<SystemConfiguration> _systemConfiguration;
        private readonly ILogger<SigningOrderProcessor> _logger;

        public SigningOrderProcessor(
            ISigningOrderService signingOrderService,
            ISignSessionProvider signSessionProvider,
            IOptionsMonitor<SystemConfiguration> systemConfiguration,
            ILogger<SigningOrderProcessor> logger
        )
        {
            _signingOrderService = signingOrderService;
            _signSessionProvider = signSessionProvider;
            _systemConfiguration = systemConfiguration;
            _logger = logger;
        }

        public async Task Process(IAccount account, Guid melvimexMessageId)
        {
            // The flag is read through CurrentValue on every call, so a reloaded configuration
            // takes effect without recreating this processor.
            if (!_systemConfiguration.CurrentValue.EnableMelvimexSign)
            {
                return;
            }

            var session = _signSessionProvider.ByMelvimexMessageId(melvimexMessageId);

            // A message with no sign session has no documents to order, so the call ends without
            // doing anything.
            if (session is null)
            {
                return;
            }

            try
            {
                await _signingOrderService.SetSigningOrder(account, session.ViewModel.Documents);
            }
            catch (SigningOrderSetException exception)
            {
                _logger.LogInformation(exception, exception.Message);
            }
        }
    }
}
