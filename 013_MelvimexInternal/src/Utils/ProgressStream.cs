/*
 * Wraps another stream and reports read and write progress through events, passing every call
 * through to the inner stream. Progress can be aggregated: a parent registers child
 * ProgressStreams, and their read and write events add into the parent's totals and are re-raised
 * as the parent's own events. After UseSubStreams, the parent counts only what its children report
 * and ignores its own reads and writes.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Melvimex.Internal.Utils
{
    public class ProgressStream : Stream
    {
        /// <summary>
        /// Registered child streams. The set is also the lock that guards the counters in the child
        /// handlers and in Add and Remove.
        /// </summary>
        private readonly HashSet<ProgressStream> _subStreams = new HashSet<ProgressStream>();
        private readonly Stream _innerStream;
        /// <summary>
        /// Reported as StreamLength in every event. With -1 it is read from a seekable inner stream
        /// at construction; otherwise the passed value is kept, so an unseekable stream without a
        /// length reports -1. The Length property reads the inner stream live.
        /// </summary>
        private readonly long _length;
        private long _bytesRead;
        private long _bytesWritten;
        /// <summary>
        /// Once set there is no call that clears it.
        /// </summary>
        private bool _useSubstream;

        public override bool CanRead => _innerStream.CanRead;

        public override bool CanSeek => _innerStream.CanSeek;

        public override bool CanWrite => _innerStream.CanWrite;

        public override long Length => _innerStream.Length;

        public override long Position
        {
            get => _innerStream.Position;
            set => _innerStream.Position = value;
        }

        public event ProgressStreamReportDelegate BytesMoved;

        public event ProgressStreamReportDelegate BytesRead;

        public event ProgressStreamReportDelegate BytesWritten;

        public ProgressStream(Stream streamToReportOn, long length = -1)
        {
            if (streamToReportOn != null)
            {
                _innerStream = streamToReportOn;
                if (length == -1 && _innerStream.CanSeek)
                    _length = _innerStream.Length;
                else
                    _length = length;
            }
            else
            {
                throw new ArgumentNullException("streamToReportOn");
            }
        }

        public void AddSubProgress(ProgressStream stream)
        {
            lock (_subStreams)
            {
                // A stream that is already registered is ignored, so its handlers are never
                // attached twice.
                if (!_subStreams.Add(stream))
                    return;
                stream.BytesRead += SubStream_BytesRead;
                stream.BytesWritten += SubStream_BytesWritten;
            }
        }

        public override void Flush() => _innerStream.Flush();

        public override int Read(byte[] buffer, int offset, int count)
        {
            // Counts the bytes actually returned, so an end-of-stream read still raises events,
            // with 0 moved.
            int num = _innerStream.Read(buffer, offset, count);

            if (!_useSubstream)
            {
                _bytesRead += num;
                OnBytesRead(num, _bytesRead);
                OnBytesMoved(num, _bytesRead, true);
            }

            return num;
        }

        public void RemoveSubProgress(ProgressStream stream, bool keepProgress)
        {
            lock (_subStreams)
            {
                // A null stream or one that was never added is ignored.
                if (stream == null || !_subStreams.Remove(stream))
                    return;
                // Example: the parent total is 1000, of which a child contributed 400; removing it
                // with keepProgress false leaves 600. The subtraction uses the child's own
                // counters, so it equals the child's contribution only if the child was added
                // before it moved any bytes.
                if (!keepProgress)
                {
                    _bytesRead -= stream._bytesRead;
                    _bytesWritten -= stream._bytesWritten;
                }

                stream.BytesRead -= SubStream_BytesRead;
                stream.BytesWritten -= SubStream_BytesWritten;
            }
        }

        public override long Seek(long offset, SeekOrigin origin) => _innerStream.Seek(offset, origin);

        public override void SetLength(long value) => _innerStream.SetLength(value);

        public void UseSubStreams() => _useSubstream = true;

        public override void Write(byte[] buffer, int offset, int count)
        {
            _innerStream.Write(buffer, offset, count);

            if (_useSubstream)
                return;
            // Write returns nothing, so the requested count is what gets counted.
            _bytesWritten += count;
            OnBytesWritten(count, _bytesWritten);
            OnBytesMoved(count, _bytesWritten, false);
        }

        protected virtual void OnBytesMoved(long bytesMoved, long totalMoved, bool isRead)
        {
            // The delegate is copied to a local so an unsubscribe between the null check and the
            // call cannot leave it null.
            ProgressStreamReportDelegate bytesMoved1 = BytesMoved;
            if (bytesMoved1 == null)
                return;

            // The StreamPosition slot receives the running total, not the inner stream's Position.
            ProgressStreamReportEventArgs args = new ProgressStreamReportEventArgs(bytesMoved, _length, totalMoved, isRead);

            bytesMoved1(this, args);
        }

        protected virtual void OnBytesRead(long bytesMoved, long totalMoved)
        {
            ProgressStreamReportDelegate bytesRead = BytesRead;
            if (bytesRead == null)
                return;

            ProgressStreamReportEventArgs args = new ProgressStreamReportEventArgs(bytesMoved, _length, totalMoved, true);

            bytesRead(this, args);
        }

        protected virtual void OnBytesWritten(long bytesMoved, long totalMoved)
        {
            ProgressStreamReportDelegate bytesWritten = BytesWritten;
            if (bytesWritten == null)
                return;

            ProgressStreamReportEventArgs args = new ProgressStreamReportEventArgs(bytesMoved, _length, totalMoved, false);

            bytesWritten(this, args);
        }

        /// <summary>
        /// The child's chunk is added under the lock and the new total is captured there; the
        /// events are raised after the lock is released, so subscriber code never runs while it is
        /// held. Re-raising through OnBytesRead lets a parent of this stream aggregate in turn.
        /// </summary>
        private void SubStream_BytesRead(object sender, ProgressStreamReportEventArgs args)
        {
            long totalMoved;
            lock (_subStreams)
            {
                _bytesRead += args.BytesMoved;
                totalMoved = _bytesRead;
            }
            OnBytesRead(args.BytesMoved, totalMoved);
            OnBytesMoved(args.BytesMoved, totalMoved, true);
        }

        private void SubStream_BytesWritten(object sender, ProgressStreamReportEventArgs args)
        {
            long totalMoved;
            lock (_subStreams)
            {
                _bytesWritten += args.BytesMoved;
                totalMoved = _bytesWritten;
            }
            OnBytesWritten(args.BytesMoved, totalMoved);
            OnBytesMoved(args.BytesMoved, totalMoved, false);
        }
    }
}
