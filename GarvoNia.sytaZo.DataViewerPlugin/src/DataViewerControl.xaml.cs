/*
 * Wraps the Windows Forms DataViewForm so it can sit inside this WPF control, and passes each
 * plugin call straight on to it. The constructor builds the form from the given settings and
 * places it in the _wfHost element. After that, Init, Deinit and the firmware and settings
 * notifications go to the form unchanged, so all the work is done by the form.
 */
using System.Configuration;
using System.Windows.Controls;
using GarvoNia.Chassis;
using GarvoNia.Chassis.Common.Util;
using GarvoNia.sytaZo.Plugin;

namespace GarvoNia.sytaZo.DataViewerPlugin
{
    /// <summary>
    /// DataViewerControl
    /// </summary>
    public partial class DataViewerControl : UserControl, ICrystalPluginUI
    {
        #region Variables
        private DataViewForm _dataViewerForm;
        #endregion

        #region Constructor
        public DataViewerControl(ApplicationSettingsBase settings)
        {
            InitializeComponent();
            
            _dataViewerForm = new DataViewForm(settings);
            
            // A Form is top-level by default and cannot be placed inside another control, so this
            // must be cleared before the form is handed to the host.
            _dataViewerForm.TopLevel = false;
            _wfHost.Child = _dataViewerForm;
        }
        #endregion

        #region ICrystalPluginUI Implementation

		public bool Init(ChassisBase chassis, FirmwareManager firmwareManager)
		{
			// The form's bool result is passed back to the caller unchanged.
			return _dataViewerForm.Init(chassis, firmwareManager);
		}

		public void Deinit()
		{
			 _dataViewerForm.Deinit();
		}

        public void AvailableFirmwareChanged()
        {
            _dataViewerForm.AvailableFirmwareChanged();
        }

        public void ApplicationSettingsChanged()
        {
            _dataViewerForm.ApplicationSettingsChanged();
        }

        #endregion
    }
}
