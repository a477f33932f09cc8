/*
 * Carries one progress report: bytes moved by a single call, the length ProgressStream recorded
 * (possibly -1), its running total in StreamPosition, and whether the bytes were read or written.
 */
using System;

namespace Melvimex.Internal.Utils
{
    public class ProgressStreamReportEventArgs : EventArgs
    {
        public long BytesMoved { get; }

        public long StreamLength { get; }

        public long StreamPosition { get; }

        public bool WasRead { get; }

        public ProgressStreamReportEventArgs()
        {
        }

        public ProgressStreamReportEventArgs(long bytesMoved, long streamLength, long streamPosition, bool wasRead)
          : this()
        {
            BytesMoved = bytesMoved;
            StreamLength = streamLength;
            StreamPosition = streamPosition;
            WasRead = wasRead;
        }
    }
}
