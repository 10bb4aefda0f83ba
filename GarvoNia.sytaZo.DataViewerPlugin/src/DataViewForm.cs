/*
 * Embeds a chassis-runs download form inside this plugin page. Init accepts only a ChassissytaZo
 * chassis and first tears down any form shown before, so one embedded form exists at a time. It
 * then creates a new form as a borderless child docked to fill the page. Deinit closes and
 * disposes that form and clears the reference, so calling it again does nothing.
 */
using System.Configuration;
using System.Windows.Forms;
using GarvoNia.Chassis;
using GarvoNia.Chassis.Common.Util;
using GarvoNia.sytaZo.Plugin;

namespace GarvoNia.sytaZo.DataViewerPlugin
{
    /// <summary>
    /// The page DataViewerControl hosts: on each Init it shows a new DownloadChassisRunsForm for the
    /// chassis, filling the page, in place of the previous one.
    /// </summary>
    public class DataViewForm : CrystalPluginForm
    {
        private readonly ApplicationSettingsBase _settings;
        private DownloadChassisRunsForm _runsForm;

        public DataViewForm(ApplicationSettingsBase settings)
        {
            _settings = settings;
        }

        public override bool Init(ChassisBase chassis, FirmwareManager firmwareManager)
        {
            ChassissytaZo sytaZo = chassis as ChassissytaZo;
            // Any other chassis type is refused here, before Deinit runs, so the form already
            // shown stays in place.
            if (sytaZo == null)
                return false;

            Deinit();
            _runsForm = new DownloadChassisRunsForm(ref sytaZo, _settings);
            // A Form must stop being top-level before it can be added to another control's
            // Controls collection; WinForms throws otherwise.
            _runsForm.TopLevel = false;
            _runsForm.FormBorderStyle = FormBorderStyle.None;
            _runsForm.Dock = DockStyle.Fill;
            Controls.Add(_runsForm);
            _runsForm.Show();
            return true;
        }

        public override void Deinit()
        {
            if (_runsForm != null)
            {
                _runsForm.Close();
                _runsForm.Dispose();
                _runsForm = null;
            }
        }
    }
}
