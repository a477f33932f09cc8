/*
 * Lets the sender of a message download a proof-of-delivery report, or a recipient download a
 * proof-of-receipt report, and saves it to a file. The constructor fixes the role once: both flags
 * require the account's HasProofOfDelivery, and at most one of them can be true.
 * RelayToShowProofOfDeliveryReport asks for a path through a save dialog, while
 * DownloadProofOfDeliveryReport takes the path from the caller. Both paths end in DownloadFile,
 * which fetches a download token, then the content, and writes it to disk. Failures are logged
 * rather than thrown.
 */
using System.Threading.Tasks;
using Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Logs.Download;
using Content = Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Logs.Download.Content;
using Melvimex.Http;
using Melvimex.Messages;
using Melvimex.Internal.Utils;
using Melvimex.Communication.Api.Base;
using Melvimex.Localization.Provider;
using System;
using Melvimex.Accounts;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Common;
using Melvimex.Common.Types;
using Melvimex.Common.Interfaces;
using System.IO;

namespace Melvimex.Internal.WPF.Wrappers;

/// <summary>
/// Extensions of <see cref="MessageWrapper"/>, handling proof of delivery/receipt reports.
/// </summary>
public class MessageWrapperProofOfDelivery
{
    #region 1) Declarations --------------------------------------------------
        #region 1a) Private ---------------------------------------------------
    private readonly bool _canRequestProofOfDelivery;
    private readonly bool _canRequestProofOfReceipt;
    private readonly string _accountId;
    private readonly CancelableTask _downloadTask;
    private readonly MessageWrapper _wrapper;
    #endregion
    #region 1b) Public ----------------------------------------------------
    /// <summary>
    /// Indicates if the account has module: Proof of Delivery.
    /// </summary>
    public bool HasProofOfDeliveryModule => _canRequestProofOfDelivery || _canRequestProofOfReceipt;
    /// <summary>
    /// Give button text depending if you are the sender or recipient.
    /// </summary>
    public string TextForProofOfDeliveryReceiptDownloadButton =>
        !_canRequestProofOfDelivery ?
            ResourceProvider.GetString("melvimexProofOfReceiptReport_Text") :
            ResourceProvider.GetString("melvimexProofOfDeliveryReport_Text");
    #endregion
    #endregion

    #region 2) Constructors --------------------------------------------------
    /// <summary>
    /// Default constructor
    /// </summary>
    /// <param name="isOwner">indicates if you are the sender of a message or not</param>
    public MessageWrapperProofOfDelivery(MessageWrapper wrapper, bool isOwner)
    {
        _wrapper = wrapper;
        _canRequestProofOfDelivery = isOwner && wrapper.ZivMessage.Account.HasProofOfDelivery;
        _canRequestProofOfReceipt = !isOwner && wrapper.ZivMessage.Account.HasProofOfDelivery;
        // A sender passes no recipient to the token request, and a recipient passes its own
        // account id. The recipient case needs the account to implement INonPIAccount; otherwise
        // this cast throws out of the constructor.
        _accountId = isOwner ? null : ((INonPIAccount)wrapper.ZivMessage.Account).AccountId;
        _downloadTask = new CancelableTask();
    }
    #endregion

