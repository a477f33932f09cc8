/*
 * Saves Outlook mail through either a Redemption RDOMail or an Outlook interop MailItem, and
 * reports the outcome as a bool instead of throwing. Any exception from the save is logged and
 * turned into false, so callers must check the return value.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Office.Interop.Outlook;
using Redemption;
using System;

namespace Melvimex.Office.Interop.Mail
{
    internal class MailSaveProvider : IMailSaveProvider
    {
        private readonly ILogger<MailSaveProvider> _logger;

        internal const string PR_ICON_INDEX = "http://schemas.microsoft.com/mapi/proptag/0x10800003";

        public MailSaveProvider(ILogger<MailSaveProvider> logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Returns true only when the RDO save completes without throwing.
        /// </summary>
        public bool Save(RDOMail mail)
        {
            try
            {
                mail.Save();
                return true;
            }
            catch (Exception e)
            {
                _logger.LogError(e);
                return false;
            }
        }

        public bool Save(MailItem mailItem)
        {
            // We do not save standalone mailItems
            if (mailItem.IsStandalone())
            {
                return false;
            }

            // Reached only for items that are not standalone; a failed save is logged rather than
            // passed on.
            try
            {
                mailItem.Save();
                return true;
            }
            catch (Exception e)
            {
                _logger.LogError(e);
                return false;
            }
        }
    }
}
