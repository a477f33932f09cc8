/*
 * Stores image files under a root folder and loads them back as WPF bitmaps, GDI+ images or read
 * streams, each keyed by a path relative to that root. Writers call AddImage. The Create methods
 * return null when the file is absent or cannot be decoded, which lets subclasses fall back to
 * another source. The root folder can be wiped when the cache is built and again on Dispose, after
 * which the root path is cleared.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Melvimex.Common;
using Melvimex.Common.Interfaces;

namespace Melvimex.Internal.Cache
{
    public class FileSystemImageCache : ImageCacheBase
    {
        private readonly bool _removeOnDispose;
        private string _rootPath;

        public FileSystemImageCache(string rootPath, int cacheSize, bool removeOnDispose, bool cleanOnStart) : base(cacheSize)
        {
            _rootPath = rootPath;
            _removeOnDispose = removeOnDispose;

            // A null or blank root path is never passed to the recursive delete.
            if (cleanOnStart && !string.IsNullOrWhiteSpace(_rootPath))
            {
                RemoveDirectoryIfExists(_rootPath);
            }
        }
        public void AddImage(Stream imageStream, string path)
        {
            var fullPath = Path.Combine(_rootPath, path);
            try
            {
                // Creates any missing subfolders of the relative path, so "a/b.png" creates
                // root/a; FileMode.Create overwrites an existing file of the same name.
                Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
                using (var fileStream = new FileStream(fullPath, FileMode.Create, FileAccess.Write))
                {
                    imageStream.CopyTo(fileStream);
                }
            }
            catch (Exception e)
            {
                // Write failures are only logged, so the caller gets no signal that the disk copy
                // is missing.
                MelvimexCore.Get<ILogger>().LogException(e);
            }
        }
        public override void Dispose()
        {
            // Base disposal runs first; the folder is deleted afterwards.
            base.Dispose();

            if (_removeOnDispose && !string.IsNullOrWhiteSpace(_rootPath))
            {
                RemoveDirectoryIfExists(_rootPath);
            }
            _rootPath = default; 
        }

        protected override Task<BitmapImage> CreateBitmapImage(string path)
        {
            // A non-null result from FromImageIfExists is returned without touching the disk.
            var memoryImage = FromImageIfExists(path);

            if (memoryImage != null)
            {
                return Task.FromResult(memoryImage);
            }

            var fullPath = Path.Combine(_rootPath, path);
            if (!File.Exists(fullPath))
                return Task.FromResult((BitmapImage)null);

            try
            {
                // BypassCache makes the bitmap read the file rather than a cached copy of the same
                // URI, so a rewritten file shows its new content.
                memoryImage = new BitmapImage(new Uri(fullPath),
                    new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.BypassCache));
                if (memoryImage.CanFreeze)
                {
                    // A frozen bitmap is read-only and can be used from threads other than its
                    // creator's; an unfreezable bitmap is still returned, with only a log message.
                    memoryImage.Freeze();
                }
                else
                {
                    MelvimexCore.Get<ILogger>().LogMessage($"Could not freeze image");
                }
                return Task.FromResult(memoryImage);
            }
            catch
            {
                return Task.FromResult((BitmapImage)null);
            }
        }

        protected override Task<Image> CreateImage(string path)
        {
            
            var fullPath = Path.Combine(_rootPath, path);
            if (!File.Exists(fullPath))
                return Task.FromResult<Image>(null);

            try
            {
                // Image.FromFile keeps the file locked until the returned image is disposed.
                var image = Image.FromFile(fullPath);
                return Task.FromResult(image);
            }
            catch
            {
                return Task.FromResult<Image>(null);
            }
        }

        protected override Task<Stream> CreateStreamImage(string path)
        {
            var fullPath = Path.Combine(_rootPath, path);

            if (!File.Exists(fullPath))
                return Task.FromResult<Stream>(null);
            
            // The caller owns the opened stream and must dispose it.
            return Task.FromResult<Stream>(File.OpenRead(fullPath));
        }

        private void RemoveDirectoryIfExists(string path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    // Recursive delete removes every file and subfolder; failures such as locked
                    // files are logged and skipped.
                    Directory.Delete(path, true);
                }
            }
            catch (Exception e)
            {
                MelvimexCore.Get<ILogger>().LogException(e);
            }
        }
    }
}
