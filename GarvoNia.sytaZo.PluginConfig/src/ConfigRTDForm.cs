/*
 * Shows an RTD module's settings on a borderless page and writes the user's changes back to that
 * module. Init fills every control from the module: labels, the coefficient standard, the ice
 * point, the enabled units and the lead count. The handlers then copy edits back into the same
 * `_module`, so Init must run before any of them. Combo and checked-list changes reach the module
 * at once. Ice point and message text are written on Validated, and the shared validate timer
 * re-checks the ice point after typing. Calibration values change only through a modal dialog
 * confirmed with OK.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GarvoNia.Chassis.Common;
using GarvoNia.Chassis.Common.Util;
using GarvoNia.Common;
using GarvoNia.Common.Util;
using GarvoNia.Modules.sytaZoModules;
using GarvoNia.sytaZo.PluginConfig.Config.sytaZo.Modules;

namespace GarvoNia.sytaZo.PluginConfig
{
    public class ConfigRTDForm : ConfigModuleForm
    {
        /// <summary>
        /// The tooltip is created with this container, so Dispose releases it along with the form.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Panel panel3;
        private Label _lblModel;
        private Label _lblFirmwareVersion;
        /// <summary>
        /// Its text is copied into the module's MessageStore only when the box validates, not on
        /// each keystroke.
        /// </summary>
        private TextBox _tbMessageStore;
        /// <summary>
        /// Holds `RTDCoeffs` values taken from `_TCRs` in the same order, so a combo index is also
        /// a list index.
        /// </summary>
        private ComboBox _cbTCR;
        private Label label10;
        private Label label11;
        private Label label12;
        /// <summary>
        /// The three coefficient boxes are read-only. They change only when a standard is picked in
        /// `_cbTCR`.
        /// </summary>
        private TextBox _tbCoeffA;
        private TextBox _tbCoeffB;
        private TextBox _tbCoeffC;
        private Label label13;
        private Label label14;
        private TextBox _tbIcePoint;
        private Label label15;
        private TableLayoutPanel tableLayoutPanel3;
        private ComboBox _cbNumWires;
        private Panel panel1;
        private CheckedListBox _clbEnabledUnits;
        private Panel panel8;
        private TextBox _tbSerialNumber;
        private Label _lblSerialNumber;
        private Label _lblRRefVal;
        private Label _lblRRef;
        private Label _lblFirmwareUpdate;
        private ToolTip _toolTip;
        private Label _lblCalOn;
        private Label _lblCalDue;
        private Label _lblUserspan;
        private System.Windows.Forms.Button _btnEditCalData;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TableLayoutPanel _tableCalData;

        /// <summary>
        /// One sensor curve standard. ToString returns Name, so the combo box shows the name.
        /// </summary>
        private struct RTDCoeffs
        {
            public string Name;
            /// <summary>
            /// `A`, `B` and `C` are the values copied to the module's `RTDCoeffA`, `RTDCoeffB` and
            /// `RTDCoeffC` when this entry is selected.
            /// </summary>
            public float A;
            public float B;
            public float C;

            public RTDCoeffs(string name, float a, float b, float c)
            {
                Name = name;
                A = a;
                B = b;
                C = c;
            }

            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// List order gives the combo index used when matching the module's coefficients.
        /// </summary>
        private System.Collections.Generic.List<RTDCoeffs> _TCRs = new System.Collections.Generic.List<RTDCoeffs>(3);
        /// <summary>
        /// Set by Init from the module passed in. It stays null when that module is not a
        /// ModuleRTD100.
        /// </summary>
        private Modules.sytaZoModules.ModuleRTD100 _module;

        public ConfigRTDForm()
        {
            
            // Entry order fixes the combo indices: 0 is the Euro curve, 1 the US curve and 2 the
            // 3911 curve. Init compares these float literals with the module's values exactly, so
            // a module value that differs in any bit matches none of them.
            _TCRs.Add(new RTDCoeffs("Pt100 (385) Euro", 3.9083E-3f, -5.775E-7f, -4.183E-12f));
            _TCRs.Add(new RTDCoeffs("Pt100 (3926) US", 3.9848E-3f, -5.87E-7f, -4.0E-12f));
            _TCRs.Add(new RTDCoeffs("Pt100 (3911)", 3.9692E-3f, -5.8495E-7f, -4.2325E-12f));

            // `_TCRs` is only filled here. The combo box itself is populated later, in Init.
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.Label label9;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigRTDForm));
            System.Windows.Forms.Label label3;
            System.Windows.Forms.Label label6;
            System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
            System.Windows.Forms.Label label1;
            System.Windows.Forms.Label label2;
            System.Windows.Forms.Label label8;
            System.Windows.Forms.Label label5;
            System.Windows.Forms.Label label16;
            System.Windows.Forms.Label label4;
            System.Windows.Forms.Label label17;
            this._lblModel = new System.Windows.Forms.Label();
            this._lblFirmwareVersion = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.label14 = new System.Windows.Forms.Label();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this._tbCoeffC = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this._tbCoeffB = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this._tbCoeffA = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this._cbTCR = new System.Windows.Forms.ComboBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label15 = new System.Windows.Forms.Label();
            this._tbIcePoint = new System.Windows.Forms.TextBox();
            this._cbNumWires = new System.Windows.Forms.ComboBox();
            this._clbEnabledUnits = new System.Windows.Forms.CheckedListBox();
            this.panel8 = new System.Windows.Forms.Panel();
            this._tbSerialNumber = new System.Windows.Forms.TextBox();
            this._lblSerialNumber = new System.Windows.Forms.Label();
            this._lblFirmwareUpdate = new System.Windows.Forms.Label();
            this._tbMessageStore = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._tableCalData = new System.Windows.Forms.TableLayoutPanel();
            this._lblCalOn = new System.Windows.Forms.Label();
            this._lblCalDue = new System.Windows.Forms.Label();
            this._lblUserspan = new System.Windows.Forms.Label();
            this._lblRRef = new System.Windows.Forms.Label();
            this._lblRRefVal = new System.Windows.Forms.Label();
            this._btnEditCalData = new System.Windows.Forms.Button();
            this._toolTip = new System.Windows.Forms.ToolTip(this.components);
            label9 = new System.Windows.Forms.Label();
            label3 = new System.Windows.Forms.Label();
            label6 = new System.Windows.Forms.Label();
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            label8 = new System.Windows.Forms.Label();
            label5 = new System.Windows.Forms.Label();
            label16 = new System.Windows.Forms.Label();
            label4 = new System.Windows.Forms.Label();
            label17 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this._timerValidate)).BeginInit();
            tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel8.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this._tableCalData.SuspendLayout();
            this.SuspendLayout();
            // 
            // _timerValidate
            // 
            this._timerValidate.Enabled = false;
            // 
            // label9
            // 
            resources.ApplyResources(label9, "label9");
            label9.Name = "label9";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // label6
            // 
            resources.ApplyResources(label6, "label6");
            label6.Name = "label6";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(label1, 0, 1);
            tableLayoutPanel1.Controls.Add(label2, 0, 3);
            tableLayoutPanel1.Controls.Add(label8, 0, 2);
            tableLayoutPanel1.Controls.Add(this._lblModel, 1, 1);
            tableLayoutPanel1.Controls.Add(this._lblFirmwareVersion, 1, 3);
            tableLayoutPanel1.Controls.Add(this.panel3, 4, 1);
            tableLayoutPanel1.Controls.Add(label6, 0, 6);
            tableLayoutPanel1.Controls.Add(this.label14, 0, 9);
            tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 8);
            tableLayoutPanel1.Controls.Add(label16, 0, 10);
            tableLayoutPanel1.Controls.Add(this.panel1, 1, 9);
            tableLayoutPanel1.Controls.Add(this._cbNumWires, 1, 10);
            tableLayoutPanel1.Controls.Add(this._clbEnabledUnits, 1, 6);
            tableLayoutPanel1.Controls.Add(this.panel8, 1, 2);
            tableLayoutPanel1.Controls.Add(this._lblFirmwareUpdate, 2, 3);
            tableLayoutPanel1.Controls.Add(label4, 0, 5);
            tableLayoutPanel1.Controls.Add(this._tbMessageStore, 1, 5);
            tableLayoutPanel1.Controls.Add(this.groupBox1, 0, 4);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // label8
            // 
            resources.ApplyResources(label8, "label8");
            label8.Name = "label8";
            // 
            // _lblModel
            // 
            resources.ApplyResources(this._lblModel, "_lblModel");
            this._lblModel.Name = "_lblModel";
            // 
            // _lblFirmwareVersion
            // 
            resources.ApplyResources(this._lblFirmwareVersion, "_lblFirmwareVersion");
            this._lblFirmwareVersion.Name = "_lblFirmwareVersion";
            // 
            // panel3
            // 
            this.panel3.BackgroundImage = global::GarvoNia.sytaZo.PluginConfig.Properties.Resources.RTD100Transparent_200;
            resources.ApplyResources(this.panel3, "panel3");
            tableLayoutPanel1.SetColumnSpan(this.panel3, 2);
            this.panel3.Name = "panel3";
            tableLayoutPanel1.SetRowSpan(this.panel3, 5);
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            tableLayoutPanel1.SetColumnSpan(this.tableLayoutPanel3, 3);
            this.tableLayoutPanel3.Controls.Add(this._tbCoeffC, 2, 3);
            this.tableLayoutPanel3.Controls.Add(this.label12, 1, 3);
            this.tableLayoutPanel3.Controls.Add(this.label11, 1, 2);
            this.tableLayoutPanel3.Controls.Add(this._tbCoeffB, 2, 2);
            this.tableLayoutPanel3.Controls.Add(this.label10, 1, 1);
            this.tableLayoutPanel3.Controls.Add(this._tbCoeffA, 2, 1);
            this.tableLayoutPanel3.Controls.Add(this.label13, 0, 1);
            this.tableLayoutPanel3.Controls.Add(label5, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this._cbTCR, 1, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // _tbCoeffC
            // 
            this._tbCoeffC.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._tbCoeffC.Cursor = System.Windows.Forms.Cursors.Arrow;
            resources.ApplyResources(this._tbCoeffC, "_tbCoeffC");
            this._tbCoeffC.Name = "_tbCoeffC";
            this._tbCoeffC.ReadOnly = true;
            this._tbCoeffC.TabStop = false;
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // _tbCoeffB
            // 
            resources.ApplyResources(this._tbCoeffB, "_tbCoeffB");
            this._tbCoeffB.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._tbCoeffB.Cursor = System.Windows.Forms.Cursors.Arrow;
            this._tbCoeffB.Name = "_tbCoeffB";
            this._tbCoeffB.ReadOnly = true;
            this._tbCoeffB.TabStop = false;
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // _tbCoeffA
            // 
            this._tbCoeffA.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._tbCoeffA.Cursor = System.Windows.Forms.Cursors.Arrow;
            resources.ApplyResources(this._tbCoeffA, "_tbCoeffA");
            this._tbCoeffA.Name = "_tbCoeffA";
            this._tbCoeffA.ReadOnly = true;
            this._tbCoeffA.TabStop = false;
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            this.tableLayoutPanel3.SetRowSpan(this.label13, 3);
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // _cbTCR
            // 
            resources.ApplyResources(this._cbTCR, "_cbTCR");
            this.tableLayoutPanel3.SetColumnSpan(this._cbTCR, 2);
            this._cbTCR.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cbTCR.FormattingEnabled = true;
            this._cbTCR.Name = "_cbTCR";
            this._cbTCR.SelectedIndexChanged += new System.EventHandler(this.cbTCR_SelectedValueChanged);
            // 
            // label16
            // 
            resources.ApplyResources(label16, "label16");
            label16.Name = "label16";
            // 
            // panel1
            // 
            tableLayoutPanel1.SetColumnSpan(this.panel1, 2);
            this.panel1.Controls.Add(this.label15);
            this.panel1.Controls.Add(this._tbIcePoint);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            // 
            // _tbIcePoint
            // 
            resources.ApplyResources(this._tbIcePoint, "_tbIcePoint");
            this._tbIcePoint.Name = "_tbIcePoint";
            this._tbIcePoint.TextChanged += new System.EventHandler(this._tbIcePoint_TextChanged);
            this._tbIcePoint.Validating += new System.ComponentModel.CancelEventHandler(this._tbIcePoint_Validating);
            this._tbIcePoint.Validated += new System.EventHandler(this._tbIcePoint_Validated);
            // 
            // _cbNumWires
            // 
            resources.ApplyResources(this._cbNumWires, "_cbNumWires");
            this._cbNumWires.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cbNumWires.FormattingEnabled = true;
            this._cbNumWires.Items.AddRange(new object[] {
            resources.GetString("_cbNumWires.Items"),
            resources.GetString("_cbNumWires.Items1"),
            resources.GetString("_cbNumWires.Items2")});
            this._cbNumWires.Name = "_cbNumWires";
            this._cbNumWires.SelectedIndexChanged += new System.EventHandler(this._cbNumWires_SelectedIndexChanged);
            // 
            // _clbEnabledUnits
            // 
            this._clbEnabledUnits.CheckOnClick = true;
            tableLayoutPanel1.SetColumnSpan(this._clbEnabledUnits, 2);
            resources.ApplyResources(this._clbEnabledUnits, "_clbEnabledUnits");
            this._clbEnabledUnits.FormattingEnabled = true;
            this._clbEnabledUnits.Name = "_clbEnabledUnits";
            tableLayoutPanel1.SetRowSpan(this._clbEnabledUnits, 2);
            this._clbEnabledUnits.ThreeDCheckBoxes = true;
            this._clbEnabledUnits.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this._clbEnabledUnits_ItemCheck);
            // 
            // panel8
            // 
            this.panel8.Controls.Add(this._tbSerialNumber);
            this.panel8.Controls.Add(this._lblSerialNumber);
            resources.ApplyResources(this.panel8, "panel8");
            this.panel8.Name = "panel8";
            // 
            // _tbSerialNumber
            // 
            resources.ApplyResources(this._tbSerialNumber, "_tbSerialNumber");
            this._tbSerialNumber.Name = "_tbSerialNumber";
            this._tbSerialNumber.TextChanged += new System.EventHandler(this._tbSerialNumber_TextChanged);
            this._tbSerialNumber.Leave += new System.EventHandler(this._tbSerialNumber_Leave);
            this._tbSerialNumber.Validating += new System.ComponentModel.CancelEventHandler(this._tbSerialNumber_Validating);
            this._tbSerialNumber.Validated += new System.EventHandler(this._tbSerialNumber_Validated);
            // 
            // _lblSerialNumber
            // 
            resources.ApplyResources(this._lblSerialNumber, "_lblSerialNumber");
            this._lblSerialNumber.Name = "_lblSerialNumber";
            this._lblSerialNumber.DoubleClick += new System.EventHandler(this._lblSerialNumber_DoubleClick);
            // 
            // _lblFirmwareUpdate
            // 
            resources.ApplyResources(this._lblFirmwareUpdate, "_lblFirmwareUpdate");
            tableLayoutPanel1.SetColumnSpan(this._lblFirmwareUpdate, 2);
            this._lblFirmwareUpdate.Name = "_lblFirmwareUpdate";
            this._toolTip.SetToolTip(this._lblFirmwareUpdate, resources.GetString("_lblFirmwareUpdate.ToolTip"));
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // _tbMessageStore
            // 
            resources.ApplyResources(this._tbMessageStore, "_tbMessageStore");
            tableLayoutPanel1.SetColumnSpan(this._tbMessageStore, 2);
            this._tbMessageStore.Name = "_tbMessageStore";
            this._tbMessageStore.TextChanged += new System.EventHandler(this._tbMessageStore_TextChanged);
            this._tbMessageStore.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this._tbMessageStore_PreviewKeyDown);
            this._tbMessageStore.Validating += new System.ComponentModel.CancelEventHandler(this._tbMessageStore_Validating);
            this._tbMessageStore.Validated += new System.EventHandler(this._tbMessageStore_Validated);
            // 
            // groupBox1
            // 
            tableLayoutPanel1.SetColumnSpan(this.groupBox1, 4);
            this.groupBox1.Controls.Add(this._tableCalData);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // _tableCalData
            // 
            resources.ApplyResources(this._tableCalData, "_tableCalData");
            this._tableCalData.Controls.Add(label9, 0, 0);
            this._tableCalData.Controls.Add(label17, 0, 1);
            this._tableCalData.Controls.Add(label3, 0, 2);
            this._tableCalData.Controls.Add(this._lblCalOn, 1, 0);
            this._tableCalData.Controls.Add(this._lblCalDue, 1, 1);
            this._tableCalData.Controls.Add(this._lblUserspan, 1, 2);
            this._tableCalData.Controls.Add(this._lblRRef, 2, 2);
            this._tableCalData.Controls.Add(this._lblRRefVal, 3, 2);
            this._tableCalData.Controls.Add(this._btnEditCalData, 2, 0);
            this._tableCalData.Name = "_tableCalData";
            // 
            // label17
            // 
            resources.ApplyResources(label17, "label17");
            label17.Name = "label17";
            // 
            // _lblCalOn
            // 
            resources.ApplyResources(this._lblCalOn, "_lblCalOn");
            this._lblCalOn.Name = "_lblCalOn";
            // 
            // _lblCalDue
            // 
            resources.ApplyResources(this._lblCalDue, "_lblCalDue");
            this._lblCalDue.Name = "_lblCalDue";
            // 
            // _lblUserspan
            // 
            resources.ApplyResources(this._lblUserspan, "_lblUserspan");
            this._lblUserspan.Name = "_lblUserspan";
            // 
            // _lblRRef
            // 
            resources.ApplyResources(this._lblRRef, "_lblRRef");
            this._lblRRef.Name = "_lblRRef";
            // 
            // _lblRRefVal
            // 
            resources.ApplyResources(this._lblRRefVal, "_lblRRefVal");
            this._lblRRefVal.Name = "_lblRRefVal";
            // 
            // _btnEditCalData
            // 
            resources.ApplyResources(this._btnEditCalData, "_btnEditCalData");
            this._tableCalData.SetColumnSpan(this._btnEditCalData, 2);
            this._btnEditCalData.Name = "_btnEditCalData";
            this._tableCalData.SetRowSpan(this._btnEditCalData, 2);
            this._btnEditCalData.UseVisualStyleBackColor = true;
            this._btnEditCalData.Click += new System.EventHandler(this._btnEditCalData_Click);
            // 
            // ConfigRTDForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.ControlBox = false;
            this.Controls.Add(tableLayoutPanel1);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigRTDForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            ((System.ComponentModel.ISupportInitialize)(this._timerValidate)).EndInit();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel8.ResumeLayout(false);
            this.panel8.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this._tableCalData.ResumeLayout(false);
            this._tableCalData.PerformLayout();
            this.ResumeLayout(false);

        }

        
        #endregion

        public override void Deinit()
        {


            base.Deinit();
        }

        /// <summary>
        /// `success` starts as the base result and becomes true only after every step below
        /// completes. An exception leaves the base result and any controls already filled.
        /// </summary>
        public override bool Init(Modules.sytaZoModules.ModulesytaZo module, FirmwareManager firmwareManager)
        {
            bool success = base.Init(module, firmwareManager);
            try
            {
                // If the module is not a ModuleRTD100, _module is null. The first access throws,
                // the exception is traced, and the base result is returned.
                _module = module as Modules.sytaZoModules.ModuleRTD100;

                // In this format string `/` is the current culture's date separator, so the shown
                // separator can differ from a slash.
                _lblCalOn.Text = _module.CalibrationDate.ToString("MM/dd/yyyy");
                _lblCalDue.Text = _module.CalibrationDueDate.ToString("MM/dd/yyyy");
                _lblModel.Text = _module.Model;
                _lblSerialNumber.Text = _module.SerialNumber;
                _tbSerialNumber.Text = _module.SerialNumber;
                _lblFirmwareVersion.Text = _module.FirmwareVersion;
                _tbMessageStore.Text = _module.MessageStore;
                // F05 gives five decimals, for example 1.0 becomes "1.00000".
                _lblUserspan.Text = _module.UserSpan.ToString("F05");
                // The reference-resistance labels do not apply here. The edit button is stretched
                // over all three rows to fill the gap.
                _tableCalData.Controls.Remove(_lblRRef);
                _tableCalData.Controls.Remove(_lblRRefVal);
                _tableCalData.SetRowSpan(_btnEditCalData, 3);

                // Clearing first lets Init run again without duplicating entries.
                _cbTCR.Items.Clear();
                for (int i = 0; i < _TCRs.Count; i++)
                {

                    // The item is added before the match test, so `SelectedIndex = i` always
                    // refers to an entry that exists.
                    _cbTCR.Items.Add(_TCRs[i]);
                    // Exact float comparison: only coefficients equal to one table entry select
                    // it. Otherwise the combo stays at -1 and the coefficient boxes stay empty.
                    // Setting SelectedIndex runs cbTCR_SelectedValueChanged, which writes the same
                    // coefficients back to the module.
                    if (_module.RTDCoeffA == _TCRs[i].A 
                        && _module.RTDCoeffB == _TCRs[i].B 
                        && _module.RTDCoeffC == _TCRs[i].C)
                    {
                        _cbTCR.SelectedIndex = i;
                    }
                }

                // Shown with three decimals, e.g. 100 becomes "100.000". Restores after a rejected
                // entry use four.
                _tbIcePoint.Text = _module.RTDIcepoint.ToString("F03");

                // Cleared so a repeated Init does not list units twice.
                _clbEnabledUnits.Items.Clear();
                for (int i = 0; i < _module.AvailableUnits.Count; i++)
                {
                    // This changes the module's own Unit objects, so they show only their name
                    // wherever else they are displayed.
                    _module.AvailableUnits[i].StringMode = Unit.ToStringMode.UnitNameOnly;

                    // `Add` returns the new item's position. `SetItemChecked` then raises
                    // ItemCheck, and only when the last available unit is checked does that
                    // handler rebuild EnabledUnits from the list.
                    int index = _clbEnabledUnits.Items.Add(_module.AvailableUnits[i]);
                    if (_module.EnabledUnits.Contains(_module.AvailableUnits[i]))
                    {
                        _clbEnabledUnits.SetItemChecked(index, true);
                    }
                }

                // The designer's resource strings are replaced by LeadType objects, so
                // `SelectedItem` can be cast to LeadType in `_cbNumWires_SelectedIndexChanged`.
                _cbNumWires.Items.Clear();
                _cbNumWires.Items.Add(new Modules.sytaZoModules.ModuleRTD100.LeadType(Modules.sytaZoModules.ModuleRTD100.LeadType.Lead.Two));
                _cbNumWires.Items.Add(new Modules.sytaZoModules.ModuleRTD100.LeadType(Modules.sytaZoModules.ModuleRTD100.LeadType.Lead.Three));
                _cbNumWires.Items.Add(new Modules.sytaZoModules.ModuleRTD100.LeadType(Modules.sytaZoModules.ModuleRTD100.LeadType.Lead.Four));
                for (int i = 0; i < _cbNumWires.Items.Count; i++)
                {
                    // The match relies on LeadType.Equals against each of the three entries, tried
                    // in order.
                    if (_module.Lead.Equals(_cbNumWires.Items[i]))
                    {
                        // Setting the index runs _cbNumWires_SelectedIndexChanged, which writes
                        // the same lead back to the module.
                        _cbNumWires.SelectedIndex = i;
                        break;
                    }
                }
                // A lead type that matches no entry falls back to the first entry (two-wire), and
                // the module is updated to agree with what is shown.
                if (_cbNumWires.SelectedIndex == -1 && _cbNumWires.Items.Count > 0)
                {
                    _cbNumWires.SelectedIndex = 0;
                    _module.Lead = (Modules.sytaZoModules.ModuleRTD100.LeadType)_cbNumWires.Items[0];
                }
                // Run once `_module` is set, so the update label reflects the module just loaded.
                AvailableFirmwareChanged();
                success = true;

            }
            catch (Exception e)
            {
                // Only the message is traced, and the page stays partly filled.
                System.Diagnostics.Trace.TraceError(e.Message);
            }
            return success;



        }

        /// <summary>
        /// Wired to the combo's SelectedIndexChanged event. It pushes the chosen standard's three
        /// coefficients to the module and shows them.
        /// </summary>
        private void cbTCR_SelectedValueChanged(object sender, EventArgs e)
        {
            try
            {
                // Unboxes the selected struct, so `item` is a copy of the list entry.
                RTDCoeffs item = (RTDCoeffs)_cbTCR.SelectedItem;
                _module.RTDCoeffA = item.A;
                _module.RTDCoeffB = item.B;
                _module.RTDCoeffC = item.C;

                // E04 keeps five significant digits. For example, 3.9083E-3 shows as
                // "3.9083E-003".
                _tbCoeffA.Text = item.A.ToString("E04");
                _tbCoeffB.Text = item.B.ToString("E04");
                _tbCoeffC.Text = item.C.ToString("E04");
            }
            catch (InvalidCastException ex)
            {
                System.Diagnostics.Trace.TraceError(ex.Message);
            }
        }

        private void _cbNumWires_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The chosen lead type goes to the module at once, with no confirm step.
            _module.Lead = (Modules.sytaZoModules.ModuleRTD100.LeadType)_cbNumWires.SelectedItem;
        }

        /// <summary>
        /// Runs after a pause in typing and turns itself off, so each burst of edits is checked
        /// once. Accepted range is 94.9999 &lt; f &lt;= 105.0001. Restoring the text raises
        /// TextChanged and restarts the timer. The next tick finds the restored in-range value and
        /// stores it unchanged.
        /// </summary>
        private void _timerValidate_Tick(object sender, EventArgs e)
        {
            // The timer is shared with the message box. A tick started by typing a message still
            // re-checks the ice point.
            _timerValidate.Enabled = false;
            // An empty message means the text was accepted and no dialog is shown.
            string message = string.Empty;
            try
            {
                // Convert.ToSingle parses with the current culture, so the decimal mark follows
                // the user's settings.
                float f = Convert.ToSingle(_tbIcePoint.Text);
                // The bounds are double literals, so `f` is widened to double for the test. For
                // example, 110 fails `f > 105.0001` and is replaced by the stored value.
                if (f <= 94.9999 || f > 105.0001)
                {
                    // The restore uses four decimals, for example 100 becomes "100.0000".
                    _tbIcePoint.Text = _module.RTDIcepoint.ToString("F04");
                    message = "Please enter an number between 95 and 105";
                }
                else
                {
                    // Only an in-range value reaches the module.
                    _module.RTDIcepoint = f;
                }
            }
            catch (FormatException)
            {
                // The message is built before the text is restored, so it quotes what the user
                // typed.
                message = string.Format("{0} is not a valid ice point\nPlease enter a number between 95 and 105.", _tbIcePoint.Text);
                _tbIcePoint.Text = _module.RTDIcepoint.ToString("F04");
            }
            catch (OverflowException)
            {
                message = string.Format("{0} is not a valid ice point\nPlease enter a number between 95 and 105.", _tbIcePoint.Text);
                _tbIcePoint.Text = _module.RTDIcepoint.ToString("F04");
            }
            finally
            {
                if (string.Empty != message)
                {
                    // The dialog appears only after the text has already been put back to the
                    // stored value.
                    CrystalMessageBox.Show(message);
                    // Focus goes back to the box so the user can correct the value at once.
                    _tbIcePoint.Focus();
                }
            }
        }

        private void _clbEnabledUnits_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // At least one unit must stay enabled. ItemCheck fires before the change is applied,
            // so CheckedIndices still shows the old state and a count of 1 means the last checked
            // item is being cleared.
            if (_clbEnabledUnits.CheckedIndices.Count == 1 && e.NewValue == CheckState.Unchecked)
            {
                e.NewValue = CheckState.Checked;
            }
            // During Init, items are added one at a time and SetItemChecked raises ItemCheck.
            // EnabledUnits is rebuilt only once the list holds every available unit, so a
            // half-filled list never overwrites it.
            if (_clbEnabledUnits.Items.Count == _module.AvailableUnits.Count)
            {
                System.Collections.Generic.List<Unit> units = new System.Collections.Generic.List<Unit>();
                for (int i = 0; i < _clbEnabledUnits.Items.Count; i++)
                {
                    // The item being changed is judged by e.NewValue, because GetItemChecked still
                    // returns its old state.
                    if ((i != e.Index && _clbEnabledUnits.GetItemChecked(i)) 
                        || (i == e.Index && e.NewValue == CheckState.Checked))
                    {
                        // Items were added as Unit objects in Init, so the cast recovers the
                        // module's own Unit instances.
                        units.Add((Unit)_clbEnabledUnits.Items[i]);
                    }
                }
                // A new list is assigned on every accepted change, replacing the previous set
                // completely.
                _module.EnabledUnits = units;
            }
        }

        
        
        private void _tbMessageStore_TextChanged(object sender, EventArgs e)
        {
            // Typing a message starts the timer that also drives the ice-point check in
            // `_timerValidate_Tick`.
            _timerValidate.Start();
        }

        private void _tbMessageStore_Validating(object sender, CancelEventArgs e)
        {
            // Stopping here keeps a pending tick from firing once the box is being left.
            _timerValidate.Stop();
        }

        private void _tbMessageStore_Validated(object sender, EventArgs e)
        {
            // The text is stored as typed. Nothing here limits its length or content.
            _module.MessageStore = _tbMessageStore.Text;
        }

        private void _tbIcePoint_TextChanged(object sender, EventArgs e)
        {
            // Each edit starts the timer, so out-of-range input is caught even if the box never
            // loses focus.
            _timerValidate.Start();
        }

        private void _tbIcePoint_Validating(object sender, CancelEventArgs e)
        {
            // Stopped first so a pending tick does not report the same error a second time.
            _timerValidate.Stop();
            string message = string.Empty;
            try
            {
                // Cancel is set first so that any parse failure keeps focus in the box. Only a
                // value in the inclusive range 95 to 105 clears it.
                e.Cancel = true;
                // Empty text throws FormatException. Out-of-range values throw the same exception
                // on purpose, so every failure shows one message. For example, 94.9 fails and 95
                // passes.
                float icePoint = Convert.ToSingle(_tbIcePoint.Text);
                if (icePoint < 95 || icePoint > 105)
                    throw new FormatException();
                else
                    e.Cancel = false;
            }
            catch (FormatException)
            {
                // OverflowException below gets the same wording, so every rejection reads alike.
                message = "Please enter a base resistance between 95 and 105.";
            }
            catch (OverflowException)
            {
                message = "Please enter a base resistance between 95 and 105.";
            }
            finally
            {
                if (string.Empty != message)
                {
                    CrystalMessageBox.Show(message);
                    // Selecting the text lets the user retype the value without clearing it first.
                    _tbIcePoint.SelectAll();
                    _tbIcePoint.Focus();
                }
            }
        }

        private void _tbIcePoint_Validated(object sender, EventArgs e)
        {
            try
            {
                // Validated runs only when Validating did not cancel, so the text has already
                // parsed and is in range.
                _module.RTDIcepoint = Convert.ToSingle(_tbIcePoint.Text);
            }
            catch (FormatException fe)
            {
                // Only format errors are caught. The value was already checked in Validating.
                System.Diagnostics.Trace.TraceError(fe.Message);
            }
        }
        
        private void _lblSerialNumber_DoubleClick(object sender, EventArgs e)
        {
        }

        private void _tbSerialNumber_Leave(object sender, EventArgs e)
        {
        }

        private void _tbSerialNumber_TextChanged(object sender, EventArgs e)
        {
        }

        private void _tbSerialNumber_Validating(object sender, CancelEventArgs e)
        {
        }

        private void _tbSerialNumber_Validated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Uses the module's product ID and firmware major and minor numbers, so Init must have set
        /// `_module` first.
        /// </summary>
        public override void AvailableFirmwareChanged()
        {
            // The label shows only when the firmware manager reports a newer version for this
            // product and firmware version.
            _lblFirmwareUpdate.Visible = _firmwareManager.UpdateAvailable(_module.ProductID, _module.FirmwareVersionMajor, _module.FirmwareVersionMinor);
        }

        public override void ApplicationSettingsChanged()
        {
            // A settings change may alter what the firmware manager reports, so the update label
            // is re-checked.
            AvailableFirmwareChanged();
        }

        private void _btnEditCalData_Click(object sender, EventArgs e)
        {
            // The dialog is seeded with the module's current calibration values. Owner keeps it
            // tied to this page.
            var form = new EditRTDCalData(_module);
            form.Owner = this;
            form.CalOn = _module.CalibrationDate;
            form.CalDue = _module.CalibrationDueDate;
            form.UserSpan = _module.UserSpan;
            // Matches Init, which removes the reference-resistance labels from this page.
            form.ShowRRef = false;
            // Module values are changed only when the dialog is confirmed. Cancel leaves
            // everything as it was.
            if (form.ShowDialog() == DialogResult.OK)
            {
                // Each value is written to the module first, and its label is then refreshed from
                // the module, so the label shows what the module holds.
                _module.UserSpan = form.UserSpan;
                _lblUserspan.Text = _module.UserSpan.ToString("F05");
                _module.CalibrationDate = form.CalOn;
                _lblCalOn.Text = _module.CalibrationDate.ToString("MM/dd/yyyy");
                _module.CalibrationDueDate = form.CalDue;
                _lblCalDue.Text = _module.CalibrationDueDate.ToString("MM/dd/yyyy");
            }
            // ShowDialog does not dispose the form when it closes, so it is disposed here
            // whichever button was chosen.
            form.Dispose();
        }

        private void _tbMessageStore_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            //ctrl+A
            if (e.Control && e.KeyCode == Keys.A)
            {
                // Selects the whole message text when Ctrl and A are pressed together.
                _tbMessageStore.SelectAll();
            }

        }
    }
}
