/*
 * Writes raw bytes into an AsyncXmlExchange from the server end of a pipe and checks that a framed
 * message is raised only once it is whole and that a bad header raises Error.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Collections.Concurrent;
using Jaltavia.EditVoicepack.Utilities;
using Xunit;

namespace Jaltavia.EditVoicepack.UpdateProcess.Tests
{
	public class AsyncXmlExchangeTests
	{
		[Fact]
		public void MessageInPiecesIsReceivedWholeAndWrongHeaderRaisesError()
		{
			String name = "evptest" + Guid.NewGuid().ToString("N");
			using (NamedPipeServerStream server = new NamedPipeServerStream(name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
			using (AsyncXmlExchange exchange = new AsyncXmlExchange(new NamedPipe(name, FileMode.Open, FileAccess.ReadWrite)))
			{
				server.WaitForConnection();
				BlockingCollection<Object> received = new BlockingCollection<Object>();
				// Both events feed one queue, so the test waits on whichever comes first.
				exchange.XmlReceived += document => received.Add(document.OuterXml);
				exchange.Error += exception => received.Add(exception);

				byte[] payload = Encoding.UTF8.GetBytes("<Test>whole</Test>");
				// Header, version tag, length and payload are each written and flushed with a
				// pause, so the exchange must join reads that arrive in pieces.
				foreach (byte[] piece in new[] {Encoding.ASCII.GetBytes("EvpUpd"), Encoding.ASCII.GetBytes("Xml1"), BitConverter.GetBytes(payload.Length), payload})
				{
					server.Write(piece, 0, piece.Length);
					server.Flush();
					Thread.Sleep(50);
				}

				Object item;
				Assert.True(received.TryTake(out item, 10000));
				Assert.Equal("<Test>whole</Test>", item);

				// Differs from the accepted header only in its last character.
				byte[] wrong = Encoding.ASCII.GetBytes("EvpUpdXml2\u0001\0\0\0x");
				server.Write(wrong, 0, wrong.Length);
				Assert.True(received.TryTake(out item, 10000));
				Assert.Equal("Invalid header received", Assert.IsType<IOException>(item).Message);
			}
		}
	}
}
