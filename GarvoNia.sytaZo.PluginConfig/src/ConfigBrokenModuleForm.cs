/*
 * Shows a page for a module that failed. It lists the model, serial number, firmware version and
 * firmware state that the chassis reports, and shows the "broken" picture for the module's kind.
 * Init fills the labels whatever the base initialisation returns and passes that result back
 * unchanged. Nothing on the page can be edited.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GarvoNia.Chassis.Common;
using GarvoNia.Chassis.Common.Util;
using GarvoNia.Modules.sytaZoModules;
using GarvoNia.sytaZo.PluginConfig.Properties;

namespace GarvoNia.sytaZo.PluginConfig
{
    /// <summary>
    /// Page of a module that failed: what the chassis knows of it and the state of its firmware,
    /// with the broken picture of its kind.
    /// </summary>
    public class ConfigBrokenModuleForm : ConfigModuleForm
    {
        private TableLayoutPanel tableLayoutPanel1;
        private Panel panel3;
        private Label _lblModel;
        private Label _lblSerialNumber;
        private Label _lblFirmwareVersion;
        private Label _lblFirmwareState;

        public ConfigBrokenModuleForm()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Builds a three-column table with captions in column 0, values in column 1, and the
        /// picture panel in column 2 spanning all rows.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.panel3 = new Panel();
            this._lblModel = new Label();
            this._lblSerialNumber = new Label();
            this._lblFirmwareVersion = new Label();
            this._lblFirmwareState = new Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.Padding = new Padding(6);
            this.tableLayoutPanel1.RowCount = 5;
            this.tableLayoutPanel1.Controls.Add(Caption("Model:"), 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._lblModel, 1, 0);
            this.tableLayoutPanel1.Controls.Add(Caption("Serial Number:"), 0, 1);
            this.tableLayoutPanel1.Controls.Add(this._lblSerialNumber, 1, 1);
            this.tableLayoutPanel1.Controls.Add(Caption("Firmware Version:"), 0, 2);
            this.tableLayoutPanel1.Controls.Add(this._lblFirmwareVersion, 1, 2);
            this.tableLayoutPanel1.Controls.Add(Caption("Firmware State:"), 0, 3);
            this.tableLayoutPanel1.Controls.Add(this._lblFirmwareState, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.panel3, 2, 0);
            this.tableLayoutPanel1.SetRowSpan(this.panel3, 5);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // panel3
            // 
            this.panel3.BackgroundImageLayout = ImageLayout.Zoom;
            this.panel3.Name = "panel3";
            this.panel3.Size = new Size(200, 200);
            // 
            // labels filled by Init
            // 
            foreach (Label label in new Label[] { this._lblModel, this._lblSerialNumber, this._lblFirmwareVersion, this._lblFirmwareState })
            {
                label.Anchor = AnchorStyles.Left;
                label.AutoSize = true;
            }
            this._lblModel.Name = "_lblModel";
            this._lblSerialNumber.Name = "_lblSerialNumber";
            this._lblFirmwareVersion.Name = "_lblFirmwareVersion";
            this._lblFirmwareState.Name = "_lblFirmwareState";
            // 
            // ConfigBrokenModuleForm
            // 
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(240, 240, 240);
            this.ClientSize = new Size(640, 480);
            this.ControlBox = false;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "ConfigBrokenModuleForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        public override bool Init(ModulesytaZo module, FirmwareManager firmwareManager)
        {
            bool success = base.Init(module, firmwareManager);
            _lblModel.Text = module.Model;
            _lblSerialNumber.Text = module.SerialNumber;
            _lblFirmwareVersion.Text = module.FirmwareVersion;
            _lblFirmwareState.Text = module.FirmwareState.ToString();
            // Both BARO product IDs share one picture. Any product ID not listed here, whether a
            // pressure module or an unknown one, falls to the pressure picture.
            switch (module.ProductID)
            {
                case ProductIDs.BARO:
                case ProductIDs.DEFAULT_MODULE_BARO:
                    panel3.BackgroundImage = Resources.BAROTransparent_200_Broken;
                    break;
                case ProductIDs.MA20:
                    panel3.BackgroundImage = Resources.MA20Transparent_200_Broken;
                    break;
                case ProductIDs.RTD100:
                    panel3.BackgroundImage = Resources.RTD100Transparent_200_Broken;
                    break;
                default:
                    panel3.BackgroundImage = Resources.PressureTransparent_200_Broken;
                    break;
            }
            return success;
        }
    }
}
