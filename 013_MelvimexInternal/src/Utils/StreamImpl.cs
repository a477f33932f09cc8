/*
 * Abstract, non-seekable Stream base whose read and write abilities are fixed by the constructor.
 * Length and Position read through GetLength and GetPosition, which return 0 unless overridden.
 * Seek, SetLength and setting Position throw NotImplementedException, and Flush does nothing.
 */
using System;
using System.IO;

namespace Melvimex.Internal.Utils
{
	internal abstract class StreamImpl : Stream
	{
		public override bool CanRead => _canRead;

		public override bool CanSeek => false;

		public override bool CanWrite => _canWrite;

		public override long Length => GetLength();

		public override long Position
		{
			get => GetPosition();
			set => throw new NotImplementedException();
		}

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

		protected virtual long GetLength()
		{
			return 0;
		}

		protected virtual long GetPosition()
		{
			return 0;
		}

		private readonly bool _canRead;
		private readonly bool _canWrite;
	}
}
