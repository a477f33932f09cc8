using Melvimex.Messages;

namespace Melvimex.Rules
{
    /// <summary>
    /// Decides, from the highly confidential domains of the system configuration, whether a draft may be sent
    /// through Melvimex, is switched to it by default, and is monitored.
    /// </summary>
    public interface IHighlyConfidentialDomainsRules
    {
        bool ShouldBlockMelvimexSending(IMelvimexDraftMessage message);

        bool ShouldAutoEnableSendingViaMelvimex(IMelvimexDraftMessage message);

        bool ShouldEnableMonitoring(IMelvimexDraftMessage message);
    }
}
