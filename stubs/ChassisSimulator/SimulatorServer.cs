// Stand-in for the sytaZo gauge's link: serves a SimulatedChassis over sytaZoProtocol frames on a
// TCP port of this machine, the way a real unit answers on its serial port.
using System;
using System.Collections.Generic;
using GarvoNia.Chassis.Common;
using GarvoNia.Common.Communication;

namespace GarvoNia.Simulator
{
    public class SimulatorServer
    {
        private readonly CommTCPServer _server;

        public SimulatorServer(SimulatedChassis chassis, int port)
        {
            Chassis = chassis;
            Port = port;
            _server = new CommTCPServer(port, 8);
            _server.ReceivedEvent += Server_ReceivedEvent;
        }

        public SimulatedChassis Chassis { get; private set; }

        public int Port { get; private set; }

        public void Start()
        {
            _server.Start();
        }

        public void Stop()
        {
            _server.Stop();
        }

        /// <summary>
        /// Answers every complete request frame received so far; a partial frame waits for more.
        /// </summary>
        private void Server_ReceivedEvent(CommTCPServer server, CommTCPServer.ReceivedEventArgs args)
        {
            byte[] buffer = args.ReceiveBytes;
            List<byte> replies = new List<byte>();
            int used = 0;
            byte[] request;
            int consumed;
            while (sytaZoProtocol.TryUnframe(Tail(buffer, used), out request, out consumed))
            {
                used += consumed;
                byte[] reply = Chassis.Handle(request);
                if (reply != null)
                    replies.AddRange(sytaZoProtocol.Frame(reply, true));
            }
            args.NumReceiveBytesProcessed = used;
            args.ReplyBytes = replies.ToArray();
        }

        private static byte[] Tail(byte[] buffer, int start)
        {
            byte[] tail = new byte[buffer.Length - start];
            Array.Copy(buffer, start, tail, 0, tail.Length);
            return tail;
        }
    }
}
