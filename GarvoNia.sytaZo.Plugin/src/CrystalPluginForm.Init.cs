namespace GarvoNia.sytaZo.Plugin
{
    using GarvoNia.Chassis;
    using GarvoNia.Chassis.Common.Util;

    /// <summary>
    /// Base of the Windows Forms pages a plug-in hosts: a borderless form that the host hands the
    /// chassis to with Init and releases with Deinit.
    /// </summary>
    public partial class CrystalPluginForm
    {
        public CrystalPluginForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the chassis; true when the page could be set up.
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
