/*
 * Supplies, for a message id, the list that the signing order service computes from that message's
 * sign session documents. It returns null when the sign feature is disabled in configuration, when
 * no session exists for the message, or when the service throws. Callers must therefore handle
 * null separately from an empty list.
 */
using Melvimex.Core.Message.Provider.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Melvimex.Configuration;
using Melvimex.Sign.Message.Service.Contracts;
using Melvimex.Sign.Session.Provider.Contracts;

namespace Melvimex.Sign.Document.Provider
{
    public class SigningOrderProvider : ISigningOrderProvider
    {
        private readonly ISigningOrderService _signingOrderService;
        private readonly ISignSessionProvider _signSessionProvider;
        private readonly IOptionsMonitor<SystemConfiguration> _systemConfiguration;
        private readonly ILogger<SigningOrderProvider> _logger;

        public SigningOrderProvider(
                ISigningOrderService signingOrderService,
                ISignSessionProvider signSessionProvider,
                IOptionsMonitor<SystemConfiguration> systemConfiguration,
                ILogger<SigningOrderProvider> logger
            )
        {
            _signingOrderService = signingOrderService;
            _signSessionProvider = signSessionProvider;
            _systemConfiguration = systemConfiguration;
            _logger = logger;
        }

        public IEnumerable<string> GetNotificationSuppressionsList(Guid melvimexMessageId)
        {
            // Configuration is read through CurrentValue on each call, so turning the feature off
            // takes effect on the next request.
            if (!_systemConfiguration.CurrentValue.EnableMelvimexSign)
            {
                return null;
            }

            var signSession = _signSessionProvider.ByMelvimexMessageId(melvimexMessageId);
            if (signSession == null)
            {
                return null;
            }

            try
            {
                // ToList hands the service a separate list, so later additions to or removals from
                // the session's collection do not affect it.
                return _signingOrderService.GetNotificationSuppressionsList(signSession.ViewModel.Documents.ToList());
            }
            catch(System.Exception exception)
            {
                // Failures are logged at information level and swallowed.
                _logger.LogInformation(exception, exception.Message);
            }

            return null;
        }
    }
}
