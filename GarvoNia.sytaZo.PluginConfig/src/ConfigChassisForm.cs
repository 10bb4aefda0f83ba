using GarvoNia.Chassis;
using GarvoNia.Chassis.Common.Util;
using GarvoNia.sytaZo.Plugin;

namespace GarvoNia.sytaZo.PluginConfig
{
    /// <summary>
    /// Base of the configuration pages for a sytaZo chassis. The host's Init with any chassis is
    /// passed on as a ChassissytaZo.
    /// </summary>
    public class ConfigChassisForm : CrystalPluginForm
    {
        public override bool Init(ChassisBase chassis, FirmwareManager firmwareManager)
        {
            return Init((ChassissytaZo)chassis, firmwareManager);
        }

        public virtual bool Init(ChassissytaZo chassis, FirmwareManager firmwareManager)
        {
            return true;
        }
    }
}
