using GarvoNia.Chassis;
using GarvoNia.Chassis.Common;

namespace GarvoNia.Modules.sytaZoModules
{
    /// <summary>
    /// A barometric pressure module in the BARO slot. It reads absolute pressure (psia), and its
    /// UserOffset is in psia.
    /// </summary>
    public class ModuleBARO : ModulePressure
    {
        internal ModuleBARO(ChassissytaZo chassis, sytaZoProtocol.ModuleInfo info)
            : base(chassis, info)
        {
        }
    }
}
