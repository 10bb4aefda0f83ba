/*
 * Shows a dialog whose checklist holds the chassis' screens in order. The constructor builds the
 * starting order from the chassis and checks the enabled screens. Up and Down move the selected
 * item, and any move or check change renumbers the list. Restore Defaults refills the list from
 * the chassis, but only after the user confirms. The form never writes to the chassis itself;
 * after OK the caller reads EnabledScreens and ScreenOrder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GarvoNia.Chassis;
using GarvoNia.Common.Util;
using GarvoNia.sytaZo.PluginConfig.Properties;

namespace GarvoNia.sytaZo.PluginConfig.Config.sytaZo
{
    /// <summary>
    /// Chooses which of the chassis' screens the unit shows and in what order. The first checked
    /// screen is the home screen.
    /// </summary>
    public class ConfigScreensForm : Form
    {
        /// <summary>
        /// The names of the screens, by ScreenID.
        /// </summary>
        private static readonly string[] kScreenNames = { "Upper", "Lower", "Upper and Lower", "Differential", "Average", "BARO" };

        private ChassissytaZo _chassis;
        private sytaZoScreenListView _listScreens;
        private Button _btnUp;
        private Button _btnDown;
        private Button _btnRestoreDefaults;
        private Button _btnOK;
        private Button _btnCancel;

        public ConfigScreensForm(ChassissytaZo chassis)
        {
            _chassis = chassis;
            InitializeComponent();

            // The chassis' order first, then any available screen the order leaves out.
            List<ChassissytaZo.ScreenID> available = _chassis.AvailableScreenList;
            // FindAll keeps the chassis order and drops screens that are no longer available. For
            // example, order [Lower, BARO, Upper] with available [Upper, Lower, Average] gives
            // [Lower, Upper], and the next line appends Average.
            List<ChassissytaZo.ScreenID> screens = _chassis.ScreenOrder.FindAll(id => available.Contains(id));
            screens.AddRange(available.FindAll(id => !screens.Contains(id)));
            FillList(screens, _chassis.ScreensEnabled);
        }

        /// <summary>
        /// The checked screens, in the order shown.
        /// </summary>
        public List<ChassissytaZo.ScreenID> EnabledScreens
        {
            get
            {
                List<ChassissytaZo.ScreenID> screens = new List<ChassissytaZo.ScreenID>();
                // Items are read in display order, so the first checked screen found here is the
                // home screen.
                foreach (sytaZoScreenListItem item in _listScreens.Items)
                {
                    if (item.Checked)
                        screens.Add(item.ScreenID);
                }
                return screens;
            }
        }

        /// <summary>
        /// Every screen, in the order shown.
        /// </summary>
        public List<ChassissytaZo.ScreenID> ScreenOrder
        {
            // Unchecked screens are included, so the full order survives even when a screen is
            // disabled.
            get { return _listScreens.Items.ConvertAll(item => item.ScreenID); }
        }

        private void FillList(List<ChassissytaZo.ScreenID> screens, List<ChassissytaZo.ScreenID> enabled)
        {
            // The list is emptied first so that a refill, as in Restore Defaults, replaces the
            // items instead of adding to them.
            _listScreens.Clear();
            foreach (ChassissytaZo.ScreenID id in screens)
            {
                // The cast id indexes kScreenNames directly, so an id outside 0 to 5 throws
                // IndexOutOfRangeException.
                _listScreens.Add(new sytaZoScreenListItem(id, kScreenNames[(int)id], Resources.Blank_48, enabled.Contains(id)));
            }
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this._listScreens = new sytaZoScreenListView();
            this._btnUp = new Button();
            this._btnDown = new Button();
            this._btnRestoreDefaults = new Button();
            this._btnOK = new Button();
            this._btnCancel = new Button();
            this.SuspendLayout();
            // 
            // _listScreens
            // 
            this._listScreens.Location = new Point(12, 12);
            this._listScreens.Name = "_listScreens";
            this._listScreens.Size = new Size(372, 330);
            this._listScreens.CheckStateChanged += new EventHandler(this._listScreens_CheckStateChanged);
            // 
            // _btnUp
            // 
            this._btnUp.Image = Resources.UP_icon;
            this._btnUp.Location = new Point(396, 12);
            this._btnUp.Name = "_btnUp";
            this._btnUp.Size = new Size(64, 64);
            this._btnUp.Text = "Up";
            this._btnUp.TextImageRelation = TextImageRelation.ImageAboveText;
            this._btnUp.UseVisualStyleBackColor = true;
            this._btnUp.Click += new EventHandler(this._btnUp_Click);
            // 
            // _btnDown
            // 
            this._btnDown.Image = Resources.DOWN_icon;
            this._btnDown.Location = new Point(396, 82);
            this._btnDown.Name = "_btnDown";
            this._btnDown.Size = new Size(64, 64);
            this._btnDown.Text = "Down";
            this._btnDown.TextImageRelation = TextImageRelation.ImageAboveText;
            this._btnDown.UseVisualStyleBackColor = true;
            this._btnDown.Click += new EventHandler(this._btnDown_Click);
            // 
            // _btnRestoreDefaults
            // 
            this._btnRestoreDefaults.Location = new Point(12, 354);
            this._btnRestoreDefaults.Name = "_btnRestoreDefaults";
            this._btnRestoreDefaults.Size = new Size(120, 23);
            this._btnRestoreDefaults.Text = Resources.StrRestoreDefaults;
            this._btnRestoreDefaults.UseVisualStyleBackColor = true;
            this._btnRestoreDefaults.Click += new EventHandler(this._btnRestoreDefaults_Click);
            // 
            // _btnOK
            // 
            this._btnOK.DialogResult = DialogResult.OK;
            this._btnOK.Location = new Point(304, 354);
            this._btnOK.Name = "_btnOK";
            this._btnOK.Size = new Size(75, 23);
            this._btnOK.Text = "OK";
            this._btnOK.UseVisualStyleBackColor = true;
            // 
            // _btnCancel
            // 
            this._btnCancel.DialogResult = DialogResult.Cancel;
            this._btnCancel.Location = new Point(385, 354);
            this._btnCancel.Name = "_btnCancel";
            this._btnCancel.Size = new Size(75, 23);
            this._btnCancel.Text = "Cancel";
            this._btnCancel.UseVisualStyleBackColor = true;
            // 
            // ConfigScreensForm
            // 
            this.AcceptButton = this._btnOK;
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this._btnCancel;
            this.ClientSize = new Size(472, 389);
            this.Controls.Add(this._listScreens);
            this.Controls.Add(this._btnUp);
            this.Controls.Add(this._btnDown);
            this.Controls.Add(this._btnRestoreDefaults);
            this.Controls.Add(this._btnOK);
            this.Controls.Add(this._btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigScreensForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Available Screens";
            this.ResumeLayout(false);
        }

        #endregion

        private void _listScreens_CheckStateChanged(object sender, EventArgs e)
        {
            // The home screen is the first checked one, so it may move with any check.
            _listScreens.SetScreenNumbers();
        }

        private void _btnUp_Click(object sender, EventArgs e)
        {
            sytaZoScreenListItem item = _listScreens.SelectedItem;
            // Nothing happens when no item is selected or the item is already at the top.
            if (item != null && item.CanMoveUp)
            {
                item.MoveUp();
                // Renumbering follows every move, because moving a checked screen above another
                // can change which screen is home.
                _listScreens.SetScreenNumbers();
            }
        }

        private void _btnDown_Click(object sender, EventArgs e)
        {
            sytaZoScreenListItem item = _listScreens.SelectedItem;
            if (item != null && item.CanMoveDown)
            {
                item.MoveDown();
                _listScreens.SetScreenNumbers();
            }
        }

        private void _btnRestoreDefaults_Click(object sender, EventArgs e)
        {
            if (CrystalMessageBox.Show(Resources.StrResetDefaultsMsg, Resources.StrRestoreDefaults, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // The same list is passed as both the order and the enabled set, so every
                // available screen comes back checked, in the chassis' available order.
                FillList(_chassis.AvailableScreenList, _chassis.AvailableScreenList);
            }
        }
    }
}
