using GarvoNia.Chassis.Common.Util;
using GarvoNia.Modules.sytaZoModules;

namespace GarvoNia.sytaZo.PluginConfig
{
    /// <summary>
    /// A configuration page for one module of a sytaZo chassis.
    /// </summary>
    public interface IConfigModuleInit
    {
        /// <summary>
        /// Shows the module; true when the page could be set up.
        /// </summary>
        bool Init(ModulesytaZo module, FirmwareManager firmwareManager);
    }
}
