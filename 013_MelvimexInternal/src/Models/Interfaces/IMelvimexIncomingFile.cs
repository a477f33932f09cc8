/*
 * Contract for a file received in a conversation. It covers its server id, external URL, local
 * copy, status and download or save progress, and it can be saved to a path, downloaded
 * automatically or cancelled. Progress is reported through an event or a weak handler that uses
 * UploadProgressEventArgs, the same argument type as outgoing files. Each file points back to its
 * conversation and carries a message index and opened-by details.
 */
using System;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.OpenedBy;
using Melvimex.Common.Model;
using Melvimex.Common.Model.Contracts;

namespace Melvimex.Internal.Models.Interfaces
{
    public interface IMelvimexIncomingFile : IMelvimexBase, IWeakEventHandlerSource<UploadProgressEventArgs>
    {
        bool AddFileAsHtmlLinkToDecryptedMessage { get; set; }

        bool AttachToNonMelvimexMessage { get; set; }

        bool AutoDownload { get; }

        string AutoDownloadPath { get; }

        IMelvimexIncomingConversation Conversation { get; }

        double DownloadSpeed { get; set; }

        string ExternalUrl { get; }

        double FileSizeInMb { get; }

        string IdOnServer { get; }

        bool IsMelvimexFile { get; }

        string LocalCopy { get; set; }

        string Name { get; }

        bool IsMarkedAsInline { get; }

        GetOKContent OpenedByInfo { get; }

        WeakEventHandler<UploadProgressEventArgs> ProgressChangedWeak { get; set; }

        double SaveProgress { get; }

        long MessageIndex { get; }

        long Size { get; set; }

        /// <summary>
        /// Status has a setter here, while IMelvimexFile.Status is read-only.
        /// </summary>
        EIncomingFileStatus Status { get; set; }

        bool SuccessfullyAttachedToNonMelvimexMessage { get; set; }

        event EventHandler<UploadProgressEventArgs> ProgressChanged;

        void CancelDownload();

        void CancelTempDownload();

        Task SaveAsAsync(string path);

        /// <summary>
        /// Turns auto-download on or off, with a separate flag for downloads made for decryption.
        /// </summary>
        void SetAutoDownload(bool autoDownload, bool downloadingForDecryption);

        Task StartAutoDownloadAsync(bool downloadingForDecryption);

        /// <summary>
        /// Updates the file from a server FileInResponse.
        /// </summary>
        void UpdateFile(FileInResponse fileResponse);

        void UpdateOpenedBy();
        string FileType { get;  }
    }
}
