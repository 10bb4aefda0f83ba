using System;
using System.Windows;
using System.Windows.Controls;
using GarvoNia.Chassis;
using GarvoNia.sytaZo;

namespace GarvoNia.CrystalControl
{
    /// <summary>
    /// The firmware panel: hosts the Windows Forms firmware update form for a chassis, the way
    /// SelectGauges hosts the gauge list.
    /// </summary>
    public partial class sytaZoFirmwareUpdateControl : UserControl
    {
        private sytaZoFirmwareUpdateForm _form;

        public sytaZoFirmwareUpdateControl(ChassissytaZo chassis)
        {
            InitializeComponent();

            // A Windows Forms Form must be non-top-level before WindowsFormsHost can take it as
            // its child.
            _form = new sytaZoFirmwareUpdateForm(chassis);
            _form.TopLevel = false;
            _wfHost.Child = _form;
        }

        /// <summary>
        /// Closing the form when the panel leaves the window detaches its chassis, settings and
        /// firmware handlers and stops its ping timer.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_form != null && !_form.IsDisposed)
            {
                _form.Close();
                _form.Dispose();
                _form = null;
            }
        }
    }
}
