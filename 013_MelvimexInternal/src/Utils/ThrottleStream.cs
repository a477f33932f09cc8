/*
 * Wraps a stream and blocks the calling thread after reads or writes so the average transfer rate
 * stays near MaxBytesPerSecond. Bytes are counted within a measuring window started by the
 * stopwatch. When the rate goes over the limit, the thread sleeps for the time the bytes should
 * have taken, and the window restarts.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Melvimex.Internal.Utils
{
    internal class ThrottleStream : Stream
    {
        /// <summary>
        /// Caps a single sleep at one second.
        /// </summary>
        private const double _maxWait = 1f;
        /// <summary>
        /// A computed wait of 40 ms or less is skipped, and the window keeps accumulating.
        /// </summary>
        private const double _minWait = 0.04;

        private readonly Stopwatch _stopwatch;
        /// <summary>
        /// Bytes moved since the measuring window last restarted.
        /// </summary>
        private long _bytesMoved = 0;

        private Stream _internalStream;
        private double _maxBytesPerSecond;

        public override bool CanRead => _internalStream.CanRead;

        public override bool CanSeek => _internalStream.CanSeek;

        public override bool CanWrite => _internalStream.CanWrite;

        public override long Length => _internalStream.Length;

        public double MaxBytesPerSecond
        {
            get => _maxBytesPerSecond;
            set => _maxBytesPerSecond = value;
        }

        public override long Position
        {
            get => _internalStream.Position;
            set => _internalStream.Position = value;
        }

        public ThrottleStream(Stream internalStream, double maxBytesPerSecond)
        {
            _internalStream = internalStream;
            _maxBytesPerSecond = maxBytesPerSecond;
            _stopwatch = new Stopwatch();
            _stopwatch.Start();
        }

        /// <summary>
        /// Disposes the wrapped stream once; clearing the field makes a second call do nothing.
        /// </summary>
        public void Dispose()
        {
            if (_internalStream != null)
            {
                _internalStream.Dispose();
                _internalStream = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Dispose();
            base.Dispose(disposing);
        }

        public override void Flush()
        {
            _internalStream.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            var result = _internalStream.Read(buffer, offset, count);
            // Throttles on the bytes actually read, so an end-of-stream read adds nothing.
            WaitWhenTooFast(result);
            return result;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return _internalStream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            _internalStream.SetLength(value);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            _internalStream.Write(buffer, offset, count);
            WaitWhenTooFast(count);
        }

        /// <summary>
        /// Example: at 1000 bytes per second, 1000 bytes after 0.5 s is a rate of 2000, so the wait
        /// is min(1, 1.0 − 0.5) = 0.5 s; the thread sleeps 500 ms, then the window restarts.
        /// </summary>
        private void WaitWhenTooFast(int read)
        {
            _bytesMoved += read;
            double totalSeconds = _stopwatch.Elapsed.TotalSeconds;
            double num1 = _bytesMoved / totalSeconds;

            if (num1 <= (double)_maxBytesPerSecond)
                return;

            double yield = Math.Min(_maxWait, _bytesMoved / (double)_maxBytesPerSecond - totalSeconds);
            if (yield <= (double)_minWait)
                return;

            Thread.Sleep((int)(1000.0 * yield));
            // Restarting after a sleep measures the next window fresh instead of averaging over
            // the whole lifetime.
            _stopwatch.Restart();
            _bytesMoved = 0L;
        }
    }
}
