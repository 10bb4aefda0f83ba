/*
 * Extends the pressure module page for the BARO module with an Enabled checkbox in row 7 of the
 * inherited table and the BARO picture. Init runs the base first, then loads the checkbox from the
 * module. The checkbox writes straight back to the module each time it changes.
 */
using System;
using System.Windows.Forms;
using GarvoNia.Chassis.Common.Util;
using GarvoNia.Modules.sytaZoModules;
using GarvoNia.sytaZo.PluginConfig.Properties;

namespace GarvoNia.sytaZo.PluginConfig
{
    /// <summary>
    /// Page of the BARO module: the pressure page, whose calibration dialog offers the BARO
    /// calibration wizard, plus whether the chassis uses the module.
    /// </summary>
    public class ConfigBAROForm : ConfigPressureForm
    {
        private CheckBox _ckEnabled;
        private ModuleBARO _module;

        public ConfigBAROForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this._ckEnabled = new CheckBox();
            this.tableLayoutPanel1.SuspendLayout();
            // 
            // _ckEnabled
            // 
            this._ckEnabled.AutoSize = true;
            this._ckEnabled.Name = "_ckEnabled";
            this._ckEnabled.UseVisualStyleBackColor = true;
            this._ckEnabled.CheckedChanged += new System.EventHandler(this._ckEnabled_CheckedChanged);
            this.tableLayoutPanel1.Controls.Add(Caption("Enabled:"), 0, 7);
            this.tableLayoutPanel1.Controls.Add(this._ckEnabled, 1, 7);
            // 
            // panel3
            // 
            this.panel3.BackgroundImage = Resources.BAROTransparent_200;
            this.Name = "ConfigBAROForm";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
        }

        public override bool Init(ModulesytaZo module, FirmwareManager firmwareManager)
        {
            bool success = base.Init(module, firmwareManager);
            // _module must be set before the checkbox is loaded, because setting Checked raises
            // CheckedChanged, and that handler writes to _module.
            _module = module as ModuleBARO;
            if (success)
            {
                _ckEnabled.Checked = _module.Enabled;
            }
            return success;
        }

        private void _ckEnabled_CheckedChanged(object sender, EventArgs e)
        {
            _module.Enabled = _ckEnabled.Checked;
        }
    }
}
