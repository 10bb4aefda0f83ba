using System.Linq;
using System.Text;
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
                byte[] read = client.ReadBIN(0x10, 0x03);
                Assert.Equal(new byte[] { 0x41, 0x10, 0x42, 0x43, 0x43, 0x43, 0x43, 0x43, 0x44 }, read);
            }
            finally
            {
                client.Close();
                server.Stop();
            }
        }
    }
}
