using Microsoft.Extensions.Options;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Configuration;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Messages;

namespace Melvimex.OfficePlugin.Labels
{
    /// <summary>
    /// When MSIP labels are enabled in the system configuration, gives the mail the MSIP label of the draft's first
    /// labelled attachment.
    /// </summary>
    public class MailLabelManager : IMailLabelManager
    {
        private readonly IOptionsMonitor<SystemConfiguration> _systemConfiguration;

        public MailLabelManager(IOptionsMonitor<SystemConfiguration> systemConfiguration)
        {
            _systemConfiguration = systemConfiguration;
        }

        public void UpdateLabels(MailItem mail, IMelvimexDraftMessage message)
        {
            if (!_systemConfiguration.CurrentValue.EnableMSIPLabels)
            {
                return;
            }

            MSIPLabelUtils.SetMsipAttachmentLabelToMail(mail, message as IMelvimexMessageOutlookEmail);
        }
    }
}
