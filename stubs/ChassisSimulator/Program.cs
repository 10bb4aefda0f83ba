// Stand-in for the sytaZo gauge: starts a simulated chassis that CrystalControl finds as "TCPn".
// Usage: mono ChassisSimulator.exe [port] [--corrupt]
// --corrupt starts it with corrupt chassis firmware, so it is found in its boot loader (Bootstrap)
// and only takes a firmware update.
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
            bool corrupt = false;
            foreach (string arg in args)
            {
                if (arg == "--corrupt")
                    corrupt = true;
                else if (!int.TryParse(arg, out port))
                {
                    Console.Error.WriteLine("Usage: ChassisSimulator.exe [port] [--corrupt]");
                    return 2;
                }
            }

            SimulatedChassis chassis = new SimulatedChassis(port);
            if (corrupt)
                chassis.State = sytaZoProtocol.UnitState.BadFirmware;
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
