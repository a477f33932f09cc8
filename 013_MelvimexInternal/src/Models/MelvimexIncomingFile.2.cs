/*
 * Models one attachment of a received conversation and moves its bytes to disk or to memory. The
 * constructors record metadata and queue an opened-by lookup; auto-download or SaveAsAsync then
 * runs DownloadImpl on the temp CancelableTask, which registers the path with
 * DownloadAttachmentQueueUtil, truncates the file and fills it through DownloadFileAsync (a token
 * exchange, then a loop of content requests) or DownloadExternalFileAsync. Both routes pass their
 * bytes through SaveStreamAsync, which updates SaveProgress and DownloadSpeed and raises
 * ProgressChanged; the nested WeakEventManager relays that event to weak listeners. Status and
 * LocalCopy both treat a cache file whose length equals Size as finished. Close unhooks the
 * conversation and cancels both tasks.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Threading.Tasks;
using Melvimex.Common;
using Melvimex.Communication;
using Melvimex.Communication.Api.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Utils;
using Melvimex.Common.Types;
using Melvimex.Common.Model;
using Melvimex.Common.Model.Contracts;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net;
using Melvimex.OfficePlugin.Legacy;
using Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.Download;
using Melvimex.Http;
using Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.Download.Content;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Internal;
using Melvimex.Common.Logging;
using Melvimex.Common.Util;
using Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.OpenedBy;
using GetResponse = Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.OpenedBy.GetResponse;

namespace Melvimex.Internal.Models
{
    /// <summary>
    /// Attachment of a received conversation, either a service file (IsMelvimexFile) or an external
    /// link. Service downloads resume with HTTP Range requests; every download is written into a
    /// per-account cache folder or a chosen path.
    /// </summary>
    public class MelvimexIncomingFile : MelvimexBase, IMelvimexIncomingFile
    {
        /// <summary>
        /// Resolved once for the type; every hash that names a cache folder, a file name or an
        /// external id comes from this facade.
        /// </summary>
        private static IGeneralUtilsFacade _generalUtilsFacade = MelvimexCore.Get<IGeneralUtilsFacade>();

        private readonly CancelableTask _downloadTask;
        /// <summary>
        /// Every download started in this class runs on this task, so each start path first checks
        /// that no earlier run is still active.
        /// </summary>
        private readonly CancelableTask _tempDownloadTask;

        /// <summary>
        /// Read by StartAutoDownload as its first guard; StartAutoDownloadAsync writes the field
        /// directly and bypasses the property.
        /// </summary>
        private bool _autoDownload;
        private double _downloadSpeed;
        private string _localCopy;
        private long _openedBy;
        private double _saveProgress;
        private EIncomingFileStatus _status;

        public bool AddFileAsHtmlLinkToDecryptedMessage { get; set; }

        public bool AttachToNonMelvimexMessage { get; set; }

        public bool AutoDownload
        {
            get => _autoDownload;
            private set
            {
                if (_autoDownload != value)
                {
                    _autoDownload = value;
                }
            }
        }

        /// <summary>
        /// Recomputed on every read from the account's cache folder, an 8-character hash folder for
        /// IdOnServer and Name, so it needs Conversation to be set; the same id always maps to the
        /// same folder.
        /// </summary>
        public string AutoDownloadPath
        {
            get
            {
                string path = MelvimexLocations.GetMelvimexAttachmentsCacheFolder(Conversation.Account.AccountId);

                return CreatePathWithMaxLength(path, IdOnServer, Name);
            }
        }

        public IMelvimexIncomingConversation Conversation { get; }

        /// <summary>
        /// Raises ProgressChanged as well, although the event arguments carry only SaveProgress;
        /// listeners read the speed from this property.
        /// </summary>
        public double DownloadSpeed
        {
            get => _downloadSpeed;
            set
            {
                if (_downloadSpeed != value)
                {
                    _downloadSpeed = value;
                    OnProgressChanged();
                }
            }
        }

        public string ExternalUrl { get; }

        /// <summary>
        /// Binary megabytes, e.g. Size 3145728 gives 3.0.
        /// </summary>
        public double FileSizeInMb => Size / Math.Pow(1024, 2);

        public string IdOnServer { get; }

        public bool IsMelvimexFile { get; }

        /// <summary>
        /// With no explicit copy set, a cache file counts only when its length equals Size exactly,
        /// so a partial file left by an interrupted download is not reported.
        /// </summary>
        public string LocalCopy
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_localCopy) &&
                    File.Exists(AutoDownloadPath) &&
                    new FileInfo(AutoDownloadPath).Length == Size)
                {
                    return AutoDownloadPath;
                }

                return _localCopy;
            }
            set => _localCopy = value;
        }

        public long MessageIndex { get; }

        public string Name { get; }

        public GetOKContent OpenedByInfo { get; private set; }

        public event EventHandler<UploadProgressEventArgs> ProgressChanged;

        public WeakEventHandler<UploadProgressEventArgs> ProgressChangedWeak { get; set; }

        public double SaveProgress
        {
            get => _saveProgress;
            private set
            {
                if (_saveProgress != value)
                {
                    _saveProgress = value;
                    OnProgressChanged();
                }
            }
        }

        public long Size { get; set; }

        /// <summary>
        /// The getter can promote the status to Local when a complete cache file is found, so a
        /// read may return a different value than the last write.
        /// </summary>
        public EIncomingFileStatus Status
        {
            get
            {
                // This may happen if the application was terminated when the file was being downloaded
                if (_status != EIncomingFileStatus.Local &&
                    File.Exists(AutoDownloadPath) &&
                    new FileInfo(AutoDownloadPath).Length == Size)
                {
                    // Writes the field rather than the property, so this promotion raises no
                    // Status change notification.
                    _status = EIncomingFileStatus.Local;
                }

                return _status;
            }
            set
            {
                if (_status != value)
                {
                    _status = value;
                    OnPropertyChanged(EPropertyChanged.Status);
                }
            }
        }

        public bool SuccessfullyAttachedToNonMelvimexMessage { get; set; }

        public string FileType { get; }
        public bool IsMarkedAsInline { get; }

        /// <summary>
        /// For service files: Downloadable true gives PendingDownload, while false or null gives
        /// PendingAccess. The conversation subscription lets an access change restart
        /// auto-download, and Close removes it.
        /// </summary>
        public MelvimexIncomingFile(IMelvimexIncomingConversation conversation, FileInResponse fileResponse, long messageId) : this()
        {
            Conversation = conversation;
            Conversation.PropertyChanged += Conversation_PropertyChanged;
            IsMelvimexFile = true;

            Name = fileResponse.Name;
            IdOnServer = fileResponse.Id;
            Status = fileResponse.Downloadable == true ? EIncomingFileStatus.PendingDownload : EIncomingFileStatus.PendingAccess;
            Size = (long)fileResponse.Size;
            _openedBy = fileResponse.OpenedBy;
            FileType = fileResponse.FileType;
            MessageIndex = messageId;
            IsMarkedAsInline = fileResponse.Inline;

            UpdateOpenedBy();
        }

        /// <summary>
        /// For external links, Name and IdOnServer are both derived from hashes of the absolute
        /// URI, so the same URL always lands on the same cache path; Size defaults to 0 when
        /// unknown.
        /// </summary>
        public MelvimexIncomingFile(IMelvimexIncomingConversation conversation, Uri uri, long messageIndex, long size = 0) : this()
        {
            Conversation = conversation;
            Conversation.PropertyChanged += Conversation_PropertyChanged;
            IsMelvimexFile = false;

            Name = GetNameFromUri(uri);
            ExternalUrl = uri.AbsoluteUri;
            IdOnServer = GetIdFromUri(uri);
            Status = EIncomingFileStatus.OnExternalDomain;
            Size = size;
            _openedBy = 0;
            MessageIndex = messageIndex;

            UpdateOpenedBy();
        }

        /// <summary>
        /// Chained by both public constructors, so the tasks and the weak handler exist before any
        /// status or opened-by work runs.
        /// </summary>
        private MelvimexIncomingFile()
        {
            _downloadTask = new CancelableTask("DownloadQueue");
            _tempDownloadTask = new CancelableTask("DownloadQueue");
            ProgressChangedWeak = new WeakEventHandler<UploadProgressEventArgs>(this);
        }

        #region LoadContent

        /// <summary>
        /// Calculates the local file path to the AutoDownload folder, based on the given url.
        /// </summary>
        /// <param name="accountId">The current account id.</param>
        /// <param name="uri">the uri to calculate a safe local path for</param>
        public static string GetLocalFilePath(string accountId, Uri uri)
        {
            // Uses the same id and name derivation as the external-link constructor, so the result
            // equals AutoDownloadPath for a file built from this uri.
            string path = MelvimexLocations.GetMelvimexAttachmentsCacheFolder(accountId);

            return CreatePathWithMaxLength(path, GetIdFromUri(uri), GetNameFromUri(uri));
        }

        /// <summary>
        /// Gets the filename from the url. The filename will be a hash of the url, with the original extension.
        /// </summary>
        /// <param name="uri">the uri to calculate a safe file name for</param>
        public static string GetNameFromUri(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));

            // Taken from AbsolutePath, so the query and fragment are ignored: for
            // ".../report.pdf?x=1" the name is the first 8 hash characters plus ".pdf".
            var extension = Path.GetExtension(uri.AbsolutePath);

            return _generalUtilsFacade.CalculateSHA256Hash(uri.AbsoluteUri).Substring(0, 8) + extension;
        }
        #endregion

        /// <summary>
        /// Explicit interface member that routes weak subscriptions to the shared nested manager.
        /// </summary>
        void IWeakEventHandlerSource<UploadProgressEventArgs>.AddHandler(EventHandler<UploadProgressEventArgs> handler)
        {
            UploadProgressWeakEventManager.AddHandler(this, handler);
        }

        public void CancelDownload()
        {
            _downloadTask.Cancel();
            _tempDownloadTask.Cancel();
        }

        public void CancelTempDownload()
        {
            _tempDownloadTask.Cancel();
        }

        public override async Task Close()
        {
            // Base close runs first; afterwards the conversation is unhooked so a later Access
            // change no longer restarts a download.
            await base.Close();

            Conversation.PropertyChanged -= Conversation_PropertyChanged;
            _downloadTask.Cancel();
            _tempDownloadTask.Cancel();

            // Each wait is capped at 2 seconds, and any exception from waiting is swallowed so
            // Close always completes.
            try
            {
                _downloadTask.WaitForOldTasks(TimeSpan.FromSeconds(2));
                _tempDownloadTask.WaitForOldTasks(TimeSpan.FromSeconds(2));
            }
            catch
            {
            }
        }

        void IWeakEventHandlerSource<UploadProgressEventArgs>.RemoveHandler(EventHandler<UploadProgressEventArgs> handler)
        {
            UploadProgressWeakEventManager.RemoveHandler(this, handler);
        }

        public Task SaveAsAsync(string path)
        {
            _downloadTask.Cancel();
            // Set before the check below, so the status becomes PendingDownload even when no new
            // download starts.
            Status = EIncomingFileStatus.PendingDownload;

            // A new download starts only when no task exists or the previous one has reached a
            // final state; while one is still running, the method returns a completed task and
            // nothing is written to path.
            if (_tempDownloadTask.Task == null ||
                _tempDownloadTask.Task.Status == TaskStatus.RanToCompletion ||
                _tempDownloadTask.Task.Status == TaskStatus.Canceled ||
                _tempDownloadTask.Task.Status == TaskStatus.Faulted)
            {
                return _tempDownloadTask.StartNew(t => { DownloadImpl(t, path); });
            }

            return Task.CompletedTask;
        }

        public void SetAutoDownload(bool autoDownload, bool downloadingForDecryption)
        {
            // StartAutoDownload returns at once when the flag is false, so turning auto-download
            // off only stops future starts.
            AutoDownload = autoDownload;

            StartAutoDownload(downloadingForDecryption);
        }

        /// <summary>
        /// Unlike StartAutoDownload, this ignores the current flag, forces it on and awaits the
        /// download instead of starting it and forgetting it; a complete cache file or missing full
        /// access still ends it early.
        /// </summary>
        public async Task StartAutoDownloadAsync(bool downloadingForDecryption)
        {
            var path = AutoDownloadPath;

            if (File.Exists(path) && new FileInfo(path).Length == Size)
            {
                return;
            }

            if (!Conversation.Access.FullAccess)
            {
                return;
            }

            _autoDownload = true;

            // The folder must exist before DownloadImpl calls File.Create on the path.
            GeneralUtils.CreateFolderAndCheckPermissions(Path.GetDirectoryName(AutoDownloadPath)); await DownloadAutoAsync(AutoDownloadPath, downloadingForDecryption);

        }

        /// <summary>
        /// Always uses the service download route with progress reporting off. The stream is left
        /// positioned at its end, so callers must rewind it before reading, and it stays empty when
        /// the token request is refused.
        /// </summary>
        public async Task<MemoryStream> Download()
        {
            var stream = new MemoryStream();
            await DownloadFileAsync(CancellationToken.None, stream, true);

            return stream;
        }

        public void UpdateFile(FileInResponse fileResponse)
        {
            // A new lookup is queued only when the opened-by count has changed.
            if (_openedBy != fileResponse.OpenedBy)
            {
                _openedBy = fileResponse.OpenedBy;
                UpdateOpenedBy();
            }
        }

        public void UpdateOpenedBy()
        {
            // Lookups are serialized on a named queue; a failure or timeout is logged as a warning
            // and leaves the previous OpenedByInfo in place.
            _melvimexTaskScheduler.StartTaskOnQueue("OpenedByQueue", async () =>
            {
                try
                {
                    var response = await MelvimexCore.Get<IApiService>().Request(apiClient =>
                                apiClient.SharesIn.InShareUuid.FilesFileUuid.OpenedBy.Get(Conversation.ShareId, IdOnServer),
                            Conversation.Account)
                        .WithTimeout(Melvimex.Common.Resources.GeneralApiTimeout);

                    if (response.HasOKContent())
                    {
                        OpenedByInfo = response.ContentOK;
                        OnPropertyChanged(EPropertyChanged.OpenedByInfo);
                    }
                }
                catch (Exception e)
                {
                    _melvimexLogReporter.LogException(e, ELogLevel.Warning, Conversation.Account);
                }
            });
        }

        private static string CreatePathWithMaxLength(string path, string id, string fileName)
        {
            // Hashing the id into the folder name keeps two attachments with the same file name
            // from overwriting each other.
            string folderName = _generalUtilsFacade.CalculateSHA256Hash(id).Substring(0, 8);
            string folderPath = Path.Combine(path, folderName);

            return GeneralUtils.CreatePathWithMaxLength(folderPath, fileName);
        }

        private static string GetIdFromUri(Uri uri)
        {
            // Twice the length of the folder-name hash prefix, and used as IdOnServer for external
            // links.
            return _generalUtilsFacade.CalculateSHA256Hash(uri.AbsoluteUri).Substring(0, 16);
        }

        private void Conversation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // An access change, such as full access being granted, retries auto-download with the
            // decryption flag off.
            if (e.ChangedProperty == EPropertyChanged.Access)
            {
                StartAutoDownload(false);
            }
        }

        private async Task DownloadAutoAsync(string path, bool downloadingForDecryption)
        {
            // The await covers only a newly started run; if an earlier download is still active,
            // this returns at once without waiting for it.
            if (_tempDownloadTask.Task == null ||
                _tempDownloadTask.Task.Status == TaskStatus.RanToCompletion ||
                _tempDownloadTask.Task.Status == TaskStatus.Canceled ||
                _tempDownloadTask.Task.Status == TaskStatus.Faulted)
            {
                await _tempDownloadTask.StartNew(t => { DownloadImpl(t, path, downloadingForDecryption); });
            }
        }

        private async Task DownloadExternalFileAsync(CancellationToken token, Stream outputStream)
        {
            // DownloadData blocks and buffers the whole body in memory without observing the
            // token; SaveStreamAsync then copies it with total 0 and progress reporting off.
            using (var client = new WebClient())
            {
                using (Stream stream = new MemoryStream(client.DownloadData(ExternalUrl)))
                {
                    await SaveStreamAsync(token, stream, outputStream, 0, 0, true);
                }
            }
        }

        private async Task DownloadFileAsync(CancellationToken token, Stream outputStream, bool skipProgress = false)
        {
            var accessGrantToken = Conversation.Access.AccessGrant;

            // Throws instead of returning, so DownloadImpl and Download callers see the failure.
            if (!Conversation.Access.FullAccess || string.IsNullOrWhiteSpace(accessGrantToken))
            {
                throw new Exception("AccessRight incomplete");
            }

            var tokenResponse = await MelvimexCore.Get<IApiService>()
                .Request(apiClient => apiClient.SharesIn.InShareUuid.Download.Post(Conversation.ShareId
                    , new PostRequestParameter {Token = accessGrantToken})
                , Conversation.Account);

            // A refused token request writes nothing; on 401 the access grant is reset first.
            // DownloadImpl then finds the output shorter than Size and marks the file as failed.
            if (!tokenResponse.IsOK)
            {
                if (tokenResponse.StatusCode == HttpStatusCode.Unauthorized)
                {
                    await Conversation.Access.Reset();
                }

                return;
            }

            string downloadToken = tokenResponse.ContentOK.Token;

            // total starts as Size, and the loop condition needs total > 0, so a file with Size 0
            // writes no bytes.
            long total = Size;
            long downloaded = 0;

            // Each pass makes one content request and appends what it receives, until every byte
            // has arrived, cancellation is requested or a break ends it.
            while (downloaded < total && total > 0 && !token.IsCancellationRequested)
            {
                if (downloaded > 0)
                {
                    // Every pass after bytes have arrived waits one second first.
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }

                Stream downloadStream = null;

                try
                {
                    try
                    {
                        var headers = new System.Collections.Generic.Dictionary<string, string>();
                        if (downloaded > 0)
                        {
                            // Resumes after the bytes already written: with Size 1000 and 400
                            // received, the header is "bytes=400-999".
                            headers["Range"] = $"bytes={downloaded}-{total - 1}";
                        }

                        var response = await MelvimexCore.Get<IApiService>()
                            .Request(
                                apiClient => apiClient.SharesIn.InShareUuid.FilesFileUuid.Download.Content.Get(
                                    Conversation.ShareId
                                    , IdOnServer
                                    , downloadToken,
                                    headers: headers
                                    , token: token
                                    , completionOption: HttpCompletionOption.ResponseHeadersRead)
                            , Conversation.Account);

                        long starting;
                        // A 206 reply resumes at Content-Range From. A 200 reply is accepted only
                        // on the first pass, where total takes the Content-Length; after partial
                        // data a full body would duplicate bytes, so the loop stops.
                        if (response.StatusCode == HttpStatusCode.PartialContent)
                        {
                            ContentRangeHeaderValue contentRange = response.RawContent.Headers.ContentRange;
                            starting = contentRange.From ?? 0;
                        }
                        else if (response.StatusCode == HttpStatusCode.OK)
                        {
                            if (downloaded > 0)
                            {
                                break;
                            }

                            total = response.RawContent.Headers.ContentLength ?? Size;
                            starting = 0;
                        }
                        else
                        {
                            // Any other status ends the loop; 401 also resets the access grant so
                            // a later attempt requests a fresh one.
                            if (response.StatusCode == HttpStatusCode.Unauthorized)
                            {
                                await Conversation.Access.Reset();
                            }

                            break;
                        }

                        downloadStream = await response.RawContent.ReadAsStreamAsync();
                        // SaveStreamAsync returns only the bytes written in this pass, and adding
                        // them moves the next Range start forward.
                        downloaded += await SaveStreamAsync(token, downloadStream, outputStream, total, starting, skipProgress);
                    }
                    catch (Exception ex)
                    {
                        // A failure before any byte has arrived is logged and stops the loop; once
                        // some data exists, errors are swallowed and the loop tries again after
                        // its one-second delay until it finishes or is canceled.
                        if (downloaded == 0 && !token.IsCancellationRequested)
                        {
                            _melvimexLogReporter.LogException(ex, ELogLevel.Warning, Conversation.Account);
                            break;
                        }
                    }
                }
                finally
                {
                    downloadStream?.Close();
                }
            }
        }

        /// <summary>
        /// Runs synchronously on the task's thread and blocks on the async download with Wait. A
        /// path that DownloadAttachmentQueueUtil reports as already complete or in progress is
        /// skipped, so two starts for one path never write it together.
        /// </summary>
        private void DownloadImpl(CancellationToken cancelToken, string path, bool downloadingForDecryption = false)
        {
            if (DownloadAttachmentQueueUtil.IsFileDownloadCompleted(path) ||
                DownloadAttachmentQueueUtil.IsFileBeingDownloaded(path))
            {
                _melvimexLogReporter.LogMessage("File is already downloaded or being downloaded");
                return;
            }

            // Only a log entry; blocking with Wait on a thread that has a synchronization context
            // can deadlock async continuations, yet the download still proceeds.
            if (SynchronizationContext.Current != null)
            {
                _melvimexLogReporter.LogMessage("Expected this to be synchronization context-free");
            }

            try
            {
                DownloadAttachmentQueueUtil.AddFilePathToQueue(path, downloadingForDecryption);

                // File.Create truncates an existing file before writing.
                using (FileStream outputStream = File.Create(path))
                {
                    Status = EIncomingFileStatus.Downloading;

                    if (IsMelvimexFile)
                    {
                        DownloadFileAsync(cancelToken, outputStream).Wait();
                    }
                    else
                    {
                        DownloadExternalFileAsync(cancelToken, outputStream).Wait();
                    }

                    // Only service files are checked against Size; external downloads have no
                    // length check. The throw moves to the catch, which leaves the partial file on
                    // disk; because its length differs from Size, Status and LocalCopy do not
                    // treat it as complete.
                    if (cancelToken.IsCancellationRequested || (IsMelvimexFile && outputStream.Length < Size))
                    {
                        throw new Exception("Download incomplete");
                    }

                    LocalCopy = path;

                    DownloadAttachmentQueueUtil.FileDownloadComplete(path);

                    // Set only after the queue entry is marked complete.
                    Status = EIncomingFileStatus.Local;

                    // The non-short-circuit operator evaluates ShouldAttachFileToMail even when
                    // downloadingForDecryption is already true.
                    if (DownloadAttachmentQueueUtil.ShouldAttachFileToMail(path) | downloadingForDecryption)
                    {
                        Conversation.FileDownloadDone(this);
                    }
                }
            }
            catch (Exception ex)
            {
                // The path leaves the queue, so a later download of it is not dropped.
                DownloadAttachmentQueueUtil.RemoveFilePathFromQueue(path);
                Status = EIncomingFileStatus.Error;
                _melvimexLogReporter.LogException(ex, ELogLevel.Warning, Conversation.Account);
            }
        }

        private void OnProgressChanged()
        {
            // Arguments carry only SaveProgress; the same event fires for speed and progress
            // changes.
            ProgressChanged?.Invoke(this, new UploadProgressEventArgs { Progress = SaveProgress });
        }

        /// <summary>
        /// Copies in 4096-byte reads and returns the bytes written by this call. An error is thrown
        /// for the caller to log only when the count is zero and not canceled; otherwise the count
        /// so far is returned.
        /// </summary>
        private async Task<long> SaveStreamAsync(CancellationToken token, Stream downloadStream, Stream outputStream,
            long total = 0, long starting = 0, bool skipProgress = false)
        {
            long downloaded = 0;
            long readLast = 0;

            try
            {
                // Only a total of -1 or the skip flag turns progress reporting off.
                bool canReportProgress = total != -1 && !skipProgress;

                var watch = new Stopwatch();
                var watch2 = new Stopwatch();
                watch.Start();
                watch2.Start();

                using (Stream stream = downloadStream)
                {
                    var buffer = new byte[4096];
                    bool isMoreToRead = true;
                    do
                    {
                        if (token.IsCancellationRequested)
                        {
                            break;
                        }

                        int read;
                        read = await stream.ReadAsync(buffer, 0, buffer.Length, token);

                        if (read == 0)
                        {
                            isMoreToRead = false;
                        }
                        else
                        {
                            // Within one call downloaded counts from zero, so the first chunk
                            // always takes the plain-write branch, and after any plain write
                            // starting is set to total.
                            if (starting < downloaded && starting != 0)
                            {
                                long skip = downloaded - starting;
                                if (skip <= read)
                                {
                                    outputStream.Write(buffer, (int)skip, read);
                                    starting = total;
                                    downloaded += read - skip;
                                }
                                else
                                {
                                    starting += read;
                                }
                            }
                            else
                            {
                                outputStream.Write(buffer, 0, read);
                                downloaded += read;
                                starting = total;
                            }

                            if (canReportProgress)
                            {
                                // Progress is throttled to at most one update per 200 ms, e.g.
                                // 250000 of 1000000 bytes gives 0.25.
                                if (watch2.Elapsed.TotalMilliseconds > 200)
                                {
                                    watch2.Restart();
                                    SaveProgress = downloaded * 1.0 / (total * 1.0);
                                }
                            }
                        }

                        // Speed is sampled about every 0.4 s, even when progress reporting is off:
                        // 200000 new bytes over 0.5 s gives 400000 bytes per second.
                        if (watch.Elapsed.TotalSeconds > 0.4)
                        {
                            DownloadSpeed = (downloaded - readLast) / watch.Elapsed.TotalSeconds;
                            readLast = downloaded;
                            watch.Restart();
                        }
                    } while (isMoreToRead);
                }

                return downloaded;
            }
            catch (Exception)
            {
                if (downloaded == 0 && !token.IsCancellationRequested)
                {
                    throw;
                }
                return downloaded;
            }
            finally
            {
                downloadStream?.Close();
            }
        }

        private void SaveTemporaryImpl(CancellationToken cancelToken, string path)
        {
            try
            {
                using (FileStream outputStream = File.OpenWrite(path))
                {
                    DownloadFileAsync(cancelToken, outputStream, true).Wait();
                }
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex, ELogLevel.Warning, Conversation.Account);
            }
        }

        /// <summary>
        /// The fire-and-forget counterpart of StartAutoDownloadAsync, with the same cache and
        /// access guards plus the flag check; it is used from SetAutoDownload and on access
        /// changes.
        /// </summary>
        private void StartAutoDownload(bool downloadingForDecryption)
        {
            if (!_autoDownload)
            {
                return;
            }

            var path = AutoDownloadPath;

            if (File.Exists(path) && new FileInfo(path).Length == Size)
            {
                return;
            }

            if (!Conversation.Access.FullAccess)
            {
                return;
            }

            GeneralUtils.CreateFolderAndCheckPermissions(Path.GetDirectoryName(AutoDownloadPath));
            // Runs the download in the background, so callers return before any bytes are written.
            RunAndForget(() => DownloadAutoAsync(AutoDownloadPath, downloadingForDecryption));
        }

        /// <summary>
        /// A single instance per type, kept through GetCurrentManager and SetCurrentManager, holds
        /// subscribers weakly so they can be collected while a file still exists; it starts
        /// listening to a source's ProgressChanged when that source gets its first handler.
        /// </summary>
        private class UploadProgressWeakEventManager : WeakEventManager
        {
            private static UploadProgressWeakEventManager CurrentManager
            {
                get
                {
                    var managerType = typeof(UploadProgressWeakEventManager);
                    var manager = (UploadProgressWeakEventManager)GetCurrentManager(managerType);

                    if (manager == null)
                    {
                        manager = new UploadProgressWeakEventManager();
                        SetCurrentManager(managerType, manager);
                    }

                    return manager;
                }
            }

            private UploadProgressWeakEventManager()
            {
            }

            public static void AddHandler(IMelvimexBase source, EventHandler<UploadProgressEventArgs> handler)
            {
                if (source == null)
                {
                    throw new ArgumentNullException(nameof(source));
                }

                if (handler == null)
                {
                    throw new ArgumentNullException(nameof(handler));
                }

                CurrentManager.ProtectedAddHandler(source, handler);
            }

            public static void RemoveHandler(IMelvimexBase source, EventHandler<UploadProgressEventArgs> handler)
            {
                if (source == null)
                {
                    throw new ArgumentNullException(nameof(source));
                }

                if (handler == null)
                {
                    throw new ArgumentNullException(nameof(handler));
                }

                CurrentManager.ProtectedRemoveHandler(source, handler);
            }

            protected override ListenerList NewListenerList()
            {
                // A typed list that matches the UploadProgressEventArgs handlers passed to
                // ProtectedAddHandler.
                return new ListenerList<UploadProgressEventArgs>();
            }

            protected override void StartListening(object source)
            {
                // The source must implement IMelvimexIncomingFile, otherwise the cast yields null
                // and the subscription throws.
                var instance = source as IMelvimexIncomingFile;
                instance.ProgressChanged += OnPropertyChanged;
            }

            protected override void StopListening(object source)
            {
                var instance = source as IMelvimexIncomingFile;
                instance.ProgressChanged -= OnPropertyChanged;
            }

            private void OnPropertyChanged(object sender, UploadProgressEventArgs e)
            {
                DeliverEvent(sender, e);
            }
        }
    }
}
