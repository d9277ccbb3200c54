using System;
using System.IO;
using System.IO.Pipes;

namespace Jaltavia.EditVoicepack.Utilities
{
	/// <summary>
	/// The client end of a named pipe that another process on this machine has opened, as a
	/// Stream.
	/// </summary>
	internal sealed class NamedPipe : Stream
	{
		private readonly NamedPipeClientStream pipe;

		/// <summary>
		/// FileMode.Open connects to the pipe at once, failing when no such pipe is open, as
		/// opening a missing file does; access gives the direction.
		/// </summary>
		public NamedPipe(String name, FileMode mode, FileAccess access)
		{
			if (mode != FileMode.Open)
			{
				throw new NotSupportedException("Only FileMode.Open is supported: " + mode);
			}

			PipeDirection direction = access == FileAccess.Read ? PipeDirection.In
				: access == FileAccess.Write ? PipeDirection.Out : PipeDirection.InOut;
			pipe = new NamedPipeClientStream(".", name, direction, PipeOptions.Asynchronous);
			try
			{
				pipe.Connect(0);
			}
			catch
			{
				pipe.Dispose();
				throw;
			}
		}

		public override bool CanRead
		{
			get
			{
				return pipe.CanRead;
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
				return pipe.CanWrite;
			}
		}

		public override long Length
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public override long Position
		{
			get
			{
				throw new NotSupportedException();
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
		{
			return pipe.BeginRead(buffer, offset, count, callback, state);
		}

		public override int EndRead(IAsyncResult asyncResult)
		{
			return pipe.EndRead(asyncResult);
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			return pipe.Read(buffer, offset, count);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			pipe.Write(buffer, offset, count);
		}

		public override void Flush()
		{
			pipe.Flush();
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException();
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				pipe.Dispose();
			}

			base.Dispose(disposing);
		}
	}
}
