/*
 * Implements the plugin-caller entry points by forwarding most requests to the AddinModule's
 * OutlookController and its attachment, reply/forward, mail-item and sync-sent operation objects.
 * Most of these calls run inside AddinCallWrapper.TryExecute or WaitCall. QueueActionOnFirstEvent
 * stores work in a locked queue. RunQueuedItems drains that queue only when the current
 * synchronization context is a PumpingSynchronizationContext with a previous context, and then
 * hands each action to that older context. UpdateCurrentWindow caches the active window, and
 * GetCurrentWindow returns it unless a refresh is requested.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Action = System.Action;
using MailItem = Microsoft.Office.Interop.Outlook.MailItem;
using NameSpace = Microsoft.Office.Interop.Outlook.NameSpace;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.OfficePlugin.Controllers.OutlookUtils;
using Melvimex.Common.Utils;
using Melvimex.OfficePlugin.Controllers;
using Melvimex.OfficePlugin.Utils;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Utils;

namespace Melvimex.OfficePlugin.Addin
{
    internal class PluginCaller : IPluginCaller
    {
        #region Fields
        /// <summary>
        /// Held as the concrete AddinModule; the constructor's cast yields null for any other
        /// IAddinModule, and most methods then dereference it.
        /// </summary>
        private readonly AddinModule _addin;
        private readonly IAccountModeResolver _accountModeResolver;
        /// <summary>
        /// Every access locks on the queue object itself.
        /// </summary>
        private readonly Queue<Action> _workQueue = new();
        /// <summary>
        /// Written only by UpdateCurrentWindow and returned by GetCurrentWindow(false); it is null
        /// until the first update.
        /// </summary>
        private IWin32Window _currentWindow;
        #endregion

        #region Constructors
        public PluginCaller(IAddinModule addin, IAccountModeResolver accountModeResolver)
        {
            _addin = addin as AddinModule;
            _accountModeResolver = accountModeResolver;
        }
        #endregion

        #region Properties
        [Obsolete("Use IAccountModeResolver instead.")]
        public bool IsCachedMode
        {
            get
            {
                // True only for ExchangeCached, as resolved without an email address.
                return _accountModeResolver.Resolve() == AccountMode.ExchangeCached;
            }
        }
        #endregion

        #region Methods
        public void AddAttachmentIcon(object melvimexIncomingMessage)
        {
            if (melvimexIncomingMessage is not IMelvimexIncomingMessage incomingMessage)
                return;

            // Nothing happens unless the conversation exists and has a FileCounter above zero; for
            // example, a conversation with FileCounter 0 gets no icon.
            if (incomingMessage.Conversation is not { FileCounter: > 0 })
                return;

            _addin.OutlookController.AttachmentOps.AddAttachmentIconToMail(incomingMessage);
        }

        /// <summary>
        /// Returns false without touching Outlook when either argument has the wrong type;
        /// otherwise it returns whatever TryExecute reports.
        /// </summary>
        public bool AddFileToMail(object mail, object zivIncomingFile, bool doSave)
        {
            if (zivIncomingFile is not IMelvimexIncomingFile melvimexIncomingFile)
                return false;

            if (mail is not MailItem mailItem)
                return false;

            return AddinCallWrapper.TryExecute(() => _addin.OutlookController?.AttachmentOps.AddFileToEmail(mailItem, melvimexIncomingFile, doSave));
        }

        public bool? CheckForUpdates()
        {
            // The check runs with both flags false; then UpToDate maps to false, UpdateAvaiable to
            // true, and every other status to null.
            Updater.CheckForUpdates(_addin, false, false);
            switch (Updater.Status)
            {
                case Updater.EUpdateStatus.UpToDate:
                    return false;
                case Updater.EUpdateStatus.UpdateAvaiable:
                    return true;
                default:
                    return null;
            }
        }

        public CultureInfo GetDefaultCulture()
        {
            return ApplicationStateInstance.Instance.Value.Culture;
        }

        public List<OutlookAddin> GetListOfOutLookAddins()
        {
            COMAddIns comAddIns = _addin.OutlookApp.COMAddIns;
            List<OutlookAddin> outlookAddins = new List<OutlookAddin>();
            // COMAddIns is a one-based COM collection, so the loop runs from 1 to Count and passes
            // the index boxed by reference, as Item requires.
            for (int num = 1; num <= comAddIns.Count; num++)
            {
                object index = num;
                COMAddIn comAddIn = comAddIns.Item(ref index);
                OutlookAddin val = new OutlookAddin(comAddIn.Description, comAddIn.Connect);
                outlookAddins.Add(val);
            }
            return outlookAddins;
        }

        public void HandleDownloadMessageToMail(object incomingMsg)
        {
            AddinCallWrapper.TryExecute(() =>
            {
                var msg = incomingMsg as IMelvimexIncomingMessage;
                // Decryption runs before DownloadMessageToMail, and both steps happen within one
                // TryExecute call.
                msg.Decryption.DecryptFilesManually();
                _addin.OutlookController.DownloadMessageToMail(msg);
            });
        }

        public void HandleForward(object incomingMsg, long messageId)
        {
            // The four Handle methods differ only in the arguments they pass: Forward passes
            // (true, false), ForwardAll (false, false), Reply (true, true) and ReplyAll (false,
            // true).
            AddinCallWrapper.TryExecute(() => _addin.OutlookController.ReplyForwardOps.SetUpReplyOrForward(true, false, messageId));
        }

        public void HandleForwardAll(object incomingMsg, long messageId)
        {
            AddinCallWrapper.TryExecute(() => _addin.OutlookController.ReplyForwardOps.SetUpReplyOrForward(false, false, messageId));
        }

        public void HandleReply(object incomingMsg, long messageId)
        {
            AddinCallWrapper.TryExecute(() => _addin.OutlookController.ReplyForwardOps.SetUpReplyOrForward(true, true, messageId));
        }

        public void HandleReplyAll(object message)
        {
            // The message id passed is 0 rather than a caller-supplied id.
            AddinCallWrapper.TryExecute(() => _addin.OutlookController.ReplyForwardOps.SetUpReplyOrForward(false, true, 0));
        }

        public bool IsOnlineUpdateVersion()
        {
            // True only when the MSI is both network-deployed and updatable; the second check is
            // skipped when the first is false.
            return _addin.IsMSINetworkDeployed() && _addin.IsMSIUpdatable();
        }

        public string PickFolder(string emailAddress)
        {
            // WaitCall returns the lambda's result: the chosen folder's EntryID, or null when no
            // folder comes back or any exception is thrown.
            return AddinCallWrapper.WaitCall(() =>
            {
                NameSpace ns = null;
                MAPIFolder folder = null;

                try
                {
                    ns = OutlookActions.NameSpace;
                    folder = ns.PickFolder();
                    return folder?.EntryID;
                }
                catch
                {
                    return null;
                }
                finally
                {
                    // Both references are passed to TryRelease on every path, including when one
                    // of them is still null because an earlier step threw.
                    ReleaserUtils.TryRelease(ns);
                    ReleaserUtils.TryRelease(folder);
                }
            });
        }

        /// <summary>
        /// This only enqueues the work; nothing runs until RunQueuedItems drains the queue.
        /// </summary>
        public void QueueActionOnFirstEvent(Action work)
        {
            lock (_workQueue)
            {
                _workQueue.Enqueue(work);
            }
        }

        public void RefreshRibbons()
        {
            // The null-conditional chain skips the refresh when _addin or its OutlookController is
            // null.
            AddinCallWrapper.WaitCall(() => _addin?.OutlookController?.RibbonController.RefreshRibbon(), false);
        }

        public void RunQueuedItems()
        {
            // Returns without draining when the context is not a PumpingSynchronizationContext or
            // its Old context is null, so the queued work waits for a later call.
            if (SynchronizationContext.Current is not PumpingSynchronizationContext { Old: not null })
                return;

            List<Action> actions = new List<Action>();
            // The queue is copied and cleared under the lock, and the actions run after it is
            // released, so any work they queue waits for the next drain.
            lock (_workQueue)
            {
                actions.AddRange(_workQueue);
                _workQueue.Clear();
            }

            if (actions.Count > 0)
            {
                // Each action is passed to RunOnOldSynchronizationContext, which targets the Old
                // context checked above.
                actions.Map(PumpingSynchronizationContext.RunOnOldSynchronizationContext);
            }
        }

        public void SetUpTroubleshootDraft(string to, string subject, string body, string attachmentFilePath)
        {
            AddinCallWrapper.TryExecute(() => _addin?.OutlookController?.MailItemOps.SetUpTroubleshootDraft(to, subject, body, attachmentFilePath));
        }

        public bool? StartUpdate()
        {
            return Updater.StartUpdate(_addin);
        }

        public void SyncSentItemsWithMelvimex(object incomingAccount)
        {
            AddinCallWrapper.TryExecute(() =>
            {
                var account = incomingAccount as IMelvimexAccount;
                _addin.OutlookController.SyncSentOps.SyncSentItemsWithMelvimex(account);
            });
        }

        public void UpdateCurrentWindow()
        {
            _currentWindow = OutlookWindowUtils.GetCurrentWindowImpl();
        }

        [Obsolete("Use IAccountModeResolver instead.")]
        public AccountMode GetAccountMode(string emailAddress)
        {
            return _accountModeResolver.Resolve(emailAddress);
        }

        public IWin32Window GetCurrentWindow(bool refresh)
        {
            // A refresh returns a fresh lookup without updating the cached window.
            return refresh
                ? OutlookWindowUtils.GetCurrentWindowImpl()
                : _currentWindow;
        }
        #endregion
    }
}
