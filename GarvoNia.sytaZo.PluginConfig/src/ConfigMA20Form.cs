/*
 * Shows a page for an MA20 module: its identity, firmware state and update notice, message store,
 * enabled units, and user calibration. Init casts the module, fills every field, and reports false
 * if any step throws. The calibration and switch-calibration dialogs change the module only when
 * confirmed, and the labels are then refreshed. The message-store text reaches the module only
 * once the box is validated. The enabled-units list is shown and kept up to date through the
 * inherited ShowEnabledUnits and EnabledUnitsItemCheck helpers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GarvoNia.Chassis.Common.Util;
using GarvoNia.Common;
using GarvoNia.Common.Util;
using GarvoNia.Modules.sytaZoModules;
using GarvoNia.sytaZo.PluginConfig.Config.sytaZo.Modules;
using GarvoNia.sytaZo.PluginConfig.Properties;

namespace GarvoNia.sytaZo.PluginConfig
{
    /// <summary>
    /// Page of an MA20 (or TC) module: its identity and firmware, message store, enabled units and
    /// the user calibration of its mA, VDC and switch inputs.
    /// </summary>
    public class ConfigMA20Form : ConfigModuleForm
    {
        private System.ComponentModel.IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private Label _lblModel;
        private Label _lblSerialNumber;
        private Label _lblFirmwareVersion;
        private Label _lblFirmwareUpdate;
        private Label _lblFirmwareState;
        private TextBox _tbMessageStore;
        private CheckedListBox _clbEnabledUnits;
        private Label _lblCalOn;
        private Label _lblCalDue;
        private Label _lblUserspan_mA;
        private Label _lblOffset_mA;
        private Label _lblUserspan_VDC;
        private Label _lblOffset_VDC;
        private Label _lblUserspan_Switch;
        private Label _lblOffset_Switch;
        private Button _btnEditCalData;
        private Button _btnSwitchCalibration;
        private ToolTip _toolTip;

        /// <summary>
        /// Set by Init. Every handler below reads it, so they depend on Init having run.
        /// </summary>
        private ModuleMA20 _module;

        public ConfigMA20Form()
        {
            InitializeComponent();
        }

        /// <summary>
        /// components owns the tooltip, so disposing it here releases the tooltip along with the
        /// form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            GroupBox groupBox1 = new GroupBox();
            TableLayoutPanel _tableCalData = new TableLayoutPanel();
            Panel panel3 = new Panel();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this._lblModel = new Label();
            this._lblSerialNumber = new Label();
            this._lblFirmwareVersion = new Label();
            this._lblFirmwareUpdate = new Label();
            this._lblFirmwareState = new Label();
            this._tbMessageStore = new TextBox();
            this._clbEnabledUnits = new CheckedListBox();
            this._lblCalOn = new Label();
            this._lblCalDue = new Label();
            this._lblUserspan_mA = new Label();
            this._lblOffset_mA = new Label();
            this._lblUserspan_VDC = new Label();
            this._lblOffset_VDC = new Label();
            this._lblUserspan_Switch = new Label();
            this._lblOffset_Switch = new Label();
            this._btnEditCalData = new Button();
            this._btnSwitchCalibration = new Button();
            this._toolTip = new ToolTip(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            groupBox1.SuspendLayout();
            _tableCalData.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.Padding = new Padding(6);
            this.tableLayoutPanel1.RowCount = 7;
            this.tableLayoutPanel1.Controls.Add(Caption("Model:"), 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._lblModel, 1, 0);
            this.tableLayoutPanel1.Controls.Add(Caption("Serial Number:"), 0, 1);
            this.tableLayoutPanel1.Controls.Add(this._lblSerialNumber, 1, 1);
            this.tableLayoutPanel1.Controls.Add(Caption("Firmware Version:"), 0, 2);
            this.tableLayoutPanel1.Controls.Add(this._lblFirmwareVersion, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this._lblFirmwareUpdate, 2, 2);
            this.tableLayoutPanel1.Controls.Add(Caption("Firmware State:"), 0, 3);
            this.tableLayoutPanel1.Controls.Add(this._lblFirmwareState, 1, 3);
            this.tableLayoutPanel1.Controls.Add(Caption("Message Store:"), 0, 4);
            this.tableLayoutPanel1.Controls.Add(this._tbMessageStore, 1, 4);
            this.tableLayoutPanel1.Controls.Add(Caption("Enabled Units:"), 0, 5);
            this.tableLayoutPanel1.Controls.Add(this._clbEnabledUnits, 1, 5);
            this.tableLayoutPanel1.Controls.Add(groupBox1, 0, 6);
            this.tableLayoutPanel1.Controls.Add(panel3, 3, 0);
            this.tableLayoutPanel1.SetColumnSpan(this._tbMessageStore, 2);
            this.tableLayoutPanel1.SetColumnSpan(this._clbEnabledUnits, 2);
            this.tableLayoutPanel1.SetColumnSpan(groupBox1, 3);
            this.tableLayoutPanel1.SetRowSpan(panel3, 6);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // panel3
            // 
            panel3.BackgroundImage = Resources.MA20Transparent_200;
            panel3.BackgroundImageLayout = ImageLayout.Zoom;
            panel3.Name = "panel3";
            panel3.Size = new Size(200, 200);
            // 
            // labels filled by Init
            // 
            foreach (Label label in new Label[] { this._lblModel, this._lblSerialNumber, this._lblFirmwareVersion, this._lblFirmwareState,
                this._lblCalOn, this._lblCalDue, this._lblUserspan_mA, this._lblOffset_mA, this._lblUserspan_VDC, this._lblOffset_VDC,
                this._lblUserspan_Switch, this._lblOffset_Switch })
            {
                label.Anchor = AnchorStyles.Left;
                label.AutoSize = true;
            }
            this._lblModel.Name = "_lblModel";
            this._lblSerialNumber.Name = "_lblSerialNumber";
            this._lblFirmwareVersion.Name = "_lblFirmwareVersion";
            this._lblFirmwareState.Name = "_lblFirmwareState";
            this._lblCalOn.Name = "_lblCalOn";
            this._lblCalDue.Name = "_lblCalDue";
            this._lblUserspan_mA.Name = "_lblUserspan_mA";
            this._lblOffset_mA.Name = "_lblOffset_mA";
            this._lblUserspan_VDC.Name = "_lblUserspan_VDC";
            this._lblOffset_VDC.Name = "_lblOffset_VDC";
            this._lblUserspan_Switch.Name = "_lblUserspan_Switch";
            this._lblOffset_Switch.Name = "_lblOffset_Switch";
            // 
            // _lblFirmwareUpdate
            // 
            this._lblFirmwareUpdate.Anchor = AnchorStyles.Left;
            this._lblFirmwareUpdate.AutoSize = true;
            this._lblFirmwareUpdate.ForeColor = Color.Red;
            this._lblFirmwareUpdate.Name = "_lblFirmwareUpdate";
            this._lblFirmwareUpdate.Text = "Firmware update available";
            this._lblFirmwareUpdate.Visible = false;
            this._toolTip.SetToolTip(this._lblFirmwareUpdate, "A newer firmware version is available for this module.");
            // 
            // _tbMessageStore
            // 
            this._tbMessageStore.Dock = DockStyle.Fill;
            this._tbMessageStore.Name = "_tbMessageStore";
            this._tbMessageStore.TextChanged += new System.EventHandler(this._tbMessageStore_TextChanged);
            this._tbMessageStore.Validating += new System.ComponentModel.CancelEventHandler(this._tbMessageStore_Validating);
            this._tbMessageStore.Validated += new System.EventHandler(this._tbMessageStore_Validated);
            // 
            // _clbEnabledUnits
            // 
            this._clbEnabledUnits.CheckOnClick = true;
            this._clbEnabledUnits.Dock = DockStyle.Fill;
            this._clbEnabledUnits.Name = "_clbEnabledUnits";
            this._clbEnabledUnits.Size = new Size(200, 100);
            this._clbEnabledUnits.ItemCheck += new ItemCheckEventHandler(this._clbEnabledUnits_ItemCheck);
            // 
            // groupBox1
            // 
            groupBox1.AutoSize = true;
            groupBox1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            groupBox1.Controls.Add(_tableCalData);
            groupBox1.Name = "groupBox1";
            groupBox1.Text = "Calibration";
            // 
            // _tableCalData
            // 
            _tableCalData.AutoSize = true;
            _tableCalData.ColumnCount = 4;
            _tableCalData.Location = new Point(6, 19);
            _tableCalData.RowCount = 6;
            _tableCalData.Controls.Add(Caption("Calibrated On:"), 0, 0);
            _tableCalData.Controls.Add(this._lblCalOn, 1, 0);
            _tableCalData.Controls.Add(Caption("Calibration Due:"), 0, 1);
            _tableCalData.Controls.Add(this._lblCalDue, 1, 1);
            _tableCalData.Controls.Add(Caption("Userspan"), 1, 2);
            _tableCalData.Controls.Add(Caption("Offset"), 2, 2);
            _tableCalData.Controls.Add(Caption("mA:"), 0, 3);
            _tableCalData.Controls.Add(this._lblUserspan_mA, 1, 3);
            _tableCalData.Controls.Add(this._lblOffset_mA, 2, 3);
            _tableCalData.Controls.Add(Caption("VDC:"), 0, 4);
            _tableCalData.Controls.Add(this._lblUserspan_VDC, 1, 4);
            _tableCalData.Controls.Add(this._lblOffset_VDC, 2, 4);
            _tableCalData.Controls.Add(Caption("Switch:"), 0, 5);
            _tableCalData.Controls.Add(this._lblUserspan_Switch, 1, 5);
            _tableCalData.Controls.Add(this._lblOffset_Switch, 2, 5);
            _tableCalData.Controls.Add(this._btnEditCalData, 3, 0);
            _tableCalData.Controls.Add(this._btnSwitchCalibration, 3, 5);
            _tableCalData.Name = "_tableCalData";
            // 
            // _btnEditCalData
            // 
            this._btnEditCalData.Name = "_btnEditCalData";
            this._btnEditCalData.Size = new Size(75, 23);
            this._btnEditCalData.Text = "Edit…";
            this._btnEditCalData.UseVisualStyleBackColor = true;
            this._btnEditCalData.Click += new System.EventHandler(this._btnEditCalData_Click);
            // 
            // _btnSwitchCalibration
            // 
            this._btnSwitchCalibration.AutoSize = true;
            this._btnSwitchCalibration.Name = "_btnSwitchCalibration";
            this._btnSwitchCalibration.Text = "Calibrate…";
            this._btnSwitchCalibration.UseVisualStyleBackColor = true;
            this._btnSwitchCalibration.Click += new System.EventHandler(this._btnSwitchCalibration_Click);
            // 
            // ConfigMA20Form
            // 
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = Color.FromArgb(240, 240, 240);
            this.ClientSize = new Size(640, 480);
            this.ControlBox = false;
            this.Controls.Add(this.tableLayoutPanel1);
            this.DoubleBuffered = true;
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "ConfigMA20Form";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            _tableCalData.ResumeLayout(false);
            _tableCalData.PerformLayout();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        public override bool Init(ModulesytaZo module, FirmwareManager firmwareManager)
        {
            // This base result is replaced below: true when the whole try block completes, false
            // when any step in it throws.
            bool success = base.Init(module, firmwareManager);
            try
            {
                // A module that is not a ModuleMA20 throws here, before any label is filled, and
                // Init returns false.
                _module = (ModuleMA20)module;

                _lblModel.Text = _module.Model;
                _lblSerialNumber.Text = _module.SerialNumber;
                _lblFirmwareVersion.Text = _module.FirmwareVersion;
                _lblFirmwareState.Text = _module.FirmwareState.ToString();
                _tbMessageStore.Text = _module.MessageStore;
                ShowCalData();

                ShowEnabledUnits(_clbEnabledUnits, _module);
                // This must come after _module is assigned, because the update check reads the
                // module's product ID and version.
                AvailableFirmwareChanged();
                success = true;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError(e.Message);
                success = false;
            }
            return success;
        }

        private void ShowCalData()
        {
            // In this custom format "/" becomes the current culture's date separator.
            _lblCalOn.Text = _module.CalibrationDate.ToString("MM/dd/yyyy");
            _lblCalDue.Text = _module.CalibrationDueDate.ToString("MM/dd/yyyy");
            // Userspans and the switch offset show five decimals, so 1.2 becomes "1.20000". The mA
            // and VDC offsets show three decimals.
            _lblUserspan_mA.Text = _module.mAUserspan.ToString("F05");
            _lblOffset_mA.Text = _module.mAOffset.ToString("F03");
            _lblUserspan_VDC.Text = _module.VDCUserspan.ToString("F05");
            _lblOffset_VDC.Text = _module.VDCOffset.ToString("F03");
            _lblUserspan_Switch.Text = _module.SwitchUserspan.ToString("F05");
            _lblOffset_Switch.Text = _module.SwitchOffset.ToString("F05");
        }

        public override void AvailableFirmwareChanged()
        {
            // The notice shows only when the firmware manager reports an update for this product
            // at the module's major and minor version.
            _lblFirmwareUpdate.Visible = _firmwareManager.UpdateAvailable(_module.ProductID, _module.FirmwareVersionMajor, _module.FirmwareVersionMinor);
        }

        public override void ApplicationSettingsChanged()
        {
            // A settings change can change which firmware the manager offers, so the notice is
            // checked again.
            AvailableFirmwareChanged();
        }

        private void _btnEditCalData_Click(object sender, EventArgs e)
        {
            // The dialog is preloaded with the current dates and the mA and VDC values. The switch
            // values are not edited here; they have their own calibration below.
            EditMA20CalData form = new EditMA20CalData(_module);
            form.Owner = this;
            form.MinCalDate = kDateMinCal;
            form.CalOn = _module.CalibrationDate;
            form.CalDue = _module.CalibrationDueDate;
            form.UserSpan_mA = _module.mAUserspan;
            form.Offset_mA = _module.mAOffset;
            form.UserSpan_VDC = _module.VDCUserspan;
            form.Offset_VDC = _module.VDCOffset;
            // The module is changed only when the dialog is confirmed.
            if (form.ShowDialog() == DialogResult.OK)
            {
                _module.CalibrationDate = form.CalOn;
                _module.CalibrationDueDate = form.CalDue;
                _module.mAUserspan = form.UserSpan_mA;
                _module.mAOffset = form.Offset_mA;
                _module.VDCUserspan = form.UserSpan_VDC;
                _module.VDCOffset = form.Offset_VDC;
                ShowCalData();
            }
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here
            // on both the OK and cancel paths.
            form.Dispose();
        }

        private void _btnSwitchCalibration_Click(object sender, EventArgs e)
        {
            // The switch is read through the unit, with the calibration it holds now.
            if (!_module.EnabledUnits.Exists(u => u.Value == Unit.Units.Switch_Test))
            {
                CrystalMessageBox.Show(Resources.SwitchUnitNotAvailable, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The three checks run in order; the first that fails shows its warning and returns
            // without opening the dialog.
            if (_module.Chassis.IsRecording)
            {
                CrystalMessageBox.Show(Resources.StopRecordingBeforeSwitchCalibration, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (_module.Chassis.HasChanges)
            {
                CrystalMessageBox.Show(Resources.UpdateGaugeBeforeSwitchCalibration, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            SwitchTestCalibrationForm form = new SwitchTestCalibrationForm(_module);
            form.Owner = this;
            if (form.ShowDialog() == DialogResult.OK)
            {
                // Only the switch offset and userspan change; the other calibration values are
                // left untouched.
                _module.SwitchOffset = form.Offset;
                _module.SwitchUserspan = form.Userspan;
                ShowCalData();
            }
            form.Dispose();
        }

        private void _clbEnabledUnits_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // The shared helper applies the check change to this module's enabled units.
            EnabledUnitsItemCheck(_clbEnabledUnits, _module, e);
        }

        private void _tbMessageStore_TextChanged(object sender, EventArgs e)
        {
            // Each edit starts the inherited validation timer. The module is not changed while the
            // user types.
            _timerValidate.Start();
        }

        private void _tbMessageStore_Validating(object sender, CancelEventArgs e)
        {
            // Validation stops the timer so it does not fire after the value is committed.
            _timerValidate.Stop();
        }

        private void _tbMessageStore_Validated(object sender, EventArgs e)
        {
            // The text is copied to the module only here, once validation has passed.
            _module.MessageStore = _tbMessageStore.Text;
        }
    }
}
