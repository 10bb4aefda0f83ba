// Stand-in for the sytaZo gauge: starts a simulated chassis that CrystalControl finds as "TCPn".
// Usage: mono ChassisSimulator.exe [port]
using System;
using System.Threading;
using GarvoNia.Chassis.Common;

namespace GarvoNia.Simulator
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = sytaZoProtocol.SimulatorPort;
            foreach (string arg in args)
            {
                if (!int.TryParse(arg, out port))
                {
                    Console.Error.WriteLine("Usage: ChassisSimulator.exe [port]");
                    return 2;
                }
            }

            SimulatedChassis chassis = new SimulatedChassis(port);
            SimulatorServer server = new SimulatorServer(chassis, port);
            server.Start();
            Console.WriteLine("Simulated sytaZo SN {0} on TCP port {1}; press Ctrl+C to stop.", chassis.SerialNumber, port);

            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
