/*
 * Keeps cached images as files under a root directory and resolves every requested path relative
 * to that root. Bitmap, drawing-image and stream lookups read those files and yield null when a
 * file is missing, while AddImage writes new ones. The root directory can be deleted on
 * construction and again on disposal.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net.Cache;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Melvimex.Common;
using Melvimex.Common.Interfaces;

namespace Melvimex.Internal.Cache
{
    public class FileSystemImageCache : ImageCacheBase
    {
        #region Fields

        private readonly bool _removeOnDispose;
        /// <summary>
        /// Not readonly because Dispose sets it to null.
        /// </summary>
        private string _rootPath;

        #endregion

        public FileSystemImageCache(string rootPath, int cacheSize, bool removeOnDispose, bool cleanOnStart)
            : base(cacheSize)
        {
            _rootPath = rootPath;
            _removeOnDispose = removeOnDispose;
            // Deletes the whole directory, including files left by an earlier run.
            if (cleanOnStart && !string.IsNullOrWhiteSpace(_rootPath))
            {
                RemoveDirectoryIfExists(_rootPath);
            }
        }

        #region Public methods

        public void AddImage(Stream imageStream, string path)
        {
            var target = Path.Combine(this._rootPath, path);
            try
            {
                // Creates any subfolders named in the path. Errors here or while writing are
                // logged rather than thrown.
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                
                // FileMode.Create overwrites an existing file with the same name.
                using var fs = new FileStream(target, FileMode.Create, FileAccess.Write);
                // Copies from the stream's current position, so callers must rewind first.
                imageStream.CopyTo(fs);
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            if (_removeOnDispose && !string.IsNullOrWhiteSpace(_rootPath))
            {
                RemoveDirectoryIfExists(_rootPath);
            }
            // Setting the root to null makes a second Dispose skip the directory removal.
            _rootPath = null;
        }

        #endregion

        #region Private methods

        protected override Task<BitmapImage> CreateBitmapImage(string path)
        {
            // A bitmap returned by FromImageIfExists is used before any file is read.
            var bitmap = FromImageIfExists(path);
            if (bitmap != null)
            {
                return Task.FromResult(bitmap);
            }

            var target = Path.Combine(this._rootPath, path);
            if (!File.Exists(target))
            {
                return Task.FromResult<BitmapImage>(null);
            }

            try
            {
                // BypassCache makes the bitmap load from the file itself rather than from a
                // request cache.
                bitmap = new BitmapImage(new Uri(target), new RequestCachePolicy(RequestCacheLevel.BypassCache));
                if (bitmap.CanFreeze)
                {
                    // A frozen bitmap is immutable and can be used from threads other than the one
                    // that created it.
                    bitmap.Freeze();
                }
                else
                {
                    MelvimexCore.Get<ILogger>().LogMessage("Could not freeze image", Common.Types.ELogLevel.Info);
                }
                return Task.FromResult(bitmap);
            }
            catch
            {
                return Task.FromResult<BitmapImage>(null);
            }
        }

        protected override Task<Image> CreateImage(string path)
        {
            var target = Path.Combine(this._rootPath, path);
            if (!File.Exists(target))
            {
                return Task.FromResult<Image>(null);
            }

            try
            {
                // Image.FromFile keeps the file open until the returned image is disposed.
                var img = Image.FromFile(target);
                return Task.FromResult(img);
            }
            catch
            {
                return Task.FromResult<Image>(null);
            }
        }

        protected override Task<Stream> CreateStreamImage(string path)
        {
            var target = Path.Combine(this._rootPath, path);
            if (File.Exists(target))
            {
                // The caller owns the returned stream and must dispose it.
                return Task.FromResult<Stream>(File.OpenRead(target));
            }
            
            return Task.FromResult<Stream>(null);
        }

        private void RemoveDirectoryIfExists(string path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    // Deletes recursively. Failures such as locked files are logged, not thrown.
                    Directory.Delete(path, true);
                }
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex);
            }
        }

        #endregion
    }
}
