namespace Melvimex.Common.Utils
{
    #region References
    using System;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    #endregion

    /// <summary>
    /// Cuts a stream into numbered parts of partSize bytes (the last may be shorter) for a multipart
    /// upload. Parts are read in order, one at a time, into memory; at most AvailableParts of them
    /// are held at once, and disposing a part frees its place for the next one.
    /// </summary>
    public class BufferedStreamSplitter : IDisposable
    {
        private readonly Stream _source;
        private readonly int _partSize;
        private readonly SemaphoreSlim _slots;
        private readonly SemaphoreSlim _readLock = new SemaphoreSlim(1, 1);
        private int _nextPartId;
        private bool _finished;

        public BufferedStreamSplitter(Stream source, int partSize, int concurrency)
        {
            _source = source;
            _partSize = partSize;
            AvailableParts = Math.Max(concurrency, 1);
            _slots = new SemaphoreSlim(AvailableParts, AvailableParts);
        }

        /// <summary>
        /// False when the stream cannot be read or the part size is not positive.
        /// </summary>
        public bool CanBeUsed => _source != null && _source.CanRead && _partSize > 0;

        public int AvailableParts { get; }

        /// <summary>
        /// The next part, or null once the stream is used up.
        /// </summary>
        public async Task<Part> Next()
        {
            await _slots.WaitAsync().ConfigureAwait(false);
            await _readLock.WaitAsync().ConfigureAwait(false);
            try
            {
                var buffer = new byte[_partSize];
                int size = 0;
                while (!_finished && size < _partSize)
                {
                    int read = await _source.ReadAsync(buffer, size, _partSize - size).ConfigureAwait(false);
                    if (read == 0)
                    {
                        _finished = true;
                    }

                    size += read;
                }

                if (size == 0)
                {
                    _slots.Release();
                    return null;
                }

                return new Part(_nextPartId++, buffer, size, _slots);
            }
            finally
            {
                _readLock.Release();
            }
        }

        public void Dispose()
        {
            _readLock.Dispose();
        }

        public sealed class Part : IDisposable
        {
            private readonly byte[] _buffer;
            private SemaphoreSlim _slots;

            internal Part(int partId, byte[] buffer, int size, SemaphoreSlim slots)
            {
                PartId = partId;
                _buffer = buffer;
                Size = size;
                _slots = slots;
            }

            /// <summary>
            /// Zero-based number of the part.
            /// </summary>
            public int PartId { get; }

            public long Size { get; }

            /// <summary>
            /// A new stream over the part's bytes on every read, so a failed upload can be retried.
            /// </summary>
            public Stream Data => new MemoryStream(_buffer, 0, (int)Size, false);

            public void Dispose()
            {
                Interlocked.Exchange(ref _slots, null)?.Release();
            }
        }
    }
}
