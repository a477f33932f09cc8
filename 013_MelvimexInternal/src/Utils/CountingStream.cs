/*
 * Stream that stores no data and only counts bytes: Write and Read each add count to Counter,
 * which Length and Position report, and setting Position is ignored.
 */
using System;
using System.IO;

namespace Melvimex.Internal.Utils
{
	internal class CountingStream : Stream
	{
		public override bool CanRead => true;

		public override bool CanSeek => false;

		public override bool CanWrite => true;

		public long Counter { get; private set; }

		public override long Length => Counter;

		public override long Position
		{
			get => Counter;
			set
			{
				// do nothing
			}
		}

		public override void Flush()
		{
		}


		/// <summary>
		/// Leaves buffer untouched but reports count bytes read, so reads never signal end of
		/// stream.
		/// </summary>
		public override int Read(byte[] buffer, int offset, int count)
		{
			Counter += count;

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
			Counter += count;
		}
	}
}
