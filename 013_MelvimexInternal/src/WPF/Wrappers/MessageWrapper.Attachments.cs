/*
 * Holds the attachment list of one message wrapper and saves those attachments to a folder the
 * user picks. The constructor keeps the conversation's non-inline files that the message
 * references and sorts them by name. The visibility and download properties derive from the
 * message's revoke and delete state. DownloadAttachments adds the files of quoted messages and
 * asks for a folder. It then saves every file at once under unique names, drives CanDownloadAll
 * and DownloadingAll through callbacks, and finally starts a process on the folder path. The save
 * methods are static and take callbacks so they can run without an instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Melvimex.Common;
using Melvimex.Common.Types;
using Melvimex.Communication.Api.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Utils;
using Melvimex.Localization.Provider;

namespace Melvimex.Internal.WPF.Wrappers
{
    public class MessageWrapperAttachments : NotifyImpl
    {
        private bool _canDownloadAll = false;
        private bool _downloadingAll;

        public string AttachmentsText
        {
            get
            {
                // A count of exactly 1 uses the singular resource, while 0 and 2 or more use the
                // plural one. Both formats receive the count as their argument.
                if (Files.Count == 1)
                {
                    return String.Format(ResourceProvider.GetString("melvimexGeneralUICountAttachment_Text"), Files.Count);
                }
                else
                {
                    return String.Format(ResourceProvider.GetString("melvimexGeneralUICountAttachments_Text"), Files.Count);
                }
            }
        }
        public bool CanDownloadAll
        {
            get => _canDownloadAll;
            set
            {
                if(_canDownloadAll != value)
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
        /// A revoked message never allows downloading, even when the current user revoked it,
        /// though ShowAttachments may still list its files.
        /// </summary>
        public bool CanDownloadAttachments => !Wrapper.RevokeDeleteStatus.IsRevoked && Files.Any();
        public bool ShowAttachments
        {
            get
            {
                // Example: a message revoked by me and not deleted gives true, so its attachments
                // stay visible. The same message revoked by someone else gives false and hides
                // them.
                bool isRevokedAndByMe = !Wrapper.RevokeDeleteStatus.IsDeleted && Wrapper.RevokeDeleteStatus.IsRevokedByMe;

                return (isRevokedAndByMe || !Wrapper.RevokeDeleteStatus.IsRevoked) && Files.Any();
            }
        }

        public MessageWrapper Wrapper { get; }
        public ObservableCollection<MelvimexIncomingFileWrapper> Files { get; } = new ObservableCollection<MelvimexIncomingFileWrapper>();

        public MessageWrapperAttachments(Dispatcher dispatcher, MessageWrapper messageWrapper) : base(dispatcher)
        {
            Wrapper = messageWrapper;
            // The second OrderBy becomes the primary key. Because OrderBy is stable, IdOnServer
            // only breaks ties. Example: files b(1), a(3), a(2) end up in the order a(2), a(3),
            // b(1).
            Wrapper.ZivMessage.Conversation.Files
                    .Where(f => !f.Value.IsMarkedAsInline && Wrapper.Message.Files.Any(g => g.Id == f.Value.IdOnServer))
                    .Select(f => new MelvimexIncomingFileWrapper(f.Value, dispatcher))
                    .ToList()
                    .OrderBy(f => f.Item.IdOnServer)
                    .OrderBy(f => f.Item.Name)
                    .Map(Files.Add);

            // Cant download all after adding one file from quoted messages
            CanDownloadAll = Files.Count > 1;
        }

        public static async Task DownloadAttachmentsImpl(Action<bool> canDownloadAll, Action<bool> downloadingAll, List<MelvimexIncomingFileWrapper> files)
        {
            // The result is null when the dialog returns null or an empty list.
            // SaveAttachmentsToDisk then returns without work, and the check below skips opening a
            // folder.
            var folder = MelvimexCore.Get<Common.Interfaces.IUIController>().ShowSelectFolderToAttachDialog(false)?.FirstOrDefault();
            await SaveAttachmentsToDisk(folder, canDownloadAll, downloadingAll, files);

            // This runs only after the awaited save, including its completion continuation, has
            // finished.
            if (!string.IsNullOrWhiteSpace(folder) && Directory.Exists(folder))
                Process.Start(folder);
        }

        public void DownloadAttachments()
        {
            // The callbacks are created on first use inside the call. They write this instance's
            // properties, so the static save code updates this wrapper's bindings.
            Action<bool> canDownloadAll = null;
            Action<bool> downloadingAll = null;

            // The file list is captured before the wrapped call runs. Union drops duplicate
            // wrappers, and a null QuotedMessages contributes no files.
            List<MelvimexIncomingFileWrapper> files = [.. Files.Union(Wrapper.QuoteInformation.QuotedMessages?.SelectMany(model => model.QuoteFiles) ?? Enumerable.Empty<MelvimexIncomingFileWrapper>())];

            CallWrapper.WrapCall(async () =>
            {
                await DownloadAttachmentsImpl(canDownloadAll ?? (canDownloadAll = b => CanDownloadAll = b), downloadingAll ?? (downloadingAll = b => DownloadingAll = b), files);
            });
        }

        public static async Task SaveAttachmentsToDisk(string folder, Action<bool> canDownloadAll, Action<bool> downloadingAll, List<MelvimexIncomingFileWrapper> files)
        {
            // With no usable folder, nothing is saved and neither flag changes.
            if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder))
                return;

            try
            {
                canDownloadAll(false);
                // The downloading-all state only turns on when there is more than one file, so a
                // single download never shows it.
                downloadingAll(files.Count > 1);
                var fileNames = new HashSet<string>();
                // ToArray forces the lazy Select, so names are generated one by one in order.
                // fileNames collects each chosen path, so two attachments with the same name in
                // one batch get distinct paths.
                var tasks = files.Select(f =>
                {
                    var fileName = FileInfoUtils.GenerateUniqueFileName(Path.Combine(folder, ToLocalFileName(f.Item.Name)), fileNames);
                    fileNames.Add(fileName);
                    return f.Item.SaveAsAsync(fileName);
                }).Where(t => t != null).ToArray();

                if (tasks is null || !tasks.Any())
                    return;

                // ContinueWhenAll waits until every save task has finished, whether it succeeded
                // or faulted. The continuation restores CanDownloadAll to whether there is more
                // than one file and clears DownloadingAll.
                await Task.Factory.ContinueWhenAll(tasks, _ =>
                  {
                      try
                      {
                          canDownloadAll(files.Count > 1);
                          downloadingAll(false);
                      }
                      catch (Exception ex)
                      {
                          MelvimexCore.Get<Common.Interfaces.ILogger>().LogException(ex);
                      }
                  });
            }
            catch (Exception e)
            {
                // Errors while starting the saves are logged at Fatal level and are not rethrown.
                MelvimexCore.Get<Common.Interfaces.ILogger>().LogException(e, Common.Types.ELogLevel.Fatal);
            }
        }

        /// <summary>
        /// Every character invalid in a file name becomes '_'. A name made only of dots and spaces
        /// gets its dots replaced. Examples: "a:b.txt" becomes "a_b.txt", ".." becomes "__", and
        /// null becomes an empty string.
        /// </summary>
        private static string ToLocalFileName(string name)
        {
            var invalidChars = Path.GetInvalidFileNameChars();
            var fileName = new string((name ?? string.Empty).Select(c => invalidChars.Contains(c) ? '_' : c).ToArray());
            if (fileName.Length > 0 && fileName.Trim('.', ' ').Length == 0)
                fileName = fileName.Replace('.', '_');
            return fileName;
        }
    }
}
