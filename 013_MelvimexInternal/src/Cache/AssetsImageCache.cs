/*
 * Serves asset images by URL. Each lookup first reads a copy stored on disk under the URL's last
 * path segment. Only when there is none does it download the image on a named queue, decode it,
 * and write the bytes to disk for later lookups.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Melvimex.Accounts;
using Melvimex.Common.Interfaces;

namespace Melvimex.Internal.Cache
{
    public class AssetsImageCache : FileSystemImageCache
    {
        /// <summary>
        /// The cache root is the account's user cache path plus subFolder. It holds 64 entries and
        /// is wiped both on start and on dispose, so downloads never outlive a session.
        /// </summary>
        public AssetsImageCache(IAccount account, string subFolder)
            : base(Path.Combine(MelvimexLocations.GetMelvimexUserCachePath(account.AccountId), subFolder), 64, true, true)
        {
        }


        protected override async Task<BitmapImage?> CreateBitmapImage(string path)
        {
            // For example, a URL ending in /assets/ab12 is stored on disk as the file ab12.
            var uuid = new Uri(path).Segments.Last();
            return await base.CreateBitmapImage(uuid) ?? await GetAssetImage(FromStream, path, uuid);
        }

        protected override async Task<Image?> CreateImage(string path)
        {
            var uuid = new Uri(path).Segments.Last();
            return await base.CreateImage(uuid) ?? await GetAssetImage(Image.FromStream, path, uuid);
        }

        private async Task<TImage?> GetAssetImage<TImage>(Func<Stream, TImage> createImage, string path, string fileName) where TImage : class
        {
            var task = _melvimexTaskScheduler.StartTaskOnQueue("AssetQueue", () =>
            {

                TImage result = null;
                try
                {
                    var request = WebRequest.Create(new Uri(path));
                    var response = request.GetResponse();
                    using (var ms = new MemoryStream())
                    using (var responseStream = response.GetResponseStream())

                    {
                        responseStream.CopyTo(ms);
                        // Rewinds after the copy so decoding reads from the first byte.
                        ms.Seek(0, SeekOrigin.Begin);
                        result = createImage(ms);
                        // Decoding moved the position, so the stream is rewound again before the
                        // same bytes are written to disk.
                        ms.Seek(0, SeekOrigin.Begin);
                        AddImage(ms, fileName);
                    }
                }
                catch
                {
                    // Any failure in the request, decoding or writing yields null, with no
                    // exception raised.
                    return null;
                }

                return result;
            }, path);

            // When the scheduler returns no task, the lookup yields null.
            return task != null ? await task.ConfigureAwait(false) : null;
        }
    }
}
