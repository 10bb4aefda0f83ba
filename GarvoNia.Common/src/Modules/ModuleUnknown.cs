using GarvoNia.Chassis;
using GarvoNia.Chassis.Common;

namespace GarvoNia.Modules.sytaZoModules
{
    /// <summary>
    /// A module whose firmware or product the chassis does not recognise.
    /// </summary>
    public class ModuleUnknown : ModulesytaZo
    {
        internal ModuleUnknown(ChassissytaZo chassis, sytaZoProtocol.ModuleInfo info)
            : base(chassis, info)
        {
        }
    }
}
