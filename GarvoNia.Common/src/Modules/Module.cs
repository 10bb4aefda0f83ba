namespace GarvoNia.Modules
{
    /// <summary>
    /// Root of the module classes: the kinds of module a chassis slot can hold.
    /// </summary>
    public abstract class Module
    {
        /// <summary>
        /// Sent by the unit as a number, so the numbers are fixed.
        /// </summary>
        public enum ModuleTypes
        {
            Empty = 0,
            PressureModule = 1,
            RTDModule = 2,
            TCModule = 3,
            MA20TCModule = 4,
            BARO = 5,
            BrokenModule = 6,
        }
    }
}
