namespace GarvoNia.Chassis
{
    /// <summary>
    /// A chassis that takes plug-in modules, named by the port it is reached on.
    /// </summary>
    public interface IChassisModular
    {
        /// <summary>
        /// "COMn" for a unit on a serial port, "TCPn" for a simulated unit on TCP port n.
        /// </summary>
        string GetPortName();
    }
}
