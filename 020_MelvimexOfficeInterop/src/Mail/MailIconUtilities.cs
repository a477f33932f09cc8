namespace Melvimex.Office.Interop.Mail
{
    using Microsoft.Extensions.Logging;
    using Microsoft.Office.Interop.Outlook;
    using global::Redemption;
    using System;
    using Melvimex.Mail;
    using Melvimex.Messages;
    using Melvimex.Office.Interop.Messages;
    using MailIcon = Melvimex.Mail.MailIcon;

    /// <summary>
    /// Marks messages with an icon through PR_ICON_INDEX, either on a Redemption RDOMail or on an
    /// Outlook MailItem; every failure is logged and swallowed, so callers never see an exception.
    /// </summary>
    internal class MailIconUtilities : IMailIconUtilities
    {
        private readonly IComObjectReleaser _releaser;
        private readonly IMelvimexMessageIdResolver _melvimexMessageIdResolver;
        private readonly ILogger<MailIconUtilities> _logger;
        private readonly IMailIconIndexResolver _mailIconIndexResolver;
        private readonly IMailPropertyStore _mailPropertyStore;
        private readonly IMailStore _mailStore;
        private readonly IUserPropertyStore _userPropertyStore;

        internal const string PR_ICON_INDEX = "http://schemas.microsoft.com/mapi/proptag/0x10800003";

        public MailIconUtilities(
            IComObjectReleaser releaser,
            IMelvimexMessageIdResolver melvimexMessageIdResolver,
            ILogger<MailIconUtilities> logger,
            IMailIconIndexResolver mailIconIndexResolver,
            IMailPropertyStore mailPropertyStore,
            IMailStore mailStore,
            IUserPropertyStore userPropertyStore)
        {
            _releaser = releaser;
            _melvimexMessageIdResolver = melvimexMessageIdResolver;
            _logger = logger;
            _mailIconIndexResolver = mailIconIndexResolver;
            _mailPropertyStore = mailPropertyStore;
            _mailStore = mailStore;
            _userPropertyStore = userPropertyStore;
        }

        /// <summary>
        /// Sets the requested melvimex mail icon on the provided mail.
        /// </summary>
        public void SetIcon(RDOMail mail, MailIcon icon, bool doSave = true)
        {
            try
            {
                // Writes the resolved index straight into the MAPI field; unlike the MailItem path
                // this never goes through the property store.
                mail.Fields[PR_ICON_INDEX] = _mailIconIndexResolver.GetIconIndex(icon);

                if (doSave)
                {
                    // Save failures are logged inside Save and its result is ignored, so a failed
                    // save leaves the icon set only in memory.
                    Save(mail);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex);
            }
        }

        /// <summary>
        /// Sets the requested melvimex mail icon on the mailitem associated with the provided entryId.
        /// </summary>
        public void SetIcon(string entryId, MailIcon icon, bool doSave = true)
        {
            MailItem mailItem = null;

            try
            {
                // The store returns null for an unknown or unreadable entry id; the four-argument
                // overload then logs a warning instead of throwing.
                mailItem = _mailStore.Get(entryId);
                SetIcon(mailItem, icon, doSave);
            }
            finally
            {
                // This method fetched the item, so it releases it here even when setting the icon
                // fails.
                _releaser.TryRelease(mailItem);
            }
        }

        /// <summary>
        /// Sets the requested melvimex mail icon on the provided mailitem.
        /// </summary>
        public void SetIcon(MailItem mailItem, MailIcon icon, bool doSave = true)
        {
            SetIcon(mailItem, null, icon, doSave);
        }

        /// <summary>
        /// Sets the requested melvimex mail icon on the mailitem corresponding with the provided mail id.
        /// </summary>
        public void SetIcon(MelvimexMessageId melvimexMessageId, MailIcon icon, bool doSave = true)
        {
            SetIcon(null, melvimexMessageId, icon, doSave);
        }

        /// <summary>
        /// Sets the requested melvimex mail icon on the provided mailitem, or mailitem corresponding with the provided mail id.
        /// </summary>
        public void SetIcon(MailItem mailItem, MelvimexMessageId melvimexMessageId, MailIcon icon, bool doSave = true)
        {
            // With no item to work on, a message id without an entry id gives nothing to look up,
            // so the call quietly does nothing.
            if (mailItem is null)
            {
                if (melvimexMessageId?.MailEntryId is null) return;
            }

            // Only an item fetched here is released in the finally block; an item passed in by the
            // caller stays owned by the caller.
            var isGeneratedMailItem = mailItem is null; // this is an instance where we may need to generate and dispose a mailItem

            try
            {
                if (isGeneratedMailItem)
                {
                    mailItem = _mailStore.Get(melvimexMessageId?.MailEntryId);
                }

                // The id is resolved before the null check so the warning below can name the
                // message; with a null item this hands null to the resolver.
                if (melvimexMessageId is null)
                {
                    melvimexMessageId = _melvimexMessageIdResolver.GetOrCreate(mailItem);
                }

                if (mailItem is null)
                {
                    _logger.LogWarning("SetIcon failed, MailItem not found for MelvimexMessageId: {MelvimexMessageId}", melvimexMessageId);
                    return;
                }

                _mailPropertyStore.Set(PR_ICON_INDEX, _mailIconIndexResolver.GetIconIndex(icon), mailItem, doSave);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex);
            }
            finally
            {
                if (isGeneratedMailItem)
                {
                    _releaser.TryRelease(mailItem);
                }
            }
        }

        /// <summary>
        /// Sets the secure mail secured icon if not yet done and needed.
        /// For standalone mails always returns false.
        /// </summary>
        public bool SetSecuredIconIfNeeded(MailItem mailItem, MelvimexMessageId melvimexMessageId, bool doSave = false)
        {
            // Standalone mails never get the secured icon and report false.
            if (mailItem.IsStandalone()) return false;
            // The user property acts as a once-only marker, so repeated calls leave the icon and
            // its flag untouched.
            if (_userPropertyStore.IsSecureMailIconSet(mailItem, melvimexMessageId)) return false;

            SetIcon(mailItem, melvimexMessageId, MailIcon.Lock, doSave);
            // The result reflects storing the marker, not setting the icon, which logs its own
            // failures.
            return _userPropertyStore.SetSecureMailIconPlaced(mailItem, melvimexMessageId, doSave);
        }

        /// <summary>
        /// Sets the footer on the mailbody (if your mailbody =HTML). Then updates the userprop to confirm it was set.
        /// Only do if not set before.
        /// </summary>
        public bool SetSentViaMelvimexFooterIfNeeded(MailItem mailItem, string footer, MelvimexMessageId melvimexMessageId)
        {
            if (mailItem is null) return false;
            // A missing id is read from the message's own user properties rather than created.
            if (melvimexMessageId is null) { melvimexMessageId = _userPropertyStore.GetMelvimexMessageId(mailItem); }
            // The footer marker prevents appending the footer twice when this runs again for the
            // same message.
            if (_userPropertyStore.IsMelvimexFooterPlaced(mailItem, melvimexMessageId)) return false;

            // Appends to the HTML body whatever the body format is, so the footer always comes
            // after any existing HTML.
            mailItem.HTMLBody += footer;
            return _userPropertyStore.SetMelvimexFoorterPlaced(mailItem, melvimexMessageId, doSave: false); // whenever the mailbody is set the mail is saved/autosaved.
        }

        /// <summary>
        /// Returns false instead of throwing so a failed save never aborts the icon change.
        /// </summary>
        private bool Save(RDOMail mail)
        {
            try
            {
                mail.Save();
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex);
                return false;
            }
        }
    }
}
