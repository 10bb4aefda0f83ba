using GarvoNia.Chassis;
using GarvoNia.Chassis.Common;

namespace GarvoNia.Modules.sytaZoModules
{
    /// <summary>
    /// An mA, VDC and switch-test module (MA20, also the TC kinds).
    /// </summary>
    public class ModuleMA20 : ModulesytaZo
    {
        internal ModuleMA20(ChassissytaZo chassis, sytaZoProtocol.ModuleInfo info)
            : base(chassis, info)
        {
        }
    }
}
