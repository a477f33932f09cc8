/*
 * Hooks one Outlook item at a time through Add-in Express item events and forwards the relevant
 * events to the Outlook controller facade. ConnectTo and RemoveConnection keep an _isConnected
 * flag, so a new connection first tears down the old one. Attachment add and remove, delete,
 * forward, reply, reply-all, send, write and SendUsingAccount changes reach the facade, and the
 * remaining overrides are empty. Facade calls run through WrapCall, which logs exceptions instead
 * of passing them to Add-in Express. For cancelable events, the facade's answer decides whether
 * Outlook cancels the action.
 */
using System;
using AddinExpress.MSO;
using Melvimex.OfficePlugin.Legacy;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Extensions.Logging;

namespace Melvimex.OfficePlugin.Events
{
    /* For 5.4.2 info see http://www.add-in-express.com/docs/guide-ADXEventClassBase-RemoveConnection-for-Outlook.php#542
       Add-In Express Item events needs a connection to an Attachments item. 
       VSTO in another way. To unify the source code, the errorprone situation is avoided in this class with remove connection methods. This methods getting overrided.
    */

    internal class OutlookItemEvents : ADXOutlookItemEvents, IOutlookItemEvents, IOutlookItemEventsConnections
    {
        /// <summary>
        /// Set from the result of base.ConnectTo and cleared by RemoveConnection. ConnectTo reads
        /// it to decide whether an old connection must be removed first.
        /// </summary>
        private bool _isConnected;
        private readonly ILogger<OutlookItemEvents> _logger;
        private readonly IOutlookControllerFacade _outlookControllerFacade;
        private readonly IApplicationState _applicationState;

        public OutlookItemEvents(
            ADXAddinModule module,
            ILogger<OutlookItemEvents> logger,
            IOutlookControllerFacade outlookControllerFacade, IApplicationState applicationState)
            : base(module)
        {
            _logger = logger;
            _outlookControllerFacade = outlookControllerFacade;
            _applicationState = applicationState;
        }

        /// <summary>
        /// Returns true on success; any exception is logged at error level and turned into false.
        /// When a facade call throws inside it, the assignment to e.Cancel never runs, so the event
        /// arguments stay unchanged.
        /// </summary>
        private bool WrapCall(Action call)
        {
            try
            {
                call();
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex);
            }

            return false;
        }

        /// <summary>
        /// Serializes ConnectTo so that two callers cannot interleave their remove-then-connect
        /// steps.
        /// </summary>
        private readonly object locker = new object();
        /// <summary>
        /// The eventClassReleasesComObject argument is not passed on, because base.ConnectTo always
        /// gets true. If anything throws, WrapCall logs it and returnBool stays false, so the
        /// method returns false.
        /// </summary>
        public override bool ConnectTo(object olItem, bool eventClassReleasesComObject)
        {
            bool returnBool = false;
            WrapCall(() =>
            {
                lock (locker)
                {
                    if (_isConnected)
                    {
                        RemoveConnection();
                    }
                    returnBool = base.ConnectTo(olItem, true);
                    _isConnected = returnBool;
                }
            });
            return returnBool;
        }

        public override void RemoveConnection()
        {
            WrapCall(() => {
                try
                {
                    // The flag is cleared before the base call, so even a failed
                    // base.RemoveConnection leaves ConnectTo from removing again. The inner catch
                    // logs the error itself, so the surrounding WrapCall never sees it.
                    _isConnected = false;
                    base.RemoveConnection();
                }
                catch (Exception e)
                {
                    _logger.LogError(e);
                }
            });
        }

        public override void ProcessAttachmentAdd(object attachment)
        {
            if (attachment is Microsoft.Office.Interop.Outlook.Attachment att)
            {
                WrapCall(() => _outlookControllerFacade.OnAttachmentAdd(att));
            }
            else
            {
                // This throw sits outside WrapCall, so a non-Attachment argument raises an
                // exception back to Add-in Express, unlike facade failures, which are only logged.
                throw new ArgumentException($"Expected object of type Attachment, got {attachment?.GetType()?.FullName}", nameof(attachment));
            }
        }

        public override void ProcessAttachmentRead(object attachment)
        {
         
        }

