namespace GarvoNia.sytaZo.Plugin
{
    using GarvoNia.Chassis;
    using GarvoNia.Chassis.Common.Util;

    /// <summary>
    /// Base of the WPF panels a plug-in hosts, driven by the host like CrystalPluginForm.
    /// </summary>
    public partial class CrystalPluginControl
    {
        public CrystalPluginControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the chassis; true when the panel could be set up.
        /// </summary>
        public virtual bool Init(ChassisBase chassis, FirmwareManager firmwareManager)
        {
            return true;
        }

        /// <summary>
        /// Lets go of the chassis and the firmware manager.
        /// </summary>
        public virtual void Deinit()
        {
        }

        /// <summary>
        /// The firmware manager's catalogue changed.
        /// </summary>
        public virtual void AvailableFirmwareChanged()
        {
        }

        /// <summary>
        /// The application's settings changed.
        /// </summary>
        public virtual void ApplicationSettingsChanged()
        {
        }
    }
}
