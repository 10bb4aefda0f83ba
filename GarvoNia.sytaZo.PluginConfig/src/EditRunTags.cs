/*
 * Dialog with one text box for each of the ten predefined run tags. The caller writes into the
 * RunTags array before showing the dialog, and Load copies the array into the boxes. OK copies the
 * boxes back into the array and sets DialogResult to OK. Cancel leaves the array as it was.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GarvoNia.sytaZo.PluginConfig
{
    /// <summary>
    /// Edits the predefined run tags the unit offers when it starts recording. The caller fills
    /// RunTags before showing the dialog and reads it back after OK.
    /// </summary>
    public class EditRunTags : Form
    {
        /// <summary>
        /// The number of predefined run tags a unit holds.
        /// </summary>
        private const int kNumRunTags = 10;

        /// <summary>
        /// The length is fixed at kNumRunTags, and RunTags has no setter, so callers fill this
        /// array in place. A null entry shows as an empty box.
        /// </summary>
        private string[] _runTags = new string[kNumRunTags];
        private TextBox[] _tbRunTags = new TextBox[kNumRunTags];
        private Button _btnOK;
        private Button _btnCancel;

        public EditRunTags()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The tags shown, one per box; OK stores the boxes' text in it.
        /// </summary>
        public string[] RunTags
        {
            get { return _runTags; }
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            TableLayoutPanel tableLayoutPanel1 = new TableLayoutPanel();
            this._btnOK = new Button();
            this._btnCancel = new Button();
            tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.AutoSize = true;
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.Location = new Point(12, 12);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = kNumRunTags;
            for (int i = 0; i < kNumRunTags; i++)
            {
                Label label = new Label();
                label.Anchor = AnchorStyles.Left;
                label.AutoSize = true;
                label.Text = String.Format("Tag {0}:", i + 1);
                this._tbRunTags[i] = new TextBox();
                this._tbRunTags[i].Name = "_tbRunTag" + (i + 1);
                this._tbRunTags[i].Size = new Size(200, 20);
                tableLayoutPanel1.Controls.Add(label, 0, i);
                tableLayoutPanel1.Controls.Add(this._tbRunTags[i], 1, i);
            }
            // 
            // _btnOK
            // 
            this._btnOK.Location = new Point(104, 300);
            this._btnOK.Name = "_btnOK";
            this._btnOK.Size = new Size(75, 23);
            this._btnOK.Text = "OK";
            this._btnOK.UseVisualStyleBackColor = true;
            this._btnOK.Click += new System.EventHandler(this._btnOK_Click);
            // 
            // _btnCancel
            // 
            this._btnCancel.DialogResult = DialogResult.Cancel;
            this._btnCancel.Location = new Point(185, 300);
            this._btnCancel.Name = "_btnCancel";
            this._btnCancel.Size = new Size(75, 23);
            this._btnCancel.Text = "Cancel";
            this._btnCancel.UseVisualStyleBackColor = true;
            // 
            // EditRunTags
            // 
            this.AcceptButton = this._btnOK;
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this._btnCancel;
            this.ClientSize = new Size(284, 335);
            this.Controls.Add(tableLayoutPanel1);
            this.Controls.Add(this._btnOK);
            this.Controls.Add(this._btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditRunTags";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Predefined Run Tags";
            this.Load += new System.EventHandler(this.EditRunTags_Load);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private void EditRunTags_Load(object sender, EventArgs e)
        {
            for (int i = 0; i < kNumRunTags; i++)
            {
                _tbRunTags[i].Text = _runTags[i];
            }
        }

        private void _btnOK_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < kNumRunTags; i++)
            {
                // After OK every entry holds the box's text, so none is null.
                _runTags[i] = _tbRunTags[i].Text;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
