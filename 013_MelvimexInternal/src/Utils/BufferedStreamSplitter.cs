using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Melvimex.Internal.Utils
{
    /// <summary>
    /// Cuts a readable stream into consecutive parts of a fixed size for a multipart upload. Each call to
    /// <see cref="Next"/> reads the next part into memory, so several workers can upload parts at once
    /// while the source is read in order. The source stream stays open: it belongs to the caller.
    /// </summary>
    public class BufferedStreamSplitter : IDisposable
    {
        private readonly Stream _source;
        private readonly int _partSize;
        private readonly SemaphoreSlim _readLock = new SemaphoreSlim(1, 1);
        private int _nextPartId;
        private bool _ended;
        private bool _disposed;

        public BufferedStreamSplitter(Stream source, int partSize, int concurrency)
        {
            _source = source;
            _partSize = partSize;
            AvailableParts = Math.Max(1, concurrency);
        }

        /// <summary>
        /// False when the source cannot be read or the part size is not positive.
        /// </summary>
        public bool CanBeUsed => _source != null && _source.CanRead && _partSize > 0;

        /// <summary>
        /// How many parts may be held in memory at the same time, one per worker.
        /// </summary>
        public int AvailableParts { get; }

        /// <summary>
        /// Reads the next part. Returns null once the source is exhausted (or the splitter disposed).
        /// Every part but the last holds exactly the part size.
        /// </summary>
        public async Task<Part> Next()
        {
            await _readLock.WaitAsync().ConfigureAwait(false);
            try
            {
                if (_ended || _disposed)
                {
                    return null;
                }

                var buffer = new byte[_partSize];
                var filled = 0;
                while (filled < _partSize)
                {
                    var read = await _source.ReadAsync(buffer, filled, _partSize - filled).ConfigureAwait(false);
                    if (read <= 0)
                    {
                        _ended = true;
                        break;
                    }

                    filled += read;
                }

                if (filled == 0)
                {
                    return null;
                }

                return new Part(_nextPartId++, buffer, filled);
            }
            finally
            {
                _readLock.Release();
            }
        }

        public void Dispose()
        {
            _disposed = true;
        }

        /// <summary>
        /// One part of the source: its zero-based number, its bytes as a stream, and their count.
        /// </summary>
        public sealed class Part : IDisposable
        {
            internal Part(int partId, byte[] buffer, int size)
            {
                PartId = partId;
                Size = size;
                _buffer = buffer;
            }

            private byte[] _buffer;

            public int PartId { get; }

            public long Size { get; }

            /// <summary>
            /// A new stream over the part's bytes on each call, so a failed upload can be retried from the start.
            /// </summary>
            public Stream Data
            {
                get
                {
                    var buffer = _buffer ?? throw new ObjectDisposedException(nameof(Part));
                    return new MemoryStream(buffer, 0, (int)Size, false);
                }
            }

            public void Dispose()
            {
                _buffer = null;
            }
        }
    }
}
