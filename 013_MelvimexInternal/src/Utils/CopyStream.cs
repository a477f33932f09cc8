#pragma warning disable SA1615 // Element return value should be documented

#pragma warning disable SA1600 // Elements should be documented

using System;
using System.IO;
using System.Threading;

namespace Melvimex.Internal.Utils
{
	/// <summary>
	/// Bounded 1 MB ring buffer joining one writer (GetOutputStream) and one reader
	/// (GetInputStream).
	/// </summary>
	internal class CopyStream : StreamImpl
	{
		public CopyStream(long expectedLength) : base(true, true)
		{
		}

		/// <summary>
		/// Without this call Read keeps waiting once the writer is done. After it, Read returns 0
		/// once every written byte has been read.
		/// </summary>
		public void Complete()
		{
			_completed = true;
		}

		public override void Flush()
		{
		}

		public Stream GetInputStream()
		{
			return new ProjectionCopyStream(this, isRead: true);
		}

		public Stream GetOutputStream()
		{
			return new ProjectionCopyStream(this, isRead: false);
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			int bytesRead = 0;

			while (bytesRead == 0)
			{
				// Waits at most 10 ms before checking again, so a missed signal only delays the
				// read.
				_readEvent.WaitOne(10);

				lock (_lock)
				{
					if (_buffer == null)
						throw new ObjectDisposedException("CopyStream");

					if (_completed && _writePosition == _readPosition)
						return 0;

					// Unwraps the write position when the writer has wrapped past the end.
					// Example: read 1,048,000 and write 100 gives 100 + 1,048,576 − 1,048,000 =
					// 676 bytes available. Equal positions mean empty.
					int writePosition = _writePosition < _readPosition
						? (_writePosition + bufferSize)
						: _writePosition;

					if (writePosition > _readPosition)
					{
						int available = writePosition - _readPosition;

						bytesRead = Math.Min(available, count);

						for (int i = 0; i < bytesRead; i++)
						{
							buffer[i + offset] = _buffer[(_readPosition + i) % bufferSize];
						}

						_totalRead += bytesRead;
						_readPosition = (_readPosition + bytesRead) % bufferSize;
					}
				}
			}

			_writeEvent.Set();

			return bytesRead;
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
			int written = 0;

			// Returns only after all count bytes are buffered, retrying while the reader frees
			// space.
			while (written < count)
			{
				lock (_lock)
				{
					if (_buffer == null)
						throw new ObjectDisposedException("CopyStream");

					int readPosition = _readPosition <= _writePosition
						? (_readPosition + bufferSize)
						: _readPosition;

					// Keeps 10 bytes free so the writer never catches up to the reader, since
					// equal positions would read as empty. Empty buffer: 1,048,576 − 10 =
					// 1,048,566 writable.
					int available = readPosition - _writePosition - 10;

					if (available > 0)
					{
						int chunk = Math.Min(available, count - written);

						for (int i = 0; i < chunk; i++)
						{
							_buffer[(_writePosition + i) % bufferSize] = buffer[written + i + offset];
						}

						_writePosition = (_writePosition + chunk) % bufferSize;
						written += chunk;
						_totalWritten += chunk;
						_readEvent.Set();
					}
				}
			}
		}

		/// <summary>
		/// Clearing _buffer makes later Read and Write calls that reach the lock throw
		/// ObjectDisposedException.
		/// </summary>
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

				_buffer = null;
			}
		}

		private class ProjectionCopyStream : StreamImpl
		{
			public ProjectionCopyStream(CopyStream stream, bool isRead) : base(!isRead, isRead)
			{
				_isRead = isRead;
				_stream = stream;
			}

			public override int Read(byte[] buffer, int offset, int count)
			{
				if (!_isRead)
					throw new NotImplementedException();

				return _stream.Read(buffer, offset, count);
			}

			public override void Write(byte[] buffer, int offset, int count)
			{
				if (_isRead)
					throw new NotImplementedException();

				_stream.Write(buffer, offset, count);
			}

			/// <summary>
			/// Disposing the read end disposes the shared CopyStream, which closes both ends.
			/// Disposing the write end marks it complete so the reader can drain what remains.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				if (_isRead)
					_stream.Dispose();
				else
					_stream.Complete();
			}

			/// <summary>
			/// Grows while copying; it is the byte count written so far, not a final size.
			/// </summary>
			protected override long GetLength()
			{
				return _stream._totalWritten;
			}

			protected override long GetPosition()
			{
				return _isRead
					? _stream._totalRead
					: _stream._totalWritten;
			}

			private readonly bool _isRead;

			private readonly CopyStream _stream;
		}

		private const int bufferSize = 1024 * 1024;  // one megabyte

		private bool _completed;

		private int _readPosition;

		private long _totalRead;

		private long _totalWritten;

		private int _writePosition;

		// Use a CopyStream to copy data from the input stream to the output
		// stream asynchronously, keeping the amount of data in the buffer
		// limited to the size of the CopyStream's buffer (1 megabyte).

		// This Stream allows one and only one thread to be copying data in and
		// one and only one thread to be copying data out!  If multiple threads
		// need to do reads or writes to this Stream in parallel, then the calls
		// need to be synchronized.

		private readonly object _lock = new object();

		private byte[] _buffer = new byte[bufferSize];

		private AutoResetEvent _readEvent = new AutoResetEvent(false);

		private AutoResetEvent _writeEvent = new AutoResetEvent(false);
	}
}
