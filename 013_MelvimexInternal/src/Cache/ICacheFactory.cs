using System;

namespace Melvimex.Common.Interfaces
{
    /// <summary>
    /// Hands out the shared image caches (account assets, file system folders, file icons) and owns their disposal.
    /// </summary>
    public interface ICacheFactory : IDisposable
    {
        void DisposeCache(IImageCache cache);

        IImageCache GetImageAssets(object account);

        IImageCache GetImageFileSystem(string rootPath, bool removeOnDispose);

        IImageCache GetImageIcons();
    }
}
