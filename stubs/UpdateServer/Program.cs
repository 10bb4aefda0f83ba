// Stand-in for the vendor's update web service: serves a folder of releases on this machine.
// Usage: mono UpdateServer.exe FOLDER [PORT]   (port 8731 by default); then set CrystalControl's
// UpdateServiceAddress setting to http://127.0.0.1:PORT/
using System;
using System.IO;
using System.Threading;

namespace GarvoNia.UpdateServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8731;
            if (args.Length < 1 || !Directory.Exists(args[0]) || (args.Length > 1 && !int.TryParse(args[1], out port)))
            {
                Console.Error.WriteLine("Usage: UpdateServer.exe FOLDER [PORT]");
                return 2;
            }
            UpdateService service = new UpdateService(args[0], port);
            service.Start();
            Console.WriteLine("Serving the releases in {0} at http://127.0.0.1:{1}/ ; press Ctrl+C to stop.", args[0], port);

            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            service.Stop();
            return 0;
        }
    }
}
