/*
 * Represents one attachment of an incoming conversation and downloads it, either from the service
 * or from an external URL. Both download kinds run on the `_tempDownloadTask` queue through
 * `DownloadImpl`. `DownloadImpl` writes to a target path by way of `DownloadFileAsync`, which
 * exchanges a token and then fetches ranged chunks, or by way of `DownloadExternalFileAsync`.
 * `SaveStreamAsync` copies the bytes and raises `ProgressChanged` as progress and speed change.
 * `Status` and `LocalCopy` are derived again from the account's attachment cache file, which
 * counts as complete when its length equals `Size`. Auto-download starts from `SetAutoDownload`,
 * from `StartAutoDownloadAsync`, or when the conversation reports an `IsReadOnly` change, and
 * `Close` detaches that subscription and stops the queues.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Model;
using Melvimex.Common.Model.Contracts;
using Melvimex.Common.Types;
using Melvimex.Communication;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.Download.Content;
using Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.OpenedBy;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Utils;
using Melvimex.OfficePlugin.Legacy;
using static Melvimex.Common.Resources;

using DownloadPostResponse = Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.Download.PostResponse;
using DownloadPostRequestParameter = Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.Download.PostRequestParameter;
using FileDownloadGetResponse = Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.Download.Content.GetResponse;
using OpenedByGetOKContent = Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.OpenedBy.GetOKContent;
using ELogLevel = Melvimex.Common.Types.ELogLevel;

namespace Melvimex.Internal.Models
{
    /// <summary>
    /// One attachment of an incoming conversation. It is either a file held by the service
    /// (IsMelvimexFile) or a file behind an external URL, whose name and id are both derived from
    /// the URL.
    /// </summary>
    public class MelvimexIncomingFile: MelvimexBase, IMelvimexIncomingFile
    {
        /// <summary>
        /// Shared by all instances; supplies the SHA-256 hash strings used to build ids, file names
        /// and cache folder names.
        /// </summary>
        private static readonly IGeneralUtilsFacade _generalUtilsFacade = MelvimexCore.Get<IGeneralUtilsFacade>();
        /// <summary>
        /// Only ever cancelled, by `CancelDownload`, `Close` and `SaveAsAsync`; downloads
        /// themselves are started on `_tempDownloadTask`.
        /// </summary>
        private readonly CancelableTask _downloadTask;
        /// <summary>
        /// Runs both user saves and auto-downloads; a new download starts on it only when no task
        /// exists or the previous one has completed, been cancelled or faulted.
        /// </summary>
        private readonly CancelableTask _tempDownloadTask;
        private bool _autoDownload;
        private double _downloadSpeed;
        /// <summary>
        /// Path of the last completed download; `LocalCopy` falls back to the cache path when this
        /// is blank.
        /// </summary>
        private string _localCopy;
        /// <summary>
        /// `OpenedBy` value from the last server response; `UpdateFile` refetches `OpenedByInfo`
        /// only when it changes.
        /// </summary>
        private long _openedBy;
        private double _saveProgress;
        private EIncomingFileStatus _status;

        /// <summary>
        /// Lets handlers subscribe to `ProgressChanged` through the WPF weak event pattern, so the
        /// file does not keep its listeners alive.
        /// </summary>
        private class UploadProgressWeakEventManager : WeakEventManager
        {
            private UploadProgressWeakEventManager()
            {
            }

            /// <summary>
            /// One manager per manager type, created on first use and registered with
            /// `WeakEventManager`, so all files share it.
            /// </summary>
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

            /// <summary>
            /// Hands each `ProgressChanged` raised by a file on to the weak listeners registered
            /// for that file.
            /// </summary>
            private void OnPropertyChanged(object sender, UploadProgressEventArgs e)
            {
                DeliverEvent(sender, e);
            }

            protected override ListenerList NewListenerList()
            {
                return new ListenerList<UploadProgressEventArgs>();
            }

            /// <summary>
            /// Called by `WeakEventManager` when the first weak handler for a source is added;
            /// `StopListening` undoes it after the last is removed.
            /// </summary>
            protected override void StartListening(object source)
            {
                var typedSource = source as IMelvimexIncomingFile;
                typedSource.ProgressChanged += OnPropertyChanged;
            }

            protected override void StopListening(object source)
            {
                var typedSource = source as IMelvimexIncomingFile;
                typedSource.ProgressChanged -= OnPropertyChanged;
            }
        }

        /// <summary>
        /// Raised when `SaveProgress` or `DownloadSpeed` changes; the arguments always carry the
        /// save progress.
        /// </summary>
        public event EventHandler<UploadProgressEventArgs> ProgressChanged;

        public bool AddFileAsHtmlLinkToDecryptedMessage { get; set; }
        public bool AttachToNonMelvimexMessage { get; set; }

        /// <summary>
        /// The setter only stores the flag; downloads are started by `SetAutoDownload`, not here.
        /// </summary>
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
        /// Computed on each access: account cache folder, then a folder named by 8 characters of
        /// the hash of `IdOnServer`, then `Name`, with the total length capped by `GeneralUtils`.
        /// </summary>
        public string AutoDownloadPath
        {
            get
            {
                var path = MelvimexLocations.GetMelvimexAttachmentsCacheFolder(Conversation.Account.AccountId);
                return CreatePathWithMaxLength(path, IdOnServer, Name);
            }
        }

        public IMelvimexIncomingConversation Conversation { get; }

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
        /// Bytes over 1024², e.g. 3,145,728 bytes gives 3.0.
        /// </summary>
        public double FileSizeInMb => Size / Math.Pow(1024, 2);

        public string IdOnServer { get; }

        public bool IsMelvimexFile { get; }

        /// <summary>
        /// With no stored path, returns the cache path when a file exists there whose length equals
        /// `Size`; otherwise returns the stored value, which may be null.
        /// </summary>
        public string LocalCopy
        {
            get 
            {
                if (string.IsNullOrWhiteSpace(_localCopy) &&
                    File.Exists(AutoDownloadPath) && new FileInfo(AutoDownloadPath).Length == this.Size)
                {
                    return AutoDownloadPath;
                }

                return _localCopy;
            }

            set => _localCopy = value; 
        }

        public long MessageIndex { get; }
        public string Name { get; }
        public OpenedByGetOKContent OpenedByInfo { get; private set; }
        public WeakEventHandler<UploadProgressEventArgs> ProgressChangedWeak { get; set; }

        /// <summary>
        /// Fraction from 0 to 1, set by `SaveStreamAsync` as bytes written over the expected total.
        /// </summary>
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
        /// The getter promotes any other status to `Local` once the cache file exists with exactly
        /// `Size` bytes. It writes the field directly, so that promotion raises no `ChangeTable`
        /// notification. The setter raises it only on a real change.
        /// </summary>
        public EIncomingFileStatus Status
        {
            get
            {
                if (_status != EIncomingFileStatus.Local && File.Exists(AutoDownloadPath) && new FileInfo(AutoDownloadPath).Length == this.Size)
                {
                    _status = EIncomingFileStatus.Local;
                }

                return _status;
            }

            set
            {
                if (_status != value)
                {
                    _status = value;
                    OnPropertyChanged(EPropertyChanged.ChangeTable);
                }
            }
        }

        public bool SuccessfullyAttachedToNonMelvimexMessage { get; set; }
        public string FileType { get; }
        public bool IsMarkedAsInline { get; }

        /// <summary>
        /// Service-held file. It is `PendingDownload` only when `Downloadable` is exactly true, so
        /// null counts as not accessible. Subscribes to the conversation, which `Close` undoes, and
        /// fetches the opened-by info at once.
        /// </summary>
        public MelvimexIncomingFile(IMelvimexIncomingConversation conversation, FileInResponse fileResponse, long messageId) : this()
        {
            Conversation = conversation;
            Conversation.PropertyChanged += Conversation_PropertyChanged;

            IsMelvimexFile = true;

            Name = fileResponse.Name;
            IdOnServer = fileResponse.Id;
            Status = fileResponse.Downloadable == true ? EIncomingFileStatus.PendingDownload : EIncomingFileStatus.NotAccessible;
            Size = (long)fileResponse.Size;
            _openedBy = fileResponse.OpenedBy;
            FileType = fileResponse.FileType;
            MessageIndex = messageId;
            IsMarkedAsInline = fileResponse.Inline;

            UpdateOpenedBy();
        }

        /// <summary>
        /// File behind a URL: `Name` and `IdOnServer` are hashes of the URL, `FileType` stays
        /// unset, and `Size` is 0 unless given.
        /// </summary>
        public MelvimexIncomingFile(IMelvimexIncomingConversation conversation, Uri uri, long messageIndex, long size = 0L) : this()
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
        /// Chained by both public constructors, so every instance has its queues and weak handler
        /// before any other field is set.
        /// </summary>
        private MelvimexIncomingFile()
        {
            _downloadTask = new CancelableTask("DownloadQueue");
            _tempDownloadTask = new CancelableTask("DownloadQueue");
            ProgressChangedWeak = new WeakEventHandler<UploadProgressEventArgs>(this);
        }

        /// <summary>
        /// Yields the same cache path that a URL-based instance in that account reports as
        /// `AutoDownloadPath`, since both use `GetIdFromUri` and `GetNameFromUri`, without needing
        /// an instance.
        /// </summary>
        public static string GetLocalFilePath(string accountId, Uri uri)
        {
            var path = MelvimexLocations.GetMelvimexAttachmentsCacheFolder(accountId);

            return CreatePathWithMaxLength(path, GetIdFromUri(uri), GetNameFromUri(uri));
        }

        /// <summary>
        /// The first 8 characters of the hash of the whole URI, plus the extension of its path
        /// part. For ".../report.pdf?x=1" the query is not in `AbsolutePath`, so the name ends in
        /// ".pdf"; a path without an extension gives just the 8 characters.
        /// </summary>
        public static string GetNameFromUri(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }

            var ext = Path.GetExtension(uri.AbsolutePath);
            string hash = _generalUtilsFacade.CalculateSHA256Hash(uri.AbsoluteUri);

            return hash.Substring(0, 8) + ext;
        }

        /// <summary>
        /// Routes weak subscriptions through the shared manager rather than the plain event.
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

        /// <summary>
        /// Detaches from the conversation, cancels both queues and waits up to 2 seconds for each.
        /// Exceptions from the waits are swallowed, so `Close` still completes.
        /// </summary>
        public override async Task Close()
        {
            await base.Close();
            Conversation.PropertyChanged -= Conversation_PropertyChanged;

            _downloadTask.Cancel();
            _tempDownloadTask.Cancel();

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

        /// <summary>
        /// Starts `DownloadImpl` into the given path when the queue is idle. If a download is still
        /// running, it returns a completed task and the requested path is not written in this call.
        /// </summary>
        public Task SaveAsAsync(string path)
        {
            _downloadTask.Cancel();

            Status = EIncomingFileStatus.PendingDownload;

            if (_tempDownloadTask.Task == null
                || _tempDownloadTask.Task.Status == TaskStatus.RanToCompletion
                || _tempDownloadTask.Task.Status == TaskStatus.Canceled
                || _tempDownloadTask.Task.Status == TaskStatus.Faulted)
            {
                return _tempDownloadTask.StartNew(t => DownloadImpl(t, path));
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Stores the flag, then calls `StartAutoDownload`, which runs the download without
        /// awaiting it.
        /// </summary>
        public void SetAutoDownload(bool autoDownload, bool downloadingForDecryption)
        {
            AutoDownload = autoDownload;
            StartAutoDownload(downloadingForDecryption);
        }

        /// <summary>
        /// Unlike `StartAutoDownload`, this ignores the `AutoDownload` flag, sets the field
        /// directly and awaits the download. It still skips a complete cache file or a conversation
        /// without full access.
        /// </summary>
        public async Task StartAutoDownloadAsync(bool downloadingForDecryption)
        {
            var path = AutoDownloadPath;
            if (File.Exists(path) && new FileInfo(path).Length == Size)
            {
                return;
            }

            if (Conversation.Access.FullAccess == false)
            {
                return;
            }

            _autoDownload = true;
            GeneralUtils.CreateFolderAndCheckPermissions(Path.GetDirectoryName(AutoDownloadPath));
            await DownloadAutoAsync(AutoDownloadPath, downloadingForDecryption);
        }

        /// <summary>
        /// Service download into memory with no cancellation and no progress events. On return the
        /// stream's position is after the last written byte, so a reader must seek to 0 first.
        /// </summary>
        public async Task<MemoryStream> Download()
        {
            var stream = new MemoryStream();
            await DownloadFileAsync(default, stream, true);
            return stream;
        }

        /// <summary>
        /// Only the opened-by count is refreshed from a new response; the name, size and status are
        /// left as they are.
        /// </summary>
        public void UpdateFile(FileInResponse fileResponse)
        {
            if (_openedBy != fileResponse.OpenedBy)
            {
                _openedBy = fileResponse.OpenedBy;
                UpdateOpenedBy();
            }
        }

        /// <summary>
        /// Queued on "OpenedByQueue". On an OK response it stores the content and raises
        /// `OpenedBy`; failures and timeouts are logged and not rethrown.
        /// </summary>
        public void UpdateOpenedBy()
        {
            _melvimexTaskScheduler.StartTaskOnQueue("OpenedByQueue", async () =>
                {
                    try
                    {
                        var response = await MelvimexCore.Get<IApiService>().Request(apiClient => apiClient.SharesIn.InShareUuid.FilesFileUuid.OpenedBy.Get(Conversation.ShareId, IdOnServer), Conversation.Account).WithTimeout(GeneralApiTimeout);
                        if (response.HasOKContent())
                        {
                            OpenedByInfo = response.ContentOK;
                            OnPropertyChanged(EPropertyChanged.OpenedBy);
                        }
                    }
                    catch (Exception ex)
                    {
                        _melvimexLogReporter.LogException(ex, ELogLevel.Error, Conversation.Account, false);
                    }
                });
        }

        /// <summary>
        /// Putting each id's file in its own hashed subfolder keeps files with the same `Name` but
        /// different ids apart.
        /// </summary>
        private static string CreatePathWithMaxLength(string path, string id, string fileName)
        {
            string hash = _generalUtilsFacade.CalculateSHA256Hash(id);

            var combine = Path.Combine(path, hash.Substring(0, 8));
            return GeneralUtils.CreatePathWithMaxLength(combine, fileName);
        }

        /// <summary>
        /// The first 16 characters of the hash of the full URI, so the same URL always maps to the
        /// same id and cache path.
        /// </summary>
        private static string GetIdFromUri(Uri uri)
        {
            string hash = _generalUtilsFacade.CalculateSHA256Hash(uri.AbsoluteUri);

            return hash.Substring(0, 16);
        }

        /// <summary>
        /// Only an `IsReadOnly` change retriggers auto-download; `StartAutoDownload` still checks
        /// the flag, the cache file and access.
        /// </summary>
        private void Conversation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.ChangedProperty == EPropertyChanged.IsReadOnly)
            {
                StartAutoDownload(false);
            }
        }

        /// <summary>
        /// Same idle check as `SaveAsAsync`; when a download is already running, this returns
        /// without waiting for it.
        /// </summary>
        private async Task DownloadAutoAsync(string path, bool downloadingForDecryption)
        {
            if (_tempDownloadTask.Task == null
                || _tempDownloadTask.Task.Status == TaskStatus.RanToCompletion
                || _tempDownloadTask.Task.Status == TaskStatus.Canceled
                || _tempDownloadTask.Task.Status == TaskStatus.Faulted)
            {
                await _tempDownloadTask.StartNew(t => DownloadImpl(t, path, downloadingForDecryption));
            }
        }

        /// <summary>
        /// `DownloadData` blocks and loads the whole body into memory before any byte is written.
        /// Progress is skipped because no total is known.
        /// </summary>
        private async Task DownloadExternalFileAsync(CancellationToken token, Stream outputStream)
        {
            using (var webClient = new WebClient())
            {
                using (var stream = new MemoryStream(webClient.DownloadData(ExternalUrl)))
                {
                    await SaveStreamAsync(token, stream, outputStream, 0, 0, true);
                }
            }
        }

        /// <summary>
        /// Two steps. A POST exchanges the access grant for a download token, then chunked GETs
        /// fill `outputStream`. A failed POST returns without writing, and a 401 also resets
        /// access. A missing grant or lack of full access throws.
        /// </summary>
        private async Task DownloadFileAsync(CancellationToken token, Stream outputStream, bool skipProgress = false)
        {
            var accessGrantToken = Conversation.Access.AccessGrant;
            if (!Conversation.Access.FullAccess || string.IsNullOrWhiteSpace(accessGrantToken)) 
            {
                throw new Exception("AccessRight incomplete");
            }

            var response = await MelvimexCore.Get<IApiService>().Request(apiClient => 
                apiClient.SharesIn.InShareUuid.Download.Post(Conversation.ShareId, new DownloadPostRequestParameter() { Token = accessGrantToken }),
                Conversation.Account);

            if (response.IsOK == false)
            {
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    await Conversation.Access.Reset();
                }

                return;
            }

            var downloadToken = response.ContentOK.Token;

            // `Size` is only the first estimate of the total; with a `Size` of 0 the loop never
            // runs and nothing is written.
            long total = Size;
            long downloaded = 0;

            while (downloaded < total && total > 0 && token.IsCancellationRequested == false)
            {
                // Each retry after data has arrived waits 1 second first.
                if (downloaded > 0)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }

                Stream downloadStream = null;
                try
                {
                    try
                    {
                        var headers = new Dictionary<string, string>();

                        long starting;
                        // Resumes after the bytes already written, e.g. total 1000 and downloaded
                        // 400 gives "bytes=400-999".
                        if (downloaded > 0)
                        {
                            headers["Range"] = $"bytes={downloaded}-{total - 1}";
                        }

                        var r = await MelvimexCore.Get<IApiService>()
                            .Request(apiClient =>
                                    apiClient.SharesIn.InShareUuid.FilesFileUuid.Download.Content.Get(
                                        Conversation.ShareId, IdOnServer,
                                        downloadToken, default, token, HttpCompletionOption.ResponseHeadersRead, headers),
                                Conversation.Account);

                        // For a 206 response, the start offset comes from Content-Range, with 0
                        // used when it is absent.
                        if (r.StatusCode == HttpStatusCode.PartialContent)
                        {
                            var contentRange = r.RawContent.Headers.ContentRange;
                            starting = contentRange.From ?? 0;
                        }
                        else if (r.StatusCode == HttpStatusCode.OK)
                        {
                            // Appending a full body after bytes already written would repeat the
                            // file's start in the output.
                            if (downloaded > 0)
                            {
                                //We received a full file whereas we set the range, cancel this download
                                break;
                            }

                            // A full response replaces the expected total with Content-Length,
                            // falling back to `Size`.
                            total = r.RawContent.Headers.ContentLength ?? Size;
                            starting = 0;
                        }
                        else
                        {
                            // Any other status ends the loop; a 401 also resets access first.
                            if (r.StatusCode == HttpStatusCode.Unauthorized)
                            {
                                await Conversation.Access.Reset();
                            }

                            break;
                        }
                        downloadStream = await r.RawContent.ReadAsStreamAsync();

                        // `SaveStreamAsync` returns only the bytes it wrote, so `downloaded`
                        // tracks the output length.
                        downloaded += await SaveStreamAsync(token, downloadStream, outputStream, total, starting, skipProgress);
                    }
                    catch (Exception ex)
                    {
                        // A failure before any byte, not caused by cancellation, is logged and
                        // ends the loop. Later failures are swallowed, and the loop retries with a
                        // Range request.
                        if (downloaded == 0 && !token.IsCancellationRequested)
                        {
                            _melvimexLogReporter.LogException(ex, ELogLevel.Error, Conversation.Account, false);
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
        /// Runs on the download queue and blocks on the async download. It skips paths the queue
        /// utility reports as done or in progress. On success it marks the path complete, sets
        /// `LocalCopy` and `Local`, and may notify the conversation. On any failure it sets
        /// `Error`.
        /// </summary>
        private void DownloadImpl(CancellationToken cancelToken, string path, bool downloadingForDecryption = false)
        {
            if (DownloadAttachmentQueueUtil.IsFileDownloadCompleted(path) ||
                DownloadAttachmentQueueUtil.IsFileBeingDownloaded(path))
            {
                _melvimexLogReporter.LogMessage("File is already downloaded or being downloaded", ELogLevel.Info);
                return;
            }

            // Only logged; the method goes on to block on `Wait` in either case.
            if (SynchronizationContext.Current != null)
            {
                _melvimexLogReporter.LogMessage("Expected this to be synchronization context-free", ELogLevel.Info);
            }

            try
            {
                DownloadAttachmentQueueUtil.AddFilePathToQueue(path, downloadingForDecryption);
                // File.Create truncates an existing file before writing.
                using (var stream = File.Create(path))
                {
                    Status = EIncomingFileStatus.Downloading;
                    if (IsMelvimexFile)
                    {
                        DownloadFileAsync(cancelToken, stream).Wait();
                    }
                    else
                    {
                        DownloadExternalFileAsync(cancelToken, stream).Wait();
                    }

                    // URL files skip the length check, since their `Size` comes from the
                    // constructor and is 0 by default.
                    if (cancelToken.IsCancellationRequested || (IsMelvimexFile && stream.Length < Size))
                    {
                        throw new Exception("Download incomplete");
                    }

                    LocalCopy = path;
                    DownloadAttachmentQueueUtil.FileDownloadComplete(path);
                    Status = EIncomingFileStatus.Local;

                    // The conversation is told either when the queue utility marks the path for
                    // attaching or when the file was fetched for decryption.
                    if (DownloadAttachmentQueueUtil.ShouldAttachFileToMail(path) || downloadingForDecryption)
                    {
                        Conversation.FileDownloadDone(this);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from Wait arrive wrapped in AggregateException. The path leaves the
                // queue, so a later download of it is not dropped.
                DownloadAttachmentQueueUtil.RemoveFilePathFromQueue(path);
                Status = EIncomingFileStatus.Error;
                _melvimexLogReporter.LogException(ex, ELogLevel.Error, Conversation.Account, false);
            }
        }

        /// <summary>
        /// Reads the progress field even when only `DownloadSpeed` changed; listeners read the
        /// speed from the file itself.
        /// </summary>
        private void OnProgressChanged()
        {
            ProgressChanged?.Invoke(this, new UploadProgressEventArgs { Progress = _saveProgress });
        }

        /// <summary>
        /// Copies in 4096-byte reads until a read returns 0 or cancellation is seen. It returns the
        /// bytes written to `outputStream`, and it closes `downloadStream` in every case.
        /// </summary>
        private async Task<long> SaveStreamAsync(CancellationToken token, Stream downloadStream, Stream outputStream, long total = 0,
            long starting = 0, bool skipProgress = false)
        {
            long downloaded = 0;
            long readLast = 0;

            try
            {
                // Progress is off when the caller asks to skip it or passes a total of -1.
                bool canReportProgress = total != -1 && !skipProgress;

                var watch = new System.Diagnostics.Stopwatch();

                var watch2 = new System.Diagnostics.Stopwatch();

                watch.Start();
                watch2.Start();
                var newStream = downloadStream;
                var buffer = new byte[4096];
                var isMoreToRead = true;

                do
                {
                    // Cancellation is checked before each read and is also passed to `ReadAsync`.
                    if (token.IsCancellationRequested)
                    {
                        break;
                    }

                    var read = await newStream.ReadAsync(buffer, 0, buffer.Length, token);

                    if (read == 0)
                    {
                        isMoreToRead = false;
                    }
                    else
                    {
                        if (starting < downloaded && starting != 0)
                        {
                            long offSet = downloaded - starting;
                            if (offSet <= read)
                            {
                                outputStream.Write(buffer, (int)offSet, read);
                                starting = total;
                                downloaded += read - offSet;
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
                            if (watch2.Elapsed.TotalMilliseconds > 200) //update some 5 times per second
                            {
                                watch2.Restart();
                                // E.g. 1,048,576 of 4,194,304 bytes gives 0.25.
                                SaveProgress = ((double)downloaded) / ((double)total);
                            }
                        }
                    }

                    // Sampled after more than 0.4 s: bytes since the last sample over elapsed
                    // seconds, e.g. 200,000 bytes in 0.5 s gives 400,000 bytes per second.
                    if (watch.Elapsed.TotalSeconds > 0.4)
                    {
                        DownloadSpeed = (downloaded - readLast) / watch.Elapsed.TotalSeconds;
                        readLast = downloaded;
                        watch.Restart();
                    }

                } while (isMoreToRead);

                return downloaded;
            }
            catch (Exception)
            {
                // A failure before any byte arrived, and not caused by cancellation, is thrown
                // for the caller to log; otherwise the count written so far is returned.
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

        /// <summary>
        /// Guards run in order: flag set, cache file not already complete, full access. The
        /// download is then started without awaiting it, so callers return at once.
        /// </summary>
        private void StartAutoDownload(bool downloadingForDecryption)
        {
            if (!AutoDownload)
            {
                return;
            }

            var path = AutoDownloadPath;
            if (File.Exists(path) && new FileInfo(path).Length == Size)
            {
                return;
            }

            if (Conversation.Access.FullAccess == false)
            {
                return;
            }

            GeneralUtils.CreateFolderAndCheckPermissions(Path.GetDirectoryName(AutoDownloadPath));
            RunAndForget(() => DownloadAutoAsync(AutoDownloadPath, downloadingForDecryption));
        }
    }
}
