using GarvoNia.Chassis;
using GarvoNia.Chassis.Common;

namespace GarvoNia.Modules.sytaZoModules
{
    /// <summary>
    /// An RTD (Pt100) temperature module.
    /// </summary>
    public class ModuleRTD100 : ModulesytaZo
    {
        internal ModuleRTD100(ChassissytaZo chassis, sytaZoProtocol.ModuleInfo info)
            : base(chassis, info)
        {
        }
    }
}
