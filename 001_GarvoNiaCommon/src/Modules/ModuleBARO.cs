using GarvoNia.Chassis;
using GarvoNia.Chassis.Common;

namespace GarvoNia.Modules.sytaZoModules
{
    /// <summary>
    /// A barometric pressure module in the BARO slot.
    /// </summary>
    public class ModuleBARO : ModulePressure
    {
        internal ModuleBARO(ChassissytaZo chassis, sytaZoProtocol.ModuleInfo info)
            : base(chassis, info)
        {
        }
    }
}
