/*
 * Supplies the system's large icon for a file path as a cache entry; the WPF bitmap is produced by
 * converting the GDI+ bitmap obtained through GetImage.
 */
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Melvimex.Internal.Utils;

namespace Melvimex.Internal.Cache
{
    public class FileIconCache : ImageCacheBase
    {
        public FileIconCache(int cacheSize) : base(cacheSize)
        {
        }

        protected override async Task<BitmapImage> CreateBitmapImage(string path)
        {
            var image = await GetImage(path);
            return FromImage(image);
        }

        protected override Task<Image> CreateImage(string path)
        {
            // The icon is fetched synchronously and wrapped in an already completed task.
            var image = path.GetFileIcon(IconHelper.IconSize.Large).ToBitmap();
            return Task.FromResult<Image>(image);
        }
    }
}
