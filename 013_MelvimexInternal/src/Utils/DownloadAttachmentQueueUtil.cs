using System;
using System.Collections.Concurrent;

namespace Melvimex.Internal.Utils
{
    /// <summary>
    /// Keeps track, by local path, of the attachment downloads of this session: the ones running and
    /// the ones done, and whether each was asked for to be attached to the mail or only to be
    /// decrypted. A path is known from AddFilePathToQueue until RemoveFilePathFromQueue, so a second
    /// download of it meanwhile is skipped.
    /// </summary>
    public static class DownloadAttachmentQueueUtil
    {
        private sealed class QueuedDownload
        {
            public bool ForDecryption { get; set; }

            public bool Completed { get; set; }
        }

        private static readonly ConcurrentDictionary<string, QueuedDownload> _downloads =
            new ConcurrentDictionary<string, QueuedDownload>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Marks the path as being downloaded; downloadingForDecryption tells that the file is
        /// fetched only to be decrypted, not to be attached to the mail.
        /// </summary>
        public static void AddFilePathToQueue(string path, bool downloadingForDecryption)
        {
            _downloads[path] = new QueuedDownload { ForDecryption = downloadingForDecryption };
        }

        public static bool IsFileBeingDownloaded(string path)
        {
            return _downloads.TryGetValue(path, out QueuedDownload download) && !download.Completed;
        }

        public static bool IsFileDownloadCompleted(string path)
        {
            return _downloads.TryGetValue(path, out QueuedDownload download) && download.Completed;
        }

        public static void FileDownloadComplete(string path)
        {
            if (_downloads.TryGetValue(path, out QueuedDownload download))
            {
                download.Completed = true;
            }
        }

        /// <summary>
        /// Forgets the path, so a download of it that failed can be started again.
        /// </summary>
        public static void RemoveFilePathFromQueue(string path)
        {
            _downloads.TryRemove(path, out _);
        }

        /// <summary>
        /// True when the path was queued to be attached to the mail rather than only decrypted.
        /// </summary>
        public static bool ShouldAttachFileToMail(string path)
        {
            return _downloads.TryGetValue(path, out QueuedDownload download) && !download.ForDecryption;
        }
    }
}
