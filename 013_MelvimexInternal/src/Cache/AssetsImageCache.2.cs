/*
 * Fetches asset images by URL and keeps a copy of each in a per-account disk cache. Both image
 * creators take the last URL segment as the cache file name and ask the base file-system cache
 * first. Only when that returns null do they download the URL on a named task queue. The
 * downloaded bytes are decoded, and the same bytes are written to disk so the next request is
 * served locally.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Melvimex.Accounts;
using Image = System.Drawing.Image;
using Size = System.Drawing.Size;

namespace Melvimex.Internal.Cache
{
    public class AssetsImageCache : FileSystemImageCache
    {
        /// <summary>
        /// The cache folder is the account's user cache path combined with subFolder; the base
        /// arguments set a size of 64 and wipe that folder both on start and on dispose.
        /// </summary>
        public AssetsImageCache(IAccount account, string subFolder) : base(Path.Combine(MelvimexLocations.GetMelvimexUserCachePath(account.AccountId), subFolder), 64, true, true)
        {
        }

        protected override async Task<BitmapImage> CreateBitmapImage(string path)
        {
            var uuid = new System.Uri(path).Segments.Last();
            return await base.CreateBitmapImage(uuid) ?? await GetAssetImage(FromStream, path, uuid);
        }
        protected override async Task<Image> CreateImage(string path)
        {
            var uuid = new System.Uri(path).Segments.Last();
            return await base.CreateImage(uuid) ?? await GetAssetImage(Image.FromStream, path, uuid); 
        }
        private async Task<TImage> GetAssetImage<TImage>(Func<Stream, TImage> createImage, string path, string fileName) where TImage : class
        {
            var task = _melvimexTaskScheduler.StartTaskOnQueue("AssetQueue", () =>
            {
                TImage image = null;
                try
                {
                    var request = WebRequest.Create(new Uri(path));
                    var response = request.GetResponse();
                    using (var memoryStream = new MemoryStream())
                    using (var stream = response.GetResponseStream())
                    {
                        stream.CopyTo(memoryStream);
                        // The buffer is rewound before decoding and again before writing, because
                        // each consumer reads from the current position.
                        memoryStream.Seek(0, SeekOrigin.Begin);
                        image = createImage(memoryStream);
                        memoryStream.Seek(0, SeekOrigin.Begin);
                        AddImage(memoryStream, fileName);
                    }
                }
                catch
                {
                    // Any failure in the request, copy, decode or write yields null, so callers
                    // see a missing image rather than an exception.
                    image = default;
                }
                return image;
            }, path);
            // A null task from the scheduler also yields null instead of being awaited.
            return task is null ? default : await task;
        }
    }
}
