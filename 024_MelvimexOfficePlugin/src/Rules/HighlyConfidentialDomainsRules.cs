using Microsoft.Extensions.Options;
using Melvimex.Configuration;
using Melvimex.Messages;

namespace Melvimex.Rules
{
    /// <summary>
    /// A draft counts as highly confidential when its recipients do (see IMelvimexRecipients.ConsiderAsHighlyConfidential:
    /// the "*" wildcard, no recipients while domains are set, or every recipient domain listed in
    /// SystemConfiguration.HighlyConfidentialDomains). Such a draft is blocked from Melvimex sending when
    /// HighlyConfidentialDomainsBlocksMelvimexSending is set; otherwise it is switched to Melvimex sending. Monitoring
    /// follows: off only for a blocked draft.
    /// </summary>
    public class HighlyConfidentialDomainsRules : IHighlyConfidentialDomainsRules
    {
        private readonly IOptionsMonitor<SystemConfiguration> _systemConfiguration;

        public HighlyConfidentialDomainsRules(IOptionsMonitor<SystemConfiguration> systemConfiguration)
        {
            _systemConfiguration = systemConfiguration;
        }

        public bool ShouldBlockMelvimexSending(IMelvimexDraftMessage message)
        {
            return IsHighlyConfidential(message) && _systemConfiguration.CurrentValue.HighlyConfidentialDomainsBlocksMelvimexSending;
        }

        public bool ShouldAutoEnableSendingViaMelvimex(IMelvimexDraftMessage message)
        {
            return IsHighlyConfidential(message) && !_systemConfiguration.CurrentValue.HighlyConfidentialDomainsBlocksMelvimexSending;
        }

        public bool ShouldEnableMonitoring(IMelvimexDraftMessage message)
        {
            return !ShouldBlockMelvimexSending(message);
        }

        private static bool IsHighlyConfidential(IMelvimexDraftMessage message)
        {
            return message?.GetRecipients()?.ConsiderAsHighlyConfidential == true;
        }
    }
}
