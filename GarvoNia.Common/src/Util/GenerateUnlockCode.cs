using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GarvoNia.Common.Util {
    public class GenerateUnlockCode : Form {
        private IContainer components;
        private Label label1;
        private Button _btnClose;
        private Label label2;
        private TextBox _tbSerialNumber;
        private TextBox _tbUnlockCode;
        private Label label4;
        private Button _btnCopyToClipboard;

        public GenerateUnlockCode() {
            InitializeComponent();
        }

        private void _tbSerialNumber_TextChanged(object sender, EventArgs e) {
            if(_tbSerialNumber.Text.Trim().Length == 6) {
                int experimentNumber;
                if(!int.TryParse(_tbSerialNumber.Text.Trim(), out experimentNumber))
                    return;
                Random randomNumberGenerator = new Random(experimentNumber);
                for(int i = 0; i < experimentNumber % 100; i++)
                    randomNumberGenerator.Next();
                _tbUnlockCode.Text = randomNumberGenerator.Next(9999).ToString("D4");
            }
        }

        private void _tbUnlockCode_TextChanged(object sender, EventArgs e) {
            _btnCopyToClipboard.Enabled = _tbUnlockCode.Text.Length > 0;
        }

        private void _btnCopyToClipboard_Click(object sender, EventArgs e) {
            Clipboard.SetData(DataFormats.Text, _tbUnlockCode.Text);
        }

        protected override void Dispose(bool disposing) {
            if(disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(GenerateUnlockCode));
            label1 = new Label();
            _btnClose = new Button();
            label2 = new Label();
            _tbSerialNumber = new TextBox();
            _tbUnlockCode = new TextBox();
            label4 = new Label();
            _btnCopyToClipboard = new Button();
            SuspendLayout();

            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";

            _btnClose.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(_btnClose, "_btnClose");
            _btnClose.Name = "_btnClose";
            _btnClose.UseVisualStyleBackColor = true;

            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";

            resources.ApplyResources(_tbSerialNumber, "_tbSerialNumber");
            _tbSerialNumber.Name = "_tbSerialNumber";
            _tbSerialNumber.TextChanged += new EventHandler(_tbSerialNumber_TextChanged);

            resources.ApplyResources(_tbUnlockCode, "_tbUnlockCode");
            _tbUnlockCode.Name = "_tbUnlockCode";
            _tbUnlockCode.ReadOnly = true;
            _tbUnlockCode.TextChanged += new EventHandler(_tbUnlockCode_TextChanged);

            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";

            resources.ApplyResources(_btnCopyToClipboard, "_btnCopyToClipboard");
            _btnCopyToClipboard.Name = "_btnCopyToClipboard";
            _btnCopyToClipboard.UseVisualStyleBackColor = true;
            _btnCopyToClipboard.Click += new EventHandler(_btnCopyToClipboard_Click);

            AcceptButton = _btnClose;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = _btnClose;
            Controls.Add(_btnCopyToClipboard);
            Controls.Add(_tbUnlockCode);
            Controls.Add(label4);
            Controls.Add(_tbSerialNumber);
            Controls.Add(label2);
            Controls.Add(_btnClose);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "GenerateUnlockCode";
            ShowIcon = false;
            ShowInTaskbar = false;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
