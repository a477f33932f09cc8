/*
 * Writes one MAPI property onto an Outlook mail item through its PropertyAccessor and, when asked,
 * saves the item through the injected save provider. Failures are logged and swallowed, so callers
 * get no signal that the write did not happen.
 */
namespace Melvimex.Office.Interop.Mail
{
    using Microsoft.Extensions.Logging;
    using Microsoft.Office.Interop.Outlook;
    using Newtonsoft.Json;
    using System;
    using Melvimex.Mail;
    using Melvimex.Messages;
    using Melvimex.Office.Interop.Messages;
    using SystemTasks = System.Threading.Tasks;

    internal class MailPropertyStore : IMailPropertyStore
    {
        private readonly IComObjectReleaser _releaser;
        private readonly IMailSaveProvider _mailSaveProvider;
        private readonly ILogger<UserPropertyStore> _logger;

        public MailPropertyStore(IComObjectReleaser releaser, IMailSaveProvider mailSaveProvider, ILogger<UserPropertyStore> logger)
        {
            _releaser = releaser;
            _mailSaveProvider = mailSaveProvider;
            _logger = logger;
        }

        /// <summary>
        /// The value is written only when the item exposes a PropertyAccessor; a null accessor
        /// silently skips both the write and the save. Saving happens only after SetProperty
        /// returns, so a failed write never triggers a save.
        /// </summary>
        public void Set(string propertyUri, object propertyValue, MailItem mailItem, bool doSave = false)
        {
            PropertyAccessor pa = null;
            try
            {
                pa = mailItem.PropertyAccessor;
                if (pa != null)
                {
                    pa.SetProperty(propertyUri, propertyValue);

                    if (doSave)
                    {
                        _mailSaveProvider.Save(mailItem);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex);
            }
            finally
            {
                // Releases only the accessor this method fetched; the mail item stays with the
                // caller.
                _releaser.TryRelease(pa);
            }
        }
    }
}