    /// <summary>
    /// On button click, start downloading
    /// </summary>
    public async Task RelayToShowProofOfDeliveryReport()
    {
        try
        {
            // Open file dialog
            var suggestedFileName = _wrapper.ZivMessage.GetMessageInfo(_wrapper.Message.Id, false, true, true, false, " - ", 200) + " - " +
                (_canRequestProofOfDelivery ?
                    ResourceProvider.GetString("melvimexProofOfDeliveryDownload_FileName") :
                    ResourceProvider.GetString("melvimexProofOfReceiptDownload_FileName"));
            // The suggested name is the message info text, then " - ", then a localized suffix
            // chosen by role: delivery for the sender and receipt for a recipient.
            var path = MelvimexCore.Get<IUIController>().ShowSaveFileAsDialog(suggestedFileName);
            // A null or whitespace path means the dialog was dismissed, and nothing is downloaded.
            if (!string.IsNullOrWhiteSpace(path))
            {
                // Begin download
                await this._downloadTask.StartNew(async (cancelToken) =>
                {
                    await DownloadFile(path);
                });
            }
        }
        catch (Exception ex)
        {
            // DownloadFile catches and logs its own exceptions, so this handler only sees failures
            // raised before it, such as from the dialog or from building the file name.
            MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Warning, _wrapper.ZivMessage.Account);
        }
    }

    /// <summary>
    /// Download the Proof of Delivery/Receipt document
    /// </summary>
    public async Task DownloadProofOfDeliveryReport(string filePath)
    {
        try
        {
            // No dialog is shown here, and an empty or whitespace path does nothing.
            if (!string.IsNullOrWhiteSpace(filePath))
            {
                // Begin download
                await DownloadFile(filePath);
            }
        }
        catch (Exception ex)
        {
            MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Warning, _wrapper.ZivMessage.Account);
        }
    }

    /// <summary>
    /// Get the suggested file name for extracting the PoD document.
    /// </summary>
    public string GetSuggestedPodFileName
    {
        // Uses the proof-of-delivery suffix whatever the role, unlike the name built in
        // RelayToShowProofOfDeliveryReport.
        get => _wrapper.ZivMessage.GetMessageInfo(_wrapper.Message.Id, false, true, true, false, " - ", 200) + " - " +
                    ResourceProvider.GetString("melvimexProofOfDeliveryDownload_FileName");
    }

    /// <summary>
    /// Download the Proof of Delivery/Receipt report to disk.
    /// </summary>
    private async Task DownloadFile(string path)
    {
        // Two requests are needed. The first returns a download token for this message and
        // recipient, and the second exchanges that token for the report content. Both use the
        // account's access token, so the account must implement ITokenOwner; a failed cast lands
        // in the catch below.
        try
        {
            // Request download token
            var tokenResponse = await MelvimexCore.Get<IApiService>().Request<GetResponse>(apiClient =>
                apiClient.Conversations.ConversationByUuid.Messages.MessageById.Logs.Download.Get(
                    conversationUuid: this._wrapper.ZivMessage.Conversation.ConversationId,
                    messageId: this._wrapper.Message.Id,
                    recipient: this._accountId),
                ((ITokenOwner)this._wrapper.ZivMessage.Account).AccessToken);

            // A non-OK response is logged at Info level and returns before any file is created, so
            // a failed request leaves nothing on disk.
            if (!tokenResponse.IsOK)
            {
                MelvimexCore.Get<ILogger>().LogMessage("Failed to get a download token for the 'Proof of Delivery/Receipt' report.", ELogLevel.Info, (INonPIAccount)_wrapper.ZivMessage.Account);
                return;
            }

            // Request download
            var downloadToken = tokenResponse.ContentOK.Token;
            var downloadResponse = await MelvimexCore.Get<IApiService>().Request<Content.GetResponse>(apiClient =>
                apiClient.Conversations.ConversationByUuid.Messages.MessageById.Logs.Download.Content.Get(
                    conversationUuid: this._wrapper.ZivMessage.Conversation.ConversationId,
                    messageId: this._wrapper.Message.Id,
                    downloadToken: downloadToken),
                ((ITokenOwner)this._wrapper.ZivMessage.Account).AccessToken);

            // The same early return applies to the content request; the file is created only after
            // both requests succeed.
            if (!downloadResponse.IsOK)
            {
                MelvimexCore.Get<ILogger>().LogMessage("Failed to download the 'Proof of Delivery/Receipt' report.", ELogLevel.Info, (INonPIAccount)_wrapper.ZivMessage.Account);
                return;
            }

            // Save to disk
            using (var writeStream = File.Create(path))
            {
                // File.Create above replaces any existing file at the path, and the response body
                // is then copied into it synchronously.
                var readStream = await downloadResponse.RawContent.ReadAsStreamAsync();
                try
                {
                    // Copy content to file
                    readStream.CopyTo(writeStream);
                }
                finally
                {
                    // The response stream is released even if copying fails, while the using block
                    // closes the file stream.
                    readStream?.Dispose();
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception here, including I/O errors while writing, is logged at Warning level
            // with the account and not rethrown, so callers cannot tell success from failure.
            MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Warning, _wrapper.ZivMessage.Account);
        }

    }
}
