namespace GarvoNia.sytaZo.PluginConfig
{
    partial class ChangePassword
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChangePassword));
            this._lblMessage = new System.Windows.Forms.Label();
            this._btnOK = new System.Windows.Forms.Button();
            this._btnCancel = new System.Windows.Forms.Button();
            this._lblWarning = new System.Windows.Forms.Label();
            this._lblOldPassword = new System.Windows.Forms.Label();
            this._lblConfirmNewPassword = new System.Windows.Forms.Label();
            this._lblNewPassword = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._tbConfirmNewPassword = new System.Windows.Forms.TextBox();
            this._tbNewPassword = new System.Windows.Forms.TextBox();
            this._tbOldPassword = new System.Windows.Forms.TextBox();
            this._btnRemovePassword = new System.Windows.Forms.Button();
            this._btnForgotPassword = new System.Windows.Forms.Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _lblMessage
            // 
            resources.ApplyResources(this._lblMessage, "_lblMessage");
            this._lblMessage.Name = "_lblMessage";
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
            // 
            // _lblWarning
            // 
            resources.ApplyResources(this._lblWarning, "_lblWarning");
            this._lblWarning.Name = "_lblWarning";
            // 
            // _lblOldPassword
            // 
            resources.ApplyResources(this._lblOldPassword, "_lblOldPassword");
            this._lblOldPassword.Name = "_lblOldPassword";
            // 
            // _lblConfirmNewPassword
            // 
            resources.ApplyResources(this._lblConfirmNewPassword, "_lblConfirmNewPassword");
            this._lblConfirmNewPassword.Name = "_lblConfirmNewPassword";
            // 
            // _lblNewPassword
            // 
            resources.ApplyResources(this._lblNewPassword, "_lblNewPassword");
            this._lblNewPassword.Name = "_lblNewPassword";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this._tbConfirmNewPassword, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this._tbNewPassword, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this._tbOldPassword, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this._lblOldPassword, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._lblConfirmNewPassword, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this._lblNewPassword, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _tbConfirmNewPassword
            // 
            resources.ApplyResources(this._tbConfirmNewPassword, "_tbConfirmNewPassword");
            this._tbConfirmNewPassword.Name = "_tbConfirmNewPassword";
            this._tbConfirmNewPassword.UseSystemPasswordChar = true;
            // 
            // _tbNewPassword
            // 
            resources.ApplyResources(this._tbNewPassword, "_tbNewPassword");
            this._tbNewPassword.Name = "_tbNewPassword";
            this._tbNewPassword.UseSystemPasswordChar = true;
            // 
            // _tbOldPassword
            // 
            resources.ApplyResources(this._tbOldPassword, "_tbOldPassword");
            this._tbOldPassword.Name = "_tbOldPassword";
            this._tbOldPassword.UseSystemPasswordChar = true;
            // 
            // _btnRemovePassword
            // 
            resources.ApplyResources(this._btnRemovePassword, "_btnRemovePassword");
            this._btnRemovePassword.Name = "_btnRemovePassword";
            this._btnRemovePassword.UseVisualStyleBackColor = true;
            this._btnRemovePassword.Click += new System.EventHandler(this._btnRemovePassword_Click);
            // 
            // _btnForgotPassword
            // 
            resources.ApplyResources(this._btnForgotPassword, "_btnForgotPassword");
            this._btnForgotPassword.Name = "_btnForgotPassword";
            this._btnForgotPassword.UseVisualStyleBackColor = true;
            this._btnForgotPassword.Click += new System.EventHandler(this._btnForgotPassword_Click);
            // 
            // ChangePassword
            // 
            this.AcceptButton = this._btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._btnCancel;
            this.Controls.Add(this._btnForgotPassword);
            this.Controls.Add(this._btnRemovePassword);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this._lblWarning);
            this.Controls.Add(this._btnCancel);
            this.Controls.Add(this._btnOK);
            this.Controls.Add(this._lblMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChangePassword";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.ChangePassword_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        public System.Windows.Forms.Label _lblMessage;
        private System.Windows.Forms.Button _btnOK;
        private System.Windows.Forms.Button _btnCancel;
        public System.Windows.Forms.Label _lblWarning;
        private System.Windows.Forms.Label _lblOldPassword;
        private System.Windows.Forms.Label _lblConfirmNewPassword;
        private System.Windows.Forms.Label _lblNewPassword;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TextBox _tbConfirmNewPassword;
        private System.Windows.Forms.TextBox _tbNewPassword;
        private System.Windows.Forms.TextBox _tbOldPassword;
        private System.Windows.Forms.Button _btnRemovePassword;
        public System.Windows.Forms.Button _btnForgotPassword;
    }
}
