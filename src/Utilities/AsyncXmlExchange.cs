/*
 * Exchanges XML documents over a stream, each framed as a 10-byte ASCII tag, a 4-byte
 * little-endian length and the saved XML bytes. Sending is synchronous on the caller's thread.
 * Receiving is a chain of asynchronous reads that starts in the constructor and fills the header,
 * then the payload, then loops, raising XmlReceived or Error on the stream's callback threads. A
 * Close document ends the loop, and so does any failure after it is reported to Error.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace Jaltavia.EditVoicepack.Utilities
{
	/// <summary>
	/// Receives each whole document that arrives, Close excepted.
	/// </summary>
	internal delegate void AsyncXmlReceivedDelegate(XmlDocument document);

	/// <summary>
	/// Receives a failure of reading, or of a send that does not ignore its exceptions.
	/// </summary>
	internal delegate void AsyncXmlErrorDelegate(Exception exception);

	internal sealed class AsyncXmlExchange : IDisposable
	{
		public event AsyncXmlErrorDelegate Error;

		public event AsyncXmlReceivedDelegate XmlReceived;

		private readonly Stream stream;
		private readonly byte[] header = Encoding.ASCII.GetBytes("EvpUpdXml1");
		/// <summary>
		/// Holds the tag plus the Int32 payload length: 10 + 4 = 14 bytes.
		/// </summary>
		private readonly byte[] headerBuffer = new byte[14];
		/// <summary>
		/// Counts how much of the header has arrived; a short read resumes at this offset with the
		/// remaining count.
		/// </summary>
		private int headerBufferRead;

		private byte[] payloadBuffer;
		private int payloadBufferRead;

		private bool closeCommandReceived;

		public AsyncXmlExchange(Stream stream)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			this.stream = stream;

			BeginReadingHeader();
		}

		public void SendXmlDocument(XmlDocument document)
		{
			SendXmlDocument(document, true);
		}

		/// <summary>
		/// With ignoreException true, as the one-argument overload passes, a failed send is dropped
		/// without any report.
		/// </summary>
		public void SendXmlDocument(XmlDocument document, bool ignoreException)
		{
			try
			{
				byte[] data;
				using (MemoryStream stream = new MemoryStream(1024))
				{
					document.Save(stream);
					data = stream.ToArray();
				}

				byte[] buffer;

				// Sized exactly for the frame: a 200-byte document gives 10 + 4 + 200 = 214 bytes.
				using (MemoryStream stream = new MemoryStream(data.Length + headerBuffer.Length))
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					writer.Write(header, 0, header.Length);
					writer.Write(data.Length);
					writer.Write(data, 0, data.Length);

					buffer = stream.ToArray();
				}

				this.stream.Write(buffer, 0, buffer.Length);
				this.stream.Flush();
			}
			catch (Exception ex)
			{
				if (!ignoreException)
				{
					RaiseError(ex);
				}
			}
		}

		private void BeginReadingHeader()
		{
			if (!closeCommandReceived)
			{
				stream.BeginRead(headerBuffer, headerBufferRead, headerBuffer.Length - headerBufferRead,
					ReadHeaderCallback, null);
			}
		}

		private void ReadHeaderCallback(IAsyncResult result)
		{
			try
			{
				int read = stream.EndRead(result);
				// A zero-byte read means the stream ended and becomes EndOfStreamException,
				// reported through Error.
				if (read == 0)
				{
					throw new EndOfStreamException();
				}

				headerBufferRead += read;

				if (headerBufferRead < headerBuffer.Length)
				{
					BeginReadingHeader();
				}
				else
				{
					bool isWrongHeader;
					int dataLength;
					using (BinaryReader reader = new BinaryReader(new MemoryStream(headerBuffer, false)))
					{
						byte[] headerCheck = reader.ReadBytes(header.Length);
						isWrongHeader = headerCheck.Length != header.Length;
						for (int i = 0; i < header.Length && !isWrongHeader; i++)
						{
							if (headerCheck[i] != header[i])
								isWrongHeader = true;
						}

						dataLength = reader.ReadInt32();
					}

					if (isWrongHeader)
						throw new IOException("Invalid header received");

					headerBufferRead = 0;
					payloadBufferRead = 0;
					// The buffer is sized from the length field as received; a negative value
					// makes this allocation throw, which goes to Error.
					payloadBuffer = new byte[dataLength];
					BeginReadingPayload();
				}
			}
			catch (Exception ex)
			{
				// No new read is started after a failure, so any error ends the receive loop.
				RaiseError(ex);
			}
		}

		private void BeginReadingPayload()
		{
			stream.BeginRead(payloadBuffer, payloadBufferRead, payloadBuffer.Length - payloadBufferRead,
				ReadPayloadCallback, null);
		}

		private void ReadPayloadCallback(IAsyncResult result)
		{
			try
			{
				int read = stream.EndRead(result);
				if (read == 0)
				{
					throw new EndOfStreamException();
				}

				payloadBufferRead += read;

				if (payloadBufferRead < payloadBuffer.Length)
				{
					BeginReadingPayload();
				}
				else
				{
					XmlDocument xmlDocument = new XmlDocument();
					// With no resolver, external DTDs or entities named in the document are not
					// fetched.
					xmlDocument.XmlResolver = null;
					using (MemoryStream memoryStream = new MemoryStream(payloadBuffer, false))
					{
						xmlDocument.Load(memoryStream);
					}

					// Close is recognized only while an XmlReceived handler is attached; with
					// none, every document, Close included, is dropped and reading continues.
					if (XmlReceived != null)
					{
						if (xmlDocument.DocumentElement.Name == "Close")
						{
							closeCommandReceived = true;
						}
						else
						{
							XmlReceived(xmlDocument);
						}
					}

					payloadBuffer = null;
					payloadBufferRead = 0;
					headerBufferRead = 0;
					if (!closeCommandReceived)
					{
						BeginReadingHeader();
					}
				}
			}
			catch (Exception ex)
			{
				RaiseError(ex);
			}
		}

		private void RaiseError(Exception ex)
		{
			if (Error != null)
			{
				Error(ex);
			}
		}

		public void Dispose()
		{
			stream.Close();
		}
	}
}
