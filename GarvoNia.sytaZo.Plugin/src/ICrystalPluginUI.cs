/*
 * Contract shared by the WinForms and WPF plugin views for setup, teardown and change
 * notifications.
 */
namespace GarvoNia.sytaZo.Plugin
{
    using GarvoNia.Chassis;
    using GarvoNia.Chassis.Common.Util;

    public interface ICrystalPluginUI
    {
        bool Init(ChassisBase chassis, FirmwareManager firmwareManager);

        void Deinit();

        void AvailableFirmwareChanged();

        void ApplicationSettingsChanged();

    }
}
