using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Internal.Models;
using Melvimex.Internal.Utils;
using Melvimex.Localization.Provider;

namespace Melvimex.Internal.WPF.Wrappers
{
    /// <summary>
    /// Wrapper for the attachments of a MessageInformation
    /// </summary>
    public class MessageWrapperAttachments : NotifyImpl
    {
        private bool _canDownloadAll;
        private bool _downloadingAll;

        public string AttachmentsText
        {
            get
            {
                // Exactly one file uses the singular text; zero and two or more use the plural
                // text.
                var key = Files.Count == 1 ? "melvimexGeneralUICountAttachment_Text" : "melvimexGeneralUICountAttachments_Text";
                return string.Format(ResourceProvider.GetString(key), Files.Count);
            }
        }

        public bool CanDownloadAll
        {
            get => _canDownloadAll;
            set
            {
                if (_canDownloadAll != value)
                {
                    _canDownloadAll = value;
                    OnPropertyChanged(nameof(CanDownloadAll));
                }
            }
        }

        public bool DownloadingAll
        {
            get => _downloadingAll;
            set
            {
                if (_downloadingAll != value)
                {
                    _downloadingAll = value;
                    OnPropertyChanged(nameof(DownloadingAll));
                }
            }
        }

        /// <summary>
        /// This property is needed for a XAML binding
        /// </summary>
        public bool CanDownloadAttachments => !Wrapper.RevokeDeleteStatus.IsRevoked && Files.Any();

        /// <summary>
        /// Attachments are shown when the message is not revoked, or when the current user revoked
        /// it and it is not deleted. In both cases there must be at least one file.
        /// </summary>
        public bool ShowAttachments => ((!Wrapper.RevokeDeleteStatus.IsDeleted && Wrapper.RevokeDeleteStatus.IsRevokedByMe) || !Wrapper.RevokeDeleteStatus.IsRevoked) && Files.Any();

        public MessageWrapper Wrapper { get; }

        public ObservableCollection<MelvimexIncomingFileWrapper> Files { get; } = new ObservableCollection<MelvimexIncomingFileWrapper>();

        public MessageWrapperAttachments(Dispatcher dispatcher, MessageWrapper messageWrapper) : base(dispatcher)
        {
            Wrapper = messageWrapper;

            // Keeps only conversation files that are not inline and whose server id is among this
            // message's files. The second OrderBy replaces the first as the main key. Because
            // OrderBy is stable, IdOnServer still breaks ties between equal names: names a, a, b
            // with ids 2, 1, 3 end up as a(1), a(2), b(3).
            Wrapper.ZivMessage.Conversation.Files
                .Where(f => !f.Value.IsMarkedAsInline && Wrapper.Message.Files.Any(g => g.Id == f.Value.IdOnServer))
                .Select(f => new MelvimexIncomingFileWrapper(f.Value, dispatcher))
                .ToList()
                .OrderBy(f => f.Item.IdOnServer)
                .OrderBy(f => f.Item.Name)
                .Map(Files.Add);

            // "Download all" is only offered for two or more files.
            CanDownloadAll = Files.Count > 1;
        }

        /// <summary>
        /// Asks for a folder, saves the given files in it and opens the folder.
        /// </summary>
        /// <param name="canDownloadAll">Action which sets if all files can be downloaded or not.</param>
        /// <param name="downloadingAll">Action which sets if a download has been started or has completed.</param>
        /// <param name="files">The list of files to download.</param>
        public static async Task DownloadAttachmentsImpl(Action<bool> canDownloadAll, Action<bool> downloadingAll, List<MelvimexIncomingFileWrapper> files)
        {
            // Only the first selected folder is used. A cancelled dialog gives null, so nothing is
            // saved and no folder is opened.
            var folder = (MelvimexCore.Get<IUIController>().ShowSelectFolderToAttachDialog(notifyPolicy: false))?.FirstOrDefault();
            await SaveAttachmentsToDisk(folder, canDownloadAll, downloadingAll, files);
            if (!string.IsNullOrWhiteSpace(folder))
            {
                // Starting a process on a directory path opens it in the shell's file browser.
                Process.Start(folder);
            }
        }

        /// <summary>
        /// Opens a File Dialog window to select the download folder and downloads all files in the conversation
        /// </summary>
        public void DownloadAttachments()
        {
            // Adds the files of quoted messages. Union drops duplicates by the wrapper's equality.
            // With no quoted messages, only this message's files are downloaded.
            var files = Files.Union(Wrapper.QuoteInformation.QuotedMessages?.SelectMany(model => model.QuoteFiles) ?? Enumerable.Empty<MelvimexIncomingFileWrapper>()).ToList();
            CallWrapper.WrapCall(async () => await DownloadAttachmentsImpl(b => { CanDownloadAll = b; }, b => { DownloadingAll = b; }, files));
        }

        /// <summary>
        /// Downloads and save the given files in a folder on the disk. Sets bindable flags when downloading, so buttons can be disabled.
        /// </summary>
        /// <param name="folder">The folder to save the file(s) in.</param>
        /// <param name="canDownloadAll">Action to toggle the Button to download all files</param>
        /// <param name="downloadingAll">Action which sets if a download has been started or has completed.</param>
        /// <param name="files">List of files to download</param>
        public static async Task SaveAttachmentsToDisk(string folder, Action<bool> canDownloadAll, Action<bool> downloadingAll, List<MelvimexIncomingFileWrapper> files)
        {
            // An empty or missing folder returns before any flag is changed.
            if (string.IsNullOrWhiteSpace(folder) || !System.IO.Directory.Exists(folder))
            {
                return;
            }

            try
            {
                canDownloadAll(false);
                // The downloading flag is only raised for downloads of more than one file.
                downloadingAll(files.Count > 1);

                // Collects the paths chosen in this batch, so two attachments with the same name
                // get distinct paths. GetFileName keeps only the name part of the attachment name.
                var fileNames = new HashSet<string>();
                // Select is lazy, so names are generated and saves started one by one when ToArray
                // runs. Each name is added to the set before the next one is generated.
                var downloadTasks = files.Select(f =>
                {
                    var fileName = FileInfoUtils.GenerateUniqueFileName(System.IO.Path.Combine(folder, System.IO.Path.GetFileName(f.Item.Name)), fileNames);
                    fileNames.Add(fileName);
                    return f.Item.SaveAsAsync(fileName);
                }).Where(t => t != null).ToArray();

                if (downloadTasks != null && !downloadTasks.Any())
                {
                    return;
                }

                // Runs once every save has finished, whether or not any of them failed, and then
                // restores the button flags.
                await Task.Factory.ContinueWhenAll(downloadTasks, _ =>
                {
                    try
                    {
                        canDownloadAll(files.Count > 1);
                        downloadingAll(false);
                    }
                    catch (Exception e)
                    {
                        MelvimexCore.Get<ILogger>().LogException(e);
                    }
                });
            }
            catch (Exception e)
            {
                // Exceptions from this method are logged at Debug level only.
                MelvimexCore.Get<ILogger>().LogException(e, ELogLevel.Debug);
            }
        }
    }
}
