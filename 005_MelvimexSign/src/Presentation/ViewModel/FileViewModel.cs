/*
 * Holds a document file's name, size, page count and transfer flags for binding. Each setter goes
 * through NotifyingModel.SetField, so assigning the value a property already has raises no
 * PropertyChanged.
 */
using Melvimex.Presentation.ViewModel;

namespace Melvimex.Sign.Presentation.ViewModel
{
    /// <summary>
    /// The file of a document as the file control shows it: name, size, pages and the state of its
    /// upload or download.
    /// </summary>
    public class FileViewModel : NotifyingModel
    {
        /// <summary>
        /// All fields start at their defaults: null name and error, zero size and pages, and every
        /// flag false.
        /// </summary>
        private string _fileName;
        private long _fileSize;
        private int _pages;
        private bool _isFileSelected;
        /// <summary>
        /// The selection, ready, transfer and failure flags are independent booleans. Nothing here
        /// keeps them consistent, so whoever starts a new upload or download must reset the earlier
        /// failure flag itself if it should no longer show.
        /// </summary>
        private bool _isFileReady;
        private bool _isFileUploading;
        private bool _isFileDownloading;
        private bool _hasUploadFailed;
        private bool _hasDownloadFailed;
        /// <summary>
        /// Kept apart from HasUploadFailed, so clearing one leaves the other unchanged.
        /// </summary>
        private string _uploadError;

        public string FileName
        {
            get => _fileName;
            set => SetField(ref _fileName, value);
        }

        public long FileSize
        {
            get => _fileSize;
            set => SetField(ref _fileSize, value);
        }

        public int Pages
        {
            get => _pages;
            set => SetField(ref _pages, value);
        }

        public bool IsFileSelected
        {
            get => _isFileSelected;
            set => SetField(ref _isFileSelected, value);
        }

        public bool IsFileReady
        {
            get => _isFileReady;
            set => SetField(ref _isFileReady, value);
        }

        public bool IsFileUploading
        {
            get => _isFileUploading;
            set => SetField(ref _isFileUploading, value);
        }

        public bool IsFileDownloading
        {
            get => _isFileDownloading;
            set => SetField(ref _isFileDownloading, value);
        }

        public bool HasUploadFailed
        {
            get => _hasUploadFailed;
            set => SetField(ref _hasUploadFailed, value);
        }

        public bool HasDownloadFailed
        {
            get => _hasDownloadFailed;
            set => SetField(ref _hasDownloadFailed, value);
        }

        public string UploadError
        {
            get => _uploadError;
            set => SetField(ref _uploadError, value);
        }
    }
}
