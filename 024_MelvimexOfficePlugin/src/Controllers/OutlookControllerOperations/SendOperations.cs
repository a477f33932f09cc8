using System;
using Microsoft.Extensions.Options;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Configuration;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.WPF.Dialogs;
using Melvimex.Mail;
using Melvimex.Office.Interop.Mail;
using Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces;
using Melvimex.OfficePlugin.Controllers.OutlookUtils;
using Melvimex.OfficePlugin.Legacy;
using Melvimex.OfficePlugin.Mail;
using Melvimex.OfficePlugin.Models;
using Exception = System.Exception;

namespace Melvimex.OfficePlugin.Controllers.OutlookControllerOperations
{
    /// <summary>
    /// Runs on Outlook's ItemSend. A draft not sent through Melvimex goes out through Outlook once
    /// the monitoring checks allow it. A draft sent through Melvimex is checked and sent by its
    /// model (with the send dialog); then either Outlook sends it on (mail assisted submission) or
    /// Outlook's send is stopped and a copy is placed in the sender's sent items.
    /// </summary>
    internal class SendOperations : OperationsBase, ISendOperations
    {
        private readonly IRecipientOperations _recipientOperations;
        private readonly ISentFolderOperations _sentFolderOperations;
        private readonly IMailItemOperations _mailItemOperations;
        private readonly IUserPropertyStore _userPropertyStore;
        private readonly IMailIconUtilities _mailIconUtilities;
        private readonly IAttachmentOperations _attachmentOperations;
        private readonly IOutlookModeResolver _outlookModeResolver;
        private readonly IMailBodyProvider _mailBodyProvider;
        private readonly IRetryManager _retryManager;
        private readonly IApplicationState _applicationState;
        private readonly IMailHeaderStore _mailHeaderStore;
        private readonly ILogger _logger;

        public SendOperations(IRecipientOperations recipientOperations, ISentFolderOperations sentFolderOperations,
            IMailItemOperations mailItemOperations, IUserPropertyStore userPropertyStore, IMailIconUtilities mailIconUtilities,
            IAttachmentOperations attachmentOperations, IOutlookModeResolver outlookModeResolver, IMailBodyProvider mailBodyProvider,
            IRetryManager retryManager, IApplicationState applicationState, IMailHeaderStore mailHeaderStore, ILogger logger)
        {
            _recipientOperations = recipientOperations;
            _sentFolderOperations = sentFolderOperations;
            _mailItemOperations = mailItemOperations;
            _userPropertyStore = userPropertyStore;
            _mailIconUtilities = mailIconUtilities;
            _attachmentOperations = attachmentOperations;
            _outlookModeResolver = outlookModeResolver;
            _mailBodyProvider = mailBodyProvider;
            _retryManager = retryManager;
            _applicationState = applicationState;
            _mailHeaderStore = mailHeaderStore;
            _logger = logger;
        }

        public SendOperationResult ValidateAndSend(MailItem mail, IMelvimexMessageOutlookEmail message, bool skipCheckSendState = false)
        {
            var result = new SendOperationResult();
            if (mail == null || message == null)
            {
                return result;
            }

            // A second ItemSend while one is still being handled is stopped.
            if (!skipCheckSendState && _applicationState.Value.IsBusySending)
            {
                _logger.LogMessage("A send is already in progress; this send is stopped.");
                result.SendFlowCancelled = true;
                return result;
            }

            try
            {
                _applicationState.Value.IsBusySending = true;
                message.SetSendState(true);

                _recipientOperations.TrySyncMailRecipientsWithMelvimexModel(mail, message, true);

                if (!message.SendWithMelvimex)
                {
                    if (message.MonitoringEnabled &&
                        !_melvimexTaskScheduler.WaitContextFree(() => message.CheckIfAllowedToSendWithoutMelvimexAsync(new SendDialog(false))))
                    {
                        result.SendFlowCancelled = true;
                        return result;
                    }

                    _mailItemOperations.UpdateDLPHeader(mail, message);
                    message.LogSentWithoutMelvimex();
                    return result;
                }

                bool mailIsSentViaAms = MelvimexCore.Get<IOptionsMonitor<SystemConfiguration>>().CurrentValue.EnableMailAssistedSubmission;
                bool sent = _melvimexTaskScheduler.WaitContextFree(() => message.TrySendWithMelvimexAsync(new SendDialog(true), mailIsSentViaAms));
                if (!sent || message.MailCanceledWhileSending)
                {
                    result.SendFlowCancelled = true;
                    return result;
                }

                _mailIconUtilities.SetIcon(mail, message.MelvimexMessageId, MailIcon.Lock, false);

                if (mailIsSentViaAms)
                {
                    // Outlook sends the checked mail on.
                    _mailItemOperations.UpdateDLPHeader(mail, message);
                    return result;
                }

                result.SentViaApi = true;
                PlaceCopyInSentItems(mail, message);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, ELogLevel.Error, message?.Account);
                result.UnknownSendErrorOccurred = true;
            }
            finally
            {
                message.SetSendState(false);
                _applicationState.Value.IsBusySending = false;
            }

            return result;
        }

        /// <summary>
        /// The mail sent through the backend never reaches Outlook's sent items, so a copy (body,
        /// recipients and the Melvimex files) is created there.
        /// </summary>
        private void PlaceCopyInSentItems(MailItem mail, IMelvimexMessageOutlookEmail message)
        {
            try
            {
                var (body, _) = _mailBodyProvider.GetBody(mail, extractInlineImages: false);
                var mailData = _sentFolderOperations.CreateMailDataToPutInSentItemsFolder(mail, body, message, true);
                if (mailData == null || string.IsNullOrEmpty(mailData.FolderId))
                {
                    return;
                }

                var copy = FolderUtils.CreateMailInFolder(mailData.FolderId, mailData.StoreId, mailData.SenderAddress,
                    mailData.Subject, mailData.HtmlBody, mailData.Recipients, mailData.Attachments, mailData.UserProperties,
                    DateTime.Now);
                if (copy != null)
                {
                    _mailIconUtilities.SetIcon(copy, message.MelvimexMessageId, MailIcon.Lock, true);
                    ReleaserUtils.TryRelease(copy);
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, ELogLevel.Warning, message?.Account);
            }
        }
    }
}
