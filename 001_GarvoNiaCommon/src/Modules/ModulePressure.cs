using GarvoNia.Chassis;
using GarvoNia.Chassis.Common;

namespace GarvoNia.Modules.sytaZoModules
{
    /// <summary>
    /// A pressure module.
    /// </summary>
    public class ModulePressure : ModulesytaZo
    {
        internal ModulePressure(ChassissytaZo chassis, sytaZoProtocol.ModuleInfo info)
            : base(chassis, info)
        {
        }
    }
}
