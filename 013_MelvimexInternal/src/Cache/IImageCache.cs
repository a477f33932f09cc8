using System;
using System.IO;
using System.Threading.Tasks;

namespace Melvimex.Common.Interfaces
{
    /// <summary>
    /// An image cache handed out by <see cref="ICacheFactory"/>: images looked up by path (or file extension for icons).
    /// </summary>
    public interface IImageCache : IDisposable
    {
        Task<System.Windows.Media.Imaging.BitmapImage> GetBitmapImage(string path);

        Task<System.Drawing.Image> GetImage(string path);

        Task<Stream> GetStreamImage(string path);
    }
}
