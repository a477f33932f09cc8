/*
 * Measures how many bytes pass through without storing them: Write and Read both add the count to
 * one counter, which also serves as Length and Position.
 */
using System;
using System.IO;

namespace Melvimex.Internal.Utils
{
  internal class CountingStream : Stream
  {
    private long _counter;
    public override bool CanRead
    {
      get
      {
        return true;
      }
    }

    public override bool CanSeek
    {
      get
      {
        return false;
      }
    }

    public override bool CanWrite
    {
      get
      {
        return true;
      }
    }

    public long Counter
    {
      get
      {
        return _counter;
      }
    }

    public override long Length
    {
      get
      {
        return _counter;
      }
    }

    public override long Position
    {
      get
      {
        return _counter;
      }
      // Setting the position is ignored.
      set
      {
      }
    }

    public override void Flush()
    {
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
      // Leaves the buffer untouched and reports every requested byte as read, so Read never
      // returns 0 for a nonzero count.
      _counter += count;
      return count;
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
      throw new NotImplementedException();
    }

    public override void SetLength(long value)
    {
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
      _counter += count;
    }
  }
}