        public override void ProcessAttachmentRemove(object attachment)
        {
            if (attachment is Microsoft.Office.Interop.Outlook.Attachment att)
            {
                WrapCall(() => _outlookControllerFacade.OnAttachmentRemove(att));
            }
            else
            {
                throw new ArgumentException($"Expected object of type Attachment, got {attachment?.GetType()?.FullName}", nameof(attachment));
            }
        }

        public override void ProcessBeforeAttachmentAdd(object attachment, ADXCancelEventArgs e)
        {
          
        }

        public override void ProcessBeforeAttachmentPreview(object attachment, ADXCancelEventArgs e)
        {

        }

        public override void ProcessBeforeAttachmentRead(object attachment, ADXCancelEventArgs e)
        {

        }

        public override void ProcessBeforeAttachmentSave(object attachment, ADXCancelEventArgs e)
        {

        }

        public override void ProcessBeforeAttachmentWriteToTempFile(object attachment, ADXCancelEventArgs e)
        {

        }

        public override void ProcessBeforeAutoSave(ADXCancelEventArgs e)
        {
        }

        public override void ProcessBeforeCheckNames(ADXCancelEventArgs e)
        {
        }

        /// <summary>
        /// Only MailItem deletions reach the facade, which receives e and so can cancel the delete.
        /// Other item types pass through untouched.
        /// </summary>
        public override void ProcessBeforeDelete(object item, ADXCancelEventArgs e)
        {
            WrapCall(() =>
            {
                if (item is Microsoft.Office.Interop.Outlook.MailItem mailItem)
                {
                    _outlookControllerFacade.OnBeforeDelete(mailItem, e);
                }
            });
        }

        public override void ProcessClose(ADXCancelEventArgs e)
        {
        }

        public override void ProcessCustomAction(object action, object response, ADXCancelEventArgs e)
        {
        }

        public override void ProcessCustomPropertyChange(string name)
        {
        }

        public override void ProcessForward(object forward, ADXCancelEventArgs e)
        {
            _logger.LogDebug("Processing forward event");

            if (forward is Microsoft.Office.Interop.Outlook.MailItem mailItem)
            {
                WrapCall(() =>
                {
                    // The facade's bool becomes e.Cancel, so true cancels the forward. A forward
                    // that is not a MailItem is left alone.
                    e.Cancel = _outlookControllerFacade.OnStartForward(mailItem);
                });
            }
        }

        public override void ProcessOpen(ADXCancelEventArgs e)
        {

        }

        public override void ProcessPropertyChange(string name)
        {
            WrapCall(() =>
            {
                // Property changes are ignored while a send is in progress or when the facade
                // reports no current message.
                if (_applicationState.Value.IsBusySending ||
                _outlookControllerFacade.GetCurrentMessage() == null)
                {
                    return;
                }

                // Only SendUsingAccount is handled: a message box is shown first, and then the
                // facade reacts to the new account.
                if (name == "SendUsingAccount")
                {
                    _outlookControllerFacade.ShowMessageBoxWhenChangingAccount();
                    _outlookControllerFacade.OnSendUsingAccountChanged();
                }
            });
        }

        public override void ProcessRead()
        {
        }

        public override void ProcessReply(object response, ADXCancelEventArgs e)
        {
            _logger.LogDebug("Processing reply event");

            if (response is MailItem mailItem)
            {
                WrapCall(() =>
                {
                    // The second argument tells reply (false) from reply-all (true), and the
                    // result becomes e.Cancel, as in ProcessForward.
                    e.Cancel = _outlookControllerFacade.OnStartReply(mailItem, false);
                });
            }
        }

        public override void ProcessReplyAll(object response, ADXCancelEventArgs e)
        {
            _logger.LogDebug("Processing reply all event");

            if (response is MailItem mailItem)
            {
                WrapCall(() =>
                {
                    e.Cancel = _outlookControllerFacade.OnStartReply(mailItem, true);
                });
            }
        }

        public override void ProcessSend(ADXCancelEventArgs e)
        {
            // The facade gets the event arguments and decides on its own whether the send is
            // cancelled.
            WrapCall(() => _outlookControllerFacade.OnSend(e));
        }

        public override void ProcessUnload()
        {
        }

        public override void ProcessWrite(ADXCancelEventArgs e)
        {
            // IsBusySending gates this handler just as it gates ProcessPropertyChange, so writes
            // during a send do not reach OnProcessWrite.
            if (!_applicationState.Value.IsBusySending)
            {
                WrapCall(_outlookControllerFacade.OnProcessWrite);
            }
        }
    }
}
