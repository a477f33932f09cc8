/*
 * Supplies the large icon for a file path as an image, and converts that image into a WPF bitmap
 * for the bitmap variant.
 */
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Melvimex.Common.Interfaces;
using Melvimex.Internal.Utils;

namespace Melvimex.Internal.Cache
{
    public class FileIconCache : ImageCacheBase
    {
        public FileIconCache(int cacheSize)
            : base(cacheSize)
        {
        }

        protected override async Task<BitmapImage> CreateBitmapImage(string path)
        {
            // The bitmap is built from the result of CreateImage's icon path, reached through
            // GetImage.
            Image image = await GetImage(path);
            return FromImage(image);
        }

        protected override Task<Image> CreateImage(string path)
        {
            var bmp = IconHelper.GetFileIcon(path, IconHelper.IconSize.Large, false).ToBitmap();
            return Task.FromResult<Image>(bmp);
        }
    }
}
