using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Melvimex.Accounts;
using Melvimex.Common.Types;

namespace Melvimex.Common.Interfaces
{
    /// <summary>
    /// Defines the main methods that the plugins use to call functionality not implemented in the plugins.
    /// </summary>
    public interface IPluginCaller
    {
        /// <summary>
        /// Marked obsolete but still part of the contract, so every implementation must provide it,
        /// and using it produces a warning.
        /// </summary>
        [Obsolete("Use IAccountModeResolver instead.")]
        bool IsCachedMode { get; }
        /// <summary>
        /// Parameters typed as object carry no compile-time type, so a wrong argument surfaces only
        /// at run time.
        /// </summary>
        void AddAttachmentIcon(object melvimexIncomingMessage);
        bool AddFileToMail(object mail, object zivIncomingFile, bool doSave);
        /// <summary>
        /// The nullable result gives a third outcome besides true and false, so callers must handle
        /// null.
        /// </summary>
        Boolean? CheckForUpdates();
        void UpdateCurrentWindow();
        /// <summary>
        /// Calls that omit refresh pass false.
        /// </summary>
        IWin32Window GetCurrentWindow(bool refresh = false);
        System.Globalization.CultureInfo GetDefaultCulture();
        List<OutlookAddin> GetListOfOutLookAddins();
        [Obsolete("Use IAccountModeResolver instead.")]
		AccountMode GetAccountMode(string emailAddress);
        void HandleDownloadMessageToMail(Object incomingMsg);
        /// <summary>
        /// Only this overload lets messageId default to 0; the forward-all and reply methods
        /// require it.
        /// </summary>
        void HandleForward(Object incomingMsg, long messageId = 0);
        void HandleForwardAll(Object incomingMsg, long messageId);
        void HandleReply(Object incomingMsg, long messageId);
        void HandleReplyAll(Object message);
        Boolean IsOnlineUpdateVersion();
        string PickFolder(String emailAddress);
        void QueueActionOnFirstEvent(System.Action work);
        void RefreshRibbons();
        void RunQueuedItems();
        /// <summary>
        /// Set up the inputs for Troubleshoot Draft so it shows the advisory email
        /// </summary>
        /// <param name="to">Email address of the current account</param>
        /// <param name="subject">English translation of 'Send Troubleshooting Report'</param>
        /// <param name="body">Message to referral</param>
        /// <param name="attachmentFilePath">Path to the ZIP file used as attachment</param>
        void SetUpTroubleshootDraft(string to, string subject, string body, string attachmentFilePath);
        Boolean? StartUpdate();
        void SyncSentItemsWithMelvimex(object incomingAccount);
    }
}
