/*
 * Keeps two bounded, path-keyed caches, one of WPF BitmapImage and one of System.Drawing.Image,
 * filled by loaders that subclasses supply. Both getters go through GetImageImpl, which checks the
 * cache under a lock, creates the image outside it, then stores it and evicts the oldest paths
 * once the count exceeds the constructor's size. New bitmaps are frozen. Stream images bypass both
 * caches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;

namespace Melvimex.Internal.Cache
{
    public abstract class ImageCacheBase : IImageCache
    {
        protected abstract Task<System.Windows.Media.Imaging.BitmapImage> CreateBitmapImage(string path);
        protected abstract Task<System.Drawing.Image> CreateImage(string path);

        protected ITaskScheduler _melvimexTaskScheduler = MelvimexCore.Get<ITaskScheduler>();

        /// <summary>
        /// Upper bound on entries for each of the two caches separately; eviction trims a cache
        /// back to this count.
        /// </summary>
        private int _cacheSize;

        private Dictionary<string, System.Windows.Media.Imaging.BitmapImage> _bitmapImageCache = new Dictionary<string, System.Windows.Media.Imaging.BitmapImage>();
        /// <summary>
        /// A path is enqueued only when first added to its dictionary, so the queue holds exactly
        /// the dictionary's keys in insertion order, oldest at the head.
        /// </summary>
        private Queue<string> _bitmapImageKeys = new Queue<string>();

        private Dictionary<string, System.Drawing.Image> _imageCache = new Dictionary<string, System.Drawing.Image>();
        private Queue<string> _imageKeys = new Queue<string>();

        protected ImageCacheBase(int cacheSize)
        {
            _cacheSize = cacheSize;
        }

        /// <summary>
        /// Only drops references and sets the size to zero; being virtual, it lets subclasses add
        /// their own cleanup.
        /// </summary>
        public virtual void Dispose()
        {
            _cacheSize = 0;

            if (_imageCache != null)
            {
                _imageCache.Clear();
                _imageCache = null;
            }

            if (_imageKeys != null)
            {
                _imageKeys.Clear();
                _imageKeys = null;
            }

            if (_bitmapImageCache != null)
            {
                _bitmapImageCache.Clear();
                _bitmapImageCache = null;
            }

            if (_bitmapImageKeys != null)
            {
                _bitmapImageKeys.Clear();
                _bitmapImageKeys = null;
            }
        }

        public async Task<System.Windows.Media.Imaging.BitmapImage> GetBitmapImage(string path)
        {
            return await GetImageImpl(path, _bitmapImageCache, _bitmapImageKeys, CreateBitmapImageWrapper);
        }
        public async Task<System.Drawing.Image> GetImage(string path)
        {
            return await GetImageImpl(path, _imageCache, _imageKeys, CreateImage);
        }
        public async Task<Stream> GetStreamImage(string path)
        {
            return await CreateStreamImage(path);
        }
      
        /// <summary>
        /// Not cached: every GetStreamImage call reaches this, and the base version returns a
        /// completed task holding null.
        /// </summary>
        protected virtual Task<Stream> CreateStreamImage(string path)
        {
            return Task.FromResult<Stream>(null);
        }

        protected System.Windows.Media.Imaging.BitmapImage FromImage(System.Drawing.Image image)
        {
            if (image is null)
            {
                return null;
            }
            
            using (MemoryStream memoryStream = new MemoryStream())
            {
                image.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
                // Save leaves the position at the end, so it is rewound. OnLoad caching makes the
                // bitmap read the whole stream during EndInit, so disposing the stream afterwards
                // is fine.
                memoryStream.Position = 0;
                return FromStream(memoryStream);
            }
        }

        /// <summary>
        /// Reads only the System.Drawing cache, never the bitmap cache, and returns null when the
        /// path is absent. The lock covers just the lookup, so the PNG conversion runs unlocked.
        /// </summary>
        protected System.Windows.Media.Imaging.BitmapImage FromImageIfExists(string path)
        {
            System.Drawing.Image cachedImage = null;
            lock (_imageCache)
            {
                if (_imageCache.ContainsKey(path))
                {
                    cachedImage = _imageCache[path];
                }
            }
            return FromImage(cachedImage);
        }

        protected System.Windows.Media.Imaging.BitmapImage FromStream(Stream imageStream)
        {
            if (imageStream is null)
            {
                return null;
            }

            var bitmap = new System.Windows.Media.Imaging.BitmapImage();
            bitmap.BeginInit();
            bitmap.StreamSource = imageStream;
            bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            bitmap.EndInit();

            // A frozen bitmap is read-only and can be used from threads other than the one that
            // created it.
            if (bitmap.CanFreeze)
            {
                bitmap.Freeze();
            }
            else
            {
                MelvimexCore.Get<ILogger>().LogMessage("Could not freeze the image", ELogLevel.Error);
            }

            return bitmap;
        }

        private async Task<System.Windows.Media.Imaging.BitmapImage> CreateBitmapImageWrapper(string path)
        {
            var bitmapImage = await CreateBitmapImage(path);

            if (bitmapImage != null)
            {
                // Contrary to some claims, BitmapImage objects do not always get automatically frozen when they are
                // loaded using a Uri instead of from a stream or byte array.
                if (bitmapImage.CanFreeze)
                {
                    bitmapImage.Freeze();
                }
                else if (!bitmapImage.IsFrozen)
                {
                    // Reached only when the bitmap can neither be frozen nor is frozen already.
                    MelvimexCore.Get<ILogger>().LogMessage("Could not freeze the image", ELogLevel.Error);
                }
            }

            return bitmapImage;
        }

        private async Task<T> GetImageImpl<T>(string path,
            Dictionary<string, T> imageCache, Queue<string> imageKeys,
            Func<string, Task<T>> createImage)
        {
            lock (imageCache)
            {
                if (imageCache.ContainsKey(path))
                {
                    return imageCache[path];
                }
            }

            // Created outside the lock because await cannot appear inside a lock block, so two
            // callers may load the same path at once.
            var image = await createImage(path);

            lock (imageCache)
            {
                // To support multi-core systems, we need to double-check inside the lock. 
                if (!imageCache.ContainsKey(path))
                {
                    // If another caller stored this path first, that entry is kept and this image
                    // is returned uncached. A null result is cached like any other, so it is
                    // returned again until evicted. Example with size 2: loading A, B and C
                    // enqueues all three, then one dequeue evicts A, leaving B and C.
                    imageCache[path] = image;
                    imageKeys.Enqueue(path);

                    while (imageKeys.Count > _cacheSize)
                    {
                        string k = imageKeys.Dequeue();
                        imageCache.Remove(k);
                    }
                }

                return image;
            }
        }
    }
}
