namespace GarvoNia.sytaZo.PluginConfig.Config.sytaZo.Modules
{
    partial class EditRTDCalData
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._lblRRef = new System.Windows.Forms.Label();
            this._dtCalOn = new System.Windows.Forms.DateTimePicker();
            this._dtCalDue = new System.Windows.Forms.DateTimePicker();
            this._tbRRef = new System.Windows.Forms.TextBox();
            this._btnUserspanWizard = new System.Windows.Forms.Button();
            this._tbUserspan = new System.Windows.Forms.TextBox();
            this._btnOK = new System.Windows.Forms.Button();
            this._btnCancel = new System.Windows.Forms.Button();
            System.Windows.Forms.Label label9;
            System.Windows.Forms.Label label11;
            System.Windows.Forms.Label label3;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditRTDCalData));
            label9 = new System.Windows.Forms.Label();
            label11 = new System.Windows.Forms.Label();
            label3 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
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
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this._lblRRef, 0, 3);
            this.tableLayoutPanel1.Controls.Add(label9, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._dtCalOn, 1, 0);
            this.tableLayoutPanel1.Controls.Add(label11, 0, 1);
            this.tableLayoutPanel1.Controls.Add(label3, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this._dtCalDue, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this._tbRRef, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this._btnUserspanWizard, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this._tbUserspan, 1, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _lblRRef
            // 
            resources.ApplyResources(this._lblRRef, "_lblRRef");
            this._lblRRef.Name = "_lblRRef";
            // 
            // _dtCalOn
            // 
            resources.ApplyResources(this._dtCalOn, "_dtCalOn");
            this._dtCalOn.CausesValidation = false;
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
            this._dtCalDue.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this._dtCalDue.MaxDate = new System.DateTime(2050, 12, 31, 0, 0, 0, 0);
            this._dtCalDue.MinDate = new System.DateTime(1969, 12, 31, 0, 0, 0, 0);
            this._dtCalDue.Name = "_dtCalDue";
            this._dtCalDue.Validating += new System.ComponentModel.CancelEventHandler(this._dtCalDue_Validating);
            // 
            // _tbRRef
            // 
            resources.ApplyResources(this._tbRRef, "_tbRRef");
            this._tbRRef.CausesValidation = false;
            this._tbRRef.Name = "_tbRRef";
            this._tbRRef.Validating += new System.ComponentModel.CancelEventHandler(this._tbRRef_Validating);
            this._tbRRef.Validated += new System.EventHandler(this._tbRRef_Validated);
            // 
            // _btnUserspanWizard
            // 
            resources.ApplyResources(this._btnUserspanWizard, "_btnUserspanWizard");
            this._btnUserspanWizard.Name = "_btnUserspanWizard";
            this._btnUserspanWizard.UseVisualStyleBackColor = true;
            // 
            // _tbUserspan
            // 
            resources.ApplyResources(this._tbUserspan, "_tbUserspan");
            this._tbUserspan.CausesValidation = false;
            this._tbUserspan.Name = "_tbUserspan";
            this._tbUserspan.Validating += new System.ComponentModel.CancelEventHandler(this._tbSpan_Validating);
            this._tbUserspan.Validated += new System.EventHandler(this._tbSpan_Validated);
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
            this._btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this._btnCancel, "_btnCancel");
            this._btnCancel.Name = "_btnCancel";
            this._btnCancel.UseVisualStyleBackColor = true;
            this._btnCancel.Click += new System.EventHandler(this._btnCancel_Click);
            // 
            // EditRTDCalData
            // 
            this.AcceptButton = this._btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._btnCancel;
            this.ControlBox = false;
            this.Controls.Add(this._btnCancel);
            this.Controls.Add(this._btnOK);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditRTDCalData";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.DateTimePicker _dtCalOn;
        private System.Windows.Forms.DateTimePicker _dtCalDue;
        private System.Windows.Forms.Label _lblRRef;
        private System.Windows.Forms.TextBox _tbUserspan;
        private System.Windows.Forms.TextBox _tbRRef;
        private System.Windows.Forms.Button _btnUserspanWizard;
        private System.Windows.Forms.Button _btnOK;
        private System.Windows.Forms.Button _btnCancel;
    }
}
