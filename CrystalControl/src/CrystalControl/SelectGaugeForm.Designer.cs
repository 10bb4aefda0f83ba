namespace GarvoNia.CrystalControl
{
      partial class SelectGaugeForm
      {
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
                  System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectGaugeForm));
                  this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
                  this._panelGauges = new System.Windows.Forms.FlowLayoutPanel();
                  this._pnReference = new System.Windows.Forms.Panel();
                  this._lblLowerRef = new System.Windows.Forms.Label();
                  this._lblUpperRef = new System.Windows.Forms.Label();
                  this._lblChassisRef = new System.Windows.Forms.Label();
                  this._btnSelectReference = new System.Windows.Forms.Button();
                  this._pbImageReference = new System.Windows.Forms.PictureBox();
                  this._lblStatus = new System.Windows.Forms.Label();
                  this.pictureBox4 = new System.Windows.Forms.PictureBox();
                  this._lblBARORef = new System.Windows.Forms.Label();
                  this.tableLayoutPanel1.SuspendLayout();
                  this._panelGauges.SuspendLayout();
                  this._pnReference.SuspendLayout();
                  ((System.ComponentModel.ISupportInitialize)(this._pbImageReference)).BeginInit();
                  ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
                  this.SuspendLayout();
                  // 
                  // tableLayoutPanel1
                  // 
                  this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
                  resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
                  this.tableLayoutPanel1.Controls.Add(this._panelGauges, 0, 1);
                  this.tableLayoutPanel1.Controls.Add(this._lblStatus, 0, 0);
                  this.tableLayoutPanel1.Controls.Add(this.pictureBox4, 1, 1);
                  this.tableLayoutPanel1.Name = "tableLayoutPanel1";
                  // 
                  // _panelGauges
                  // 
                  resources.ApplyResources(this._panelGauges, "_panelGauges");
                  this._panelGauges.Controls.Add(this._pnReference);
                  this._panelGauges.Name = "_panelGauges";
                  // 
                  // _pnReference
                  // 
                  this._pnReference.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
                  this._pnReference.Controls.Add(this._lblBARORef);
                  this._pnReference.Controls.Add(this._lblLowerRef);
                  this._pnReference.Controls.Add(this._lblUpperRef);
                  this._pnReference.Controls.Add(this._lblChassisRef);
                  this._pnReference.Controls.Add(this._btnSelectReference);
                  this._pnReference.Controls.Add(this._pbImageReference);
                  resources.ApplyResources(this._pnReference, "_pnReference");
                  this._pnReference.Name = "_pnReference";
                  // 
                  // _lblLowerRef
                  // 
                  resources.ApplyResources(this._lblLowerRef, "_lblLowerRef");
                  this._lblLowerRef.Name = "_lblLowerRef";
                  // 
                  // _lblUpperRef
                  // 
                  resources.ApplyResources(this._lblUpperRef, "_lblUpperRef");
                  this._lblUpperRef.Name = "_lblUpperRef";
                  // 
                  // _lblChassisRef
                  // 
                  resources.ApplyResources(this._lblChassisRef, "_lblChassisRef");
                  this._lblChassisRef.Name = "_lblChassisRef";
                  // 
                  // _btnSelectReference
                  // 
                  resources.ApplyResources(this._btnSelectReference, "_btnSelectReference");
                  this._btnSelectReference.Name = "_btnSelectReference";
                  this._btnSelectReference.UseVisualStyleBackColor = true;
                  // 
                  // _pbImageReference
                  // 
                  this._pbImageReference.Image = global::GarvoNia.CrystalControl.Properties.Resources.COMPort;
                  resources.ApplyResources(this._pbImageReference, "_pbImageReference");
                  this._pbImageReference.Name = "_pbImageReference";
                  this._pbImageReference.TabStop = false;
                  // 
                  // _lblStatus
                  // 
                  this.tableLayoutPanel1.SetColumnSpan(this._lblStatus, 2);
                  resources.ApplyResources(this._lblStatus, "_lblStatus");
                  this._lblStatus.Name = "_lblStatus";
                  // 
                  // pictureBox4
                  // 
                  resources.ApplyResources(this.pictureBox4, "pictureBox4");
                  this.pictureBox4.Image = global::GarvoNia.CrystalControl.Properties.Resources.CrystalControl_logo;
                  this.pictureBox4.Name = "pictureBox4";
                  this.pictureBox4.TabStop = false;
                  // 
                  // _lblBARORef
                  // 
                  resources.ApplyResources(this._lblBARORef, "_lblBARORef");
                  this._lblBARORef.Name = "_lblBARORef";
                  // 
                  // SelectGaugeForm
                  // 
                  resources.ApplyResources(this, "$this");
                  this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                  this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
                  this.ControlBox = false;
                  this.Controls.Add(this.tableLayoutPanel1);
                  this.DoubleBuffered = true;
                  this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                  this.MaximizeBox = false;
                  this.MinimizeBox = false;
                  this.Name = "SelectGaugeForm";
                  this.ShowIcon = false;
                  this.ShowInTaskbar = false;
                  this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SelectGaugeForm_FormClosing);
                  this.tableLayoutPanel1.ResumeLayout(false);
                  this._panelGauges.ResumeLayout(false);
                  this._pnReference.ResumeLayout(false);
                  ((System.ComponentModel.ISupportInitialize)(this._pbImageReference)).EndInit();
                  ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
                  this.ResumeLayout(false);

            }

            #endregion

            private System.ComponentModel.IContainer components;
            private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
            private System.Windows.Forms.Label _lblStatus;
            private System.Windows.Forms.FlowLayoutPanel _panelGauges;
            private System.Windows.Forms.Label _lblChassisRef;
            private System.Windows.Forms.Button _btnSelectReference;
            private System.Windows.Forms.PictureBox _pbImageReference;
            private System.Windows.Forms.PictureBox pictureBox4;
        private System.Windows.Forms.Panel _pnReference;
        private System.Windows.Forms.Label _lblLowerRef;
        private System.Windows.Forms.Label _lblUpperRef;
      private System.Windows.Forms.Label _lblBARORef;
}
}
