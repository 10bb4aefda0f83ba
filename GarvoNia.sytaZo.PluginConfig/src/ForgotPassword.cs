/*
 * A modal dialog that accepts a numeric unlock code derived from the serial number. OK sets
 * DialogResult to OK on a match; otherwise it shows a warning and sets Cancel.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using GarvoNia.Common;
using GarvoNia.Common.Util;
using GarvoNia.Chassis;

namespace GarvoNia.sytaZo.PluginConfig
{
	public class ForgotPassword : Form
	{
		private System.ComponentModel.IContainer components;
		private Label label1;
		private Button _btnCancel;
		private Button _btnOK;
		private Label label2;
		private TextBox _tbUnlockCode;
		private uint _serialNumber;

		public ForgotPassword(uint serialNumber)
		{
			_serialNumber = serialNumber;
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			if (components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ForgotPassword));
			this.label1 = new System.Windows.Forms.Label();
			this._btnCancel = new System.Windows.Forms.Button();
			this._btnOK = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this._tbUnlockCode = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// _btnCancel
			// 
			this._btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this._btnCancel, "_btnCancel");
			this._btnCancel.Name = "_btnCancel";
			this._btnCancel.UseVisualStyleBackColor = true;
			// 
			// _btnOK
			// 
			resources.ApplyResources(this._btnOK, "_btnOK");
			this._btnOK.Name = "_btnOK";
			this._btnOK.UseVisualStyleBackColor = true;
			this._btnOK.Click += new System.EventHandler(this._btnOK_Click);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// _tbUnlockCode
			// 
			resources.ApplyResources(this._tbUnlockCode, "_tbUnlockCode");
			this._tbUnlockCode.Name = "_tbUnlockCode";
			// 
			// ForgotPassword
			// 
			this.AcceptButton = this._btnOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._btnCancel;
			this.Controls.Add(this._tbUnlockCode);
			this.Controls.Add(this.label2);
			this.Controls.Add(this._btnOK);
			this.Controls.Add(this._btnCancel);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ForgotPassword";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void _btnOK_Click(object sender, EventArgs e)
		{
			// The expected code is reproducible from the serial: seed with it, discard serial %
			// 100 values, then Next(9999) gives 0–9998. For example, serial 1234 discards 34
			// values first.
			Random random = new Random((int)_serialNumber);
			for (int skip = 0; skip < _serialNumber % 100; skip++)
			{
				random.Next();
			}
			int expectedCode = random.Next(9999);

			try
			{
				int enteredCode = Convert.ToInt32(_tbUnlockCode.Text);
				if (enteredCode != expectedCode)
				{
					// A mismatch reuses the FormatException path, so wrong codes and non-numeric
					// text get the same message.
					throw new FormatException();
				}
				DialogResult = DialogResult.OK;
			}
			catch (FormatException)
			{
				_tbUnlockCode.Focus();
				CrystalMessageBox.Show("Invalid unlock code.", "CrystalControl", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				DialogResult = DialogResult.Cancel;
			}
		}
	}
}
