/*
 * Connects a writer and a reader through a 1 MiB ring buffer, so data can pass between threads
 * without being held all at once. Write keeps retrying until the reader frees space, and Read
 * polls in 10 ms waits until data arrives. Complete marks the end, so Read returns 0 once the
 * buffer drains. The nested projection exposes one direction each, sharing the buffer and
 * counters, and disposing either view disposes the shared stream.
 */
using System;
using System.IO;
using System.Threading;

namespace Melvimex.Internal.Utils
{
  internal partial class CopyStream : StreamImpl
  {
    private const int bufferSize = 1 * 1024 * 1024;
    /// <summary>
    /// Positions wrap modulo bufferSize; equal read and write positions mean the buffer is empty.
    /// </summary>
    private byte[] _buffer = new byte[bufferSize];
    private int _readPosition;
    private int _writePosition;
    private bool _completed;
    private long _totalWritten;
    private long _totalRead;
    private AutoResetEvent _readEvent = new AutoResetEvent(false);
    private AutoResetEvent _writeEvent = new AutoResetEvent(false);
    private readonly object _lock = new object();

    public CopyStream(long expectedLength) : base(true, true)
    {
    }

    public void Complete()
    {
      _completed = true;
    }

    public override void Flush()
    {
    }

    public Stream GetInputStream()
    {
      return new ProjectionCopyStream(this, true);
    }

    public Stream GetOutputStream()
    {
      return new ProjectionCopyStream(this, false);
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
      int num = 0;
      while (num == 0)
      {
        // The 10 ms timeout means a missed signal only delays the next check instead of blocking
        // for good.
        _readEvent.WaitOne(10);

        lock (_lock)
        {
          if (_buffer == null) throw new ObjectDisposedException("CopyStream");
          if (_completed && _writePosition == _readPosition) return 0;
          // Unwraps the write position when it has wrapped behind the reader: read at 1048000 and
          // write at 100 give 1048676, so 676 bytes are readable.
          int num2 = _writePosition < _readPosition ? _writePosition + bufferSize : _writePosition;
          // Nothing new written yet: leave the lock and wait again.
          if (num2 <= _readPosition) continue;
          int num3 = num2 - _readPosition;
          num = Math.Min(num3, count);
          for (int i = 0; i < num; i++)
          {
            buffer[i + offset] = _buffer[(_readPosition + i) % bufferSize];
          }
          _totalRead += num;
          _readPosition = (_readPosition + num) % bufferSize;
        }
      }

      _writeEvent.Set();

      return num;
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
      throw new NotSupportedException();
    }

    public override void SetLength(long value)
    {
      throw new NotSupportedException();
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
      int num = 0;
      while (num < count)
      {
        lock (_lock)
        {
          if (_buffer == null) throw new ObjectDisposedException("CopyStream");
          // Free space is measured up to the read position, moved forward one lap when it is at or
          // behind the writer; with both at 0 that is 1048576 bytes.
          int num2 = _readPosition <= _writePosition ? _readPosition + bufferSize : _readPosition;
          // Keeps a 10-byte gap so the writer never catches up with the reader, which would make a
          // full buffer look empty.
          int num3 = num2 - _writePosition - 10;
          // When there is no room, the loop retakes the lock and checks again until Read advances.
          if (num3 > 0)
          {
            int num4 = Math.Min(num3, count - num);
            for (int i = 0; i < num4; i++)
            {
              _buffer[(_writePosition + i) % bufferSize] = buffer[num + i + offset];
            }
            _writePosition = (_writePosition + num4) % bufferSize;
            num += num4;
            _totalWritten += num4;
            _readEvent.Set();
          }
        }
      }
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);

      lock (_lock)
      {
        if (_writeEvent != null)
        {
          _writeEvent.Dispose();
          _writeEvent = null;
        }
        if (_readEvent != null)
        {
          _readEvent.Dispose();
          _readEvent = null;
        }
        // Read and Write check for this null buffer under the lock.
        _buffer = null;
      }
    }

    private partial class ProjectionCopyStream : StreamImpl
    {
      private readonly bool _isRead;
      private readonly CopyStream _stream;

      public override int Read(byte[] buffer, int offset, int count)
      {
        if (_isRead)
          return _stream.Read(buffer, offset, count);

        throw new NotImplementedException();
      }

      public override void Write(byte[] buffer, int offset, int count)
      {
        if (!_isRead)
          _stream.Write(buffer, offset, count);
        else
          throw new NotImplementedException();
      }

      protected override void Dispose(bool disposing)
      {
        // Disposes the shared stream, so closing either view ends both.
        _stream.Dispose();
      }

      protected override long GetLength()
      {
        // Length is the total written so far, not a fixed size.
        return _stream._totalWritten;
      }

      protected override long GetPosition()
      {
        if (!_isRead)
          return _stream._totalWritten;

        return _stream._totalRead;
      }
    }
  }
}
