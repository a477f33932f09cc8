/*
 * Base for forward-only streams. Subclasses pick readability and writability in the constructor
 * and supply Length and Position through GetLength and GetPosition. Seeking, resizing and setting
 * Position throw NotImplementedException.
 */
using System;
using System.IO;

namespace Melvimex.Internal.Utils
{
  internal abstract class StreamImpl : Stream
  {
    private readonly bool _canRead;
    private readonly bool _canWrite;

    public override bool CanRead
    {
      get
      {
        return _canRead;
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
        return _canWrite;
      }
    }

    public override long Length
    {
      get
      {
        return this.GetLength();
      }
    }

    public override long Position
    {
      get
      {
        return this.GetPosition();
      }
      set
      {
        throw new NotImplementedException();
      }
    }

    /// <summary>
    /// Takes write first and read second, the reverse of the fields' declaration order.
    /// </summary>
    protected StreamImpl(bool canWrite, bool canRead)
    {
      _canWrite = canWrite;
      _canRead = canRead;
    }

    public override void Flush()
    {
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
      throw new NotImplementedException();
    }

    public override void SetLength(long value)
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// Returns 0 unless a subclass overrides it.
    /// </summary>
    protected virtual long GetLength()
    {
      return 0L;
    }

    protected virtual long GetPosition()
    {
      return 0L;
    }
  }
}
