/*
 * Exercises CommTCP against a CommTCPServer on a local port. It checks line and framed reads,
 * minimum and maximum character counts, replies that arrive in pieces, and read timeouts. It also
 * checks that the server closes a client whose message handler throws, and that the client waits
 * between reconnect attempts. Each server handler replies only once a whole line has arrived.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GarvoNia.Common.Communication;
using Xunit;

namespace GarvoNia.Tests
{
    public class CommunicationTests
    {
        [Fact]
        public void TcpClientAndServerExchangeALineAndAnEscapedFrame()
        {
            // The frame holds a doubled escape (0x10) and an RLE run of five 0x43 bytes.
            byte[] frame = { 0x41, 0x10, 0x10, 0x42, 0x10, 0x01, 0x05, 0x43, 0x44, 0x10, 0x03 };
            CommTCPServer server = new CommTCPServer(3290, 4);
            server.ReceivedEvent += (s, args) =>
            {
                string text = Encoding.ASCII.GetString(args.ReceiveBytes);
                // Bytes before the newline are left unprocessed, so the server keeps them and
                // passes them again with the next bytes that arrive.
                if (!text.Contains("\n"))
                    return;
                args.NumReceiveBytesProcessed = args.ReceiveBytes.Length;
                args.ReplyBytes = text.StartsWith("FRAME") ? frame : Encoding.ASCII.GetBytes("echo " + text.Trim() + "\n");
            };
            server.Start();
            CommTCP client = new CommTCP(3290);
            try
            {
                Assert.True(client.Open());
                client.Write("hello\r\n");
                Assert.Equal("echo hello", client.Read().Trim());

                client.Write("FRAME\r\n");
                // The frame reads back as 0x41, then 0x10 from the doubled 0x10, then 0x42, then
                // five 0x43 from the run 0x10 0x01 0x05 0x43, then 0x44. The closing 0x10 0x03 is
                // not returned.
                byte[] read = client.ReadBIN(0x10, 0x03);
                Assert.Equal(new byte[] { 0x41, 0x10, 0x42, 0x43, 0x43, 0x43, 0x43, 0x43, 0x44 }, read);
            }
            finally
            {
                client.Close();
                server.Stop();
            }
        }

        [Fact]
        public void ReadsStopAtMaxCharsAndTimeOutOnAnIncompleteReply()
        {
            CommTCPServer server = new CommTCPServer(3291, 4);
            server.ReceivedEvent += (s, args) =>
            {
                string text = Encoding.ASCII.GetString(args.ReceiveBytes);
                if (!text.Contains("\n"))
                    return;
                args.NumReceiveBytesProcessed = args.ReceiveBytes.Length;
                args.ReplyBytes = text.StartsWith("LINE") ? Encoding.ASCII.GetBytes("ABCDEF\r\n")
                    : text.StartsWith("HALF") ? new byte[] { 0x41, 0x10 } : Encoding.ASCII.GetBytes("AB");
                if (text.StartsWith("SLOW"))
                {
                    // Each piece is broadcast 250 ms after the one before it.
                    args.Broadcast = true;
                    Task.Run(() =>
                    {
                        foreach (string piece in new[] { "CD", "EF", "\r\n" })
                        {
                            Thread.Sleep(250);
                            s.Broadcast(piece);
                        }
                    });
                }
            };
            server.Start();
            CommTCP client = new CommTCP(3291);
            try
            {
                Assert.True(client.Open());
                client.Write("LINE\r\n");
                // The read ends once 3 characters have come. The remaining "DEF" and line end stay
                // buffered for the next Read.
                Assert.Equal("ABC", client.Read(1, 3));
                Assert.Equal("DEF", client.Read().Trim());

                // A reply that keeps coming in pieces, each within the timeout, is read whole.
                client.Write("SLOW\r\n");
                Assert.Equal("ABCDEF", client.Read().Trim());

                // A frame whose terminator never comes, and a reply shorter than minChars, end at
                // the read timeout.
                client.Write("HALF\r\n");
                // The reply 0x41 0x10 has no terminator, so the framed read gives nothing once the
                // timeout passes.
                Assert.Empty(client.ReadBIN(0x10, 0x03));
                client.Write("PART\r\n");
                // "AB" is shorter than the 5 characters asked for, so the read must end by timing
                // out within 5 s rather than hang.
                Task<string> read = Task.Run(() => client.Read(5, 100));
                Assert.True(read.Wait(5000));
            }
            finally
            {
                client.Close();
                server.Stop();
            }
        }

        [Fact]
        public void ServerClosesAClientWhoseMessageFails()
        {
            CommTCPServer server = new CommTCPServer(3292, 4);
            // Every message makes the handler throw.
            server.ReceivedEvent += (s, args) => { throw new InvalidOperationException(); };
            server.Start();
            try
            {
                using (System.Net.Sockets.TcpClient peer = new System.Net.Sockets.TcpClient("127.0.0.1", 3292))
                {
                    peer.GetStream().ReadTimeout = 3000;
                    peer.GetStream().WriteByte(0x41);
                    // -1 means the server closed the connection. If the server stays silent
                    // instead, the 3 s read timeout makes ReadByte throw.
                    Assert.Equal(-1, peer.GetStream().ReadByte());
                }
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void ReconnectAttemptsWaitTheReconnectDelay()
        {
            CommTCPServer server = new CommTCPServer(3293, 4);
            ManualResetEvent accepted = new ManualResetEvent(false);
            server.ConnectedEvent += (s, args) => accepted.Set();
            server.Start();
            CommTCP client = new CommTCP(3293) { ReconnectDelay = TimeSpan.FromSeconds(1.5), ReconnectTries = 2 };
            ManualResetEvent disconnected = new ManualResetEvent(false);
            client.Disconnected += (s, e) => disconnected.Set();
            try
            {
                Assert.True(client.Open());
                Assert.True(accepted.WaitOne(5000));
                Stopwatch sinceDrop = Stopwatch.StartNew();
                server.Stop();
                // Two refused attempts, each 1.5 s after the last, and Disconnected 1.5 s after the
                // second: at least 4.5 s after the drop (tries on every check would end within 3.5 s).
                Assert.True(disconnected.WaitOne(10000));
                // The bound is 4 s, under the 4.5 s the delays add up to, which leaves some slack
                // for timing.
                Assert.True(sinceDrop.ElapsedMilliseconds >= 4000, sinceDrop.ElapsedMilliseconds.ToString());
            }
            finally
            {
                client.Close();
            }
        }
    }
}
