namespace GarvoNia.sytaZo.PluginConfig.Config.sytaZo {
    partial class sytaZoScreenListView {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.FlowLayoutPanel _panelItems;
        private sytaZoScreenListItem sytaZoScreenListItem1;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this._panelItems = new System.Windows.Forms.FlowLayoutPanel();
            this.sytaZoScreenListItem1 = new sytaZoScreenListItem();
            this._panelItems.SuspendLayout();
            this.SuspendLayout();
            // 
            // _panelItems
            // 
            this._panelItems.AutoScroll = true;
            this._panelItems.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._panelItems.Controls.Add(this.sytaZoScreenListItem1);
            this._panelItems.Dock = System.Windows.Forms.DockStyle.Fill;
            this._panelItems.Location = new System.Drawing.Point(0, 0);
            this._panelItems.Name = "_panelItems";
            this._panelItems.Size = new System.Drawing.Size(348, 176);
            this._panelItems.TabIndex = 0;
            // 
            // sytaZoScreenListItem1
            // 
            this.sytaZoScreenListItem1.AlwaysChecked = false;
            this.sytaZoScreenListItem1.AlwaysUnChecked = false;
            this.sytaZoScreenListItem1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.sytaZoScreenListItem1.Checked = false;
            this.sytaZoScreenListItem1.HomeScreen = true;
            this.sytaZoScreenListItem1.Image = null;
            this.sytaZoScreenListItem1.ImageLayout = System.Windows.Forms.ImageLayout.None;
            this.sytaZoScreenListItem1.Location = new System.Drawing.Point(3, 3);
            this.sytaZoScreenListItem1.Name = "sytaZoScreenListItem1";
            this.sytaZoScreenListItem1.Number = 1;
            this.sytaZoScreenListItem1.ScreenID = default(GarvoNia.Chassis.ChassissytaZo.ScreenID);
            this.sytaZoScreenListItem1.Selected = false;
            this.sytaZoScreenListItem1.Size = new System.Drawing.Size(322, 96);
            this.sytaZoScreenListItem1.TabIndex = 0;
            this.sytaZoScreenListItem1.TabStop = false;
            // 
            // sytaZoScreenListView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this._panelItems);
            this.Name = "sytaZoScreenListView";
            this.Size = new System.Drawing.Size(348, 176);
            this._panelItems.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
