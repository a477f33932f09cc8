/*
 * Hands out image caches and owns their lifetime: one asset cache per account id, one file-system
 * cache per root path, and a single icon cache created with the factory. Each lookup creates a
 * cache on first request and returns the same instance afterwards, with the dictionary locked
 * while it is read or filled. DisposeCache drops one file-system cache early, and disposing the
 * factory disposes everything it still holds.
 */
using System.Collections.Generic;
using System.Linq;
using Melvimex.Accounts;
using Melvimex.Common.Interfaces;

namespace Melvimex.Internal.Cache
{
    public class CacheFactory : ICacheFactory
    {
        private Dictionary<string, AssetsImageCache> _assetCache = new Dictionary<string, AssetsImageCache>();
        private Dictionary<string, FileSystemImageCache> _fileCache = new Dictionary<string, FileSystemImageCache>();
        private FileIconCache _iconCache = new FileIconCache(64);

        /// <summary>
        /// Only file-system caches are tracked for early removal, so any other cache type passed
        /// here is left untouched. The key is found by reference equality, and null means this
        /// factory does not hold that cache.
        /// </summary>
        public void DisposeCache(IImageCache cache)
        {
            if (cache is FileSystemImageCache)
            {
                lock (_fileCache)
                {
                    var pair = _fileCache.Where((c) => c.Value == (cache as FileSystemImageCache)).Select(k => k.Key).SingleOrDefault();
                    if (pair != null)
                    {
                        _fileCache[pair].Dispose();
                        _fileCache.Remove(pair);
                    }
                }
            }
        }

        /// <summary>
        /// Each held instance is disposed before its dictionary is cleared, and each field is then
        /// set to null so a second Dispose skips all three blocks.
        /// </summary>
        void System.IDisposable.Dispose()
        {
            if (_assetCache != null)
            {
                _assetCache.Map(e =>
                {
                    e.Value.Dispose();
                });

                _assetCache.Clear();
                _assetCache = null;
            }

            if (_fileCache != null)
            {
                _fileCache.Map(e =>
                {
                    e.Value.Dispose();
                });

                _fileCache.Clear();
                _fileCache = null;
            }

            if (_iconCache != null)
            {
                _iconCache.Dispose();
                _iconCache = null;
            }
        }

        public IImageCache GetImageAssets(object account)
        {
            if (account is IAccount iAccount)
            {
                lock (_assetCache)
                {
                    // Returns null when the argument is not an IAccount or has no AccountId, so
                    // callers must handle a missing cache.
                    if (iAccount.AccountId != null)
                    {
                        if (_assetCache.ContainsKey(iAccount.AccountId) == false)
                        {
                            _assetCache[iAccount.AccountId] = new AssetsImageCache(iAccount, "assets");
                        }

                        return _assetCache[iAccount.AccountId];
                    }
                }
            }
            return null;
        }

        public IImageCache GetImageFileSystem(string rootPath, bool removeOnDispose)
        {
            lock (_fileCache)
            {
                // removeOnDispose only takes effect when a path is first seen; later calls for
                // that path get the existing cache whatever flag they pass.
                if (_fileCache.ContainsKey(rootPath) == false)
                {
                    _fileCache[rootPath] = new FileSystemImageCache(rootPath, 64, removeOnDispose, false);
                }

                return _fileCache[rootPath];
            }
        }

        public IImageCache GetImageIcons()
        {
            return _iconCache;
        }
    }
}
