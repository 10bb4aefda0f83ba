namespace GarvoNia.sytaZo.PluginConfig.Config.sytaZo.Modules
{
    partial class EditPressureCalData
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Windows.Forms.Label label9;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditPressureCalData));
            System.Windows.Forms.Label label11;
            System.Windows.Forms.Label label3;
            this._tablePanelMain = new System.Windows.Forms.TableLayoutPanel();
            this._lblOffset = new System.Windows.Forms.Label();
            this._dtCalOn = new System.Windows.Forms.DateTimePicker();
            this._dtCalDue = new System.Windows.Forms.DateTimePicker();
            this._tbUserspan = new System.Windows.Forms.TextBox();
            this._btnUserspanWizard = new System.Windows.Forms.Button();
            this._tbOffset = new System.Windows.Forms.TextBox();
            this._cbOffsetUnits = new System.Windows.Forms.ComboBox();
            this._btnOK = new System.Windows.Forms.Button();
            this._btnCancel = new System.Windows.Forms.Button();
            label9 = new System.Windows.Forms.Label();
            label11 = new System.Windows.Forms.Label();
            label3 = new System.Windows.Forms.Label();
            this._tablePanelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // label9
            // 
            resources.ApplyResources(label9, "label9");
            label9.Name = "label9";
            // 
            // label11
            // 
            resources.ApplyResources(label11, "label11");
            label11.Name = "label11";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // _tablePanelMain
            // 
            resources.ApplyResources(this._tablePanelMain, "_tablePanelMain");
            this._tablePanelMain.Controls.Add(this._lblOffset, 0, 3);
            this._tablePanelMain.Controls.Add(label9, 0, 0);
            this._tablePanelMain.Controls.Add(this._dtCalOn, 1, 0);
            this._tablePanelMain.Controls.Add(label11, 0, 1);
            this._tablePanelMain.Controls.Add(label3, 0, 2);
            this._tablePanelMain.Controls.Add(this._dtCalDue, 1, 1);
            this._tablePanelMain.Controls.Add(this._tbUserspan, 1, 2);
            this._tablePanelMain.Controls.Add(this._btnUserspanWizard, 2, 2);
            this._tablePanelMain.Controls.Add(this._tbOffset, 1, 3);
            this._tablePanelMain.Controls.Add(this._cbOffsetUnits, 2, 3);
            this._tablePanelMain.Name = "_tablePanelMain";
            // 
            // _lblOffset
            // 
            resources.ApplyResources(this._lblOffset, "_lblOffset");
            this._lblOffset.Name = "_lblOffset";
            // 
            // _dtCalOn
            // 
            resources.ApplyResources(this._dtCalOn, "_dtCalOn");
            this._dtCalOn.CausesValidation = false;
            this._tablePanelMain.SetColumnSpan(this._dtCalOn, 2);
            this._dtCalOn.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this._dtCalOn.MaxDate = new System.DateTime(2050, 12, 31, 0, 0, 0, 0);
            this._dtCalOn.MinDate = new System.DateTime(1969, 12, 31, 0, 0, 0, 0);
            this._dtCalOn.Name = "_dtCalOn";
            this._dtCalOn.Validating += new System.ComponentModel.CancelEventHandler(this._dtCalOn_Validating);
            // 
            // _dtCalDue
            // 
            resources.ApplyResources(this._dtCalDue, "_dtCalDue");
            this._dtCalDue.CausesValidation = false;
            this._tablePanelMain.SetColumnSpan(this._dtCalDue, 2);
            this._dtCalDue.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this._dtCalDue.MaxDate = new System.DateTime(2050, 12, 31, 0, 0, 0, 0);
            this._dtCalDue.MinDate = new System.DateTime(1969, 12, 31, 0, 0, 0, 0);
            this._dtCalDue.Name = "_dtCalDue";
            this._dtCalDue.Validating += new System.ComponentModel.CancelEventHandler(this._dtCalDue_Validating);
            // 
            // _tbUserspan
            // 
            resources.ApplyResources(this._tbUserspan, "_tbUserspan");
            this._tbUserspan.CausesValidation = false;
            this._tbUserspan.Name = "_tbUserspan";
            this._tbUserspan.Validating += new System.ComponentModel.CancelEventHandler(this._tbUserspan_Validating);
            this._tbUserspan.Validated += new System.EventHandler(this._tbUserspan_Validated);
            // 
            // _btnUserspanWizard
            // 
            resources.ApplyResources(this._btnUserspanWizard, "_btnUserspanWizard");
            this._tablePanelMain.SetColumnSpan(this._btnUserspanWizard, 2);
            this._btnUserspanWizard.Name = "_btnUserspanWizard";
            this._btnUserspanWizard.UseVisualStyleBackColor = true;
            this._btnUserspanWizard.Click += new System.EventHandler(this._btnUserspanWizard_Click);
            // 
            // _tbOffset
            // 
            resources.ApplyResources(this._tbOffset, "_tbOffset");
            this._tbOffset.CausesValidation = false;
            this._tbOffset.Name = "_tbOffset";
            this._tbOffset.Validating += new System.ComponentModel.CancelEventHandler(this._tbOffset_Validating);
            this._tbOffset.Validated += new System.EventHandler(this._tbOffset_Validated);
            // 
            // _cbOffsetUnits
            // 
            this._tablePanelMain.SetColumnSpan(this._cbOffsetUnits, 2);
            this._cbOffsetUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cbOffsetUnits.FormattingEnabled = true;
            resources.ApplyResources(this._cbOffsetUnits, "_cbOffsetUnits");
            this._cbOffsetUnits.Name = "_cbOffsetUnits";
            this._cbOffsetUnits.SelectionChangeCommitted += new System.EventHandler(this._cbOffsetUnits_SelectionChangeCommitted);
            // 
            // _btnOK
            // 
            resources.ApplyResources(this._btnOK, "_btnOK");
            this._btnOK.Name = "_btnOK";
            this._btnOK.UseVisualStyleBackColor = true;
            this._btnOK.Click += new System.EventHandler(this._btnOK_Click);
            // 
            // _btnCancel
            // 
            resources.ApplyResources(this._btnCancel, "_btnCancel");
            this._btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._btnCancel.Name = "_btnCancel";
            this._btnCancel.UseVisualStyleBackColor = true;
            this._btnCancel.Click += new System.EventHandler(this._btnCancel_Click);
            // 
            // EditPressureCalData
            // 
            this.AcceptButton = this._btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._btnCancel;
            this.ControlBox = false;
            this.Controls.Add(this._btnCancel);
            this.Controls.Add(this._btnOK);
            this.Controls.Add(this._tablePanelMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditPressureCalData";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.EditPressureCalData_Load);
            this._tablePanelMain.ResumeLayout(false);
            this._tablePanelMain.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel _tablePanelMain;
        private System.Windows.Forms.DateTimePicker _dtCalOn;
        private System.Windows.Forms.DateTimePicker _dtCalDue;
        private System.Windows.Forms.Label _lblOffset;
        private System.Windows.Forms.TextBox _tbUserspan;
        private System.Windows.Forms.TextBox _tbOffset;
        private System.Windows.Forms.Button _btnUserspanWizard;
        private System.Windows.Forms.Button _btnOK;
        private System.Windows.Forms.Button _btnCancel;
        private System.Windows.Forms.ComboBox _cbOffsetUnits;
    }
}
