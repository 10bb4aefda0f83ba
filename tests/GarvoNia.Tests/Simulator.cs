/*
 * Wraps a SimulatedChassis and the SimulatorServer that serves it on a TCP port. The server starts
 * in the constructor and is stopped once, by Stop or Dispose. Tests read and change the unit's
 * state through Chassis, and talk to it through the ChassissytaZo objects returned by Connect.
 * Connect can be called again after a disconnect to get a fresh object that rereads the unit.
 */
using System;
using System.Threading;
using GarvoNia.Chassis;
using GarvoNia.Chassis.Common;
using GarvoNia.Simulator;

namespace GarvoNia.Tests
{
    /// <summary>
    /// A simulated gauge served in-process on one of the scanned ports.
    /// </summary>
    sealed class Simulator : IDisposable
    {
        public readonly SimulatedChassis Chassis;
        public readonly SimulatorServer Server;
        bool _stopped;

        public Simulator(int port = sytaZoProtocol.SimulatorPort)
            : this(new SimulatedChassis(port), port)
        {
        }

        public Simulator(SimulatedChassis chassis, int port)
        {
            Chassis = chassis;
            Server = new SimulatorServer(chassis, port);
            Server.Start();
        }

        public string PortName
        {
            // Port names take the form "TCP" plus the port number, for example "TCP3210".
            get { return "TCP" + Server.Port; }
        }

        /// <summary>
        /// A chassis object for this simulator, connected with its settings read.
        /// </summary>
        public ChassissytaZo Connect()
        {
            ChassissytaZo chassis = new ChassissytaZo(PortName);
            // Throwing here makes a failed connection fail the test at its first step, instead of
            // later on a null or unread setting.
            if (!chassis.Connect(true, true))
                throw new InvalidOperationException("The simulator did not connect");
            return chassis;
        }

        public void Stop()
        {
            // The flag keeps a second Stop, or a Dispose after Stop, from stopping the server
            // again.
            if (!_stopped)
                Server.Stop();
            _stopped = true;
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// Waits up to timeout for condition.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMs = 10000)
        {
            // The condition is always checked at least once, and is polled every 20 ms until it
            // holds or the deadline passes.
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Thread.Sleep(20);
            }
            return true;
        }
    }
}
