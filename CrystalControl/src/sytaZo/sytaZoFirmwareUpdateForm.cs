/*
 * Lets the user pick firmware for a chassis and its upper, lower and BARO modules, queues each
 * choice on the chassis object, and shows progress while the update runs. The constructor turns
 * off chassis monitoring, starts a 750 ms ping timer and subscribes to settings, firmware-manager
 * and chassis progress events; FormClosing stops the timer and removes those subscriptions. Load
 * and UpdateUI fill the four panels. UpdateModulePanel and UpdatePanelBackColor find each panel's
 * child controls by their Tag string through GetPanelControl, and each panel's own Tag holds the
 * chassis or module object it stands for. Ticking a box or choosing a combo entry calls
 * AddFirmware or RemoveFirmware on the chassis, and progress events are marshalled onto the UI
 * thread with Invoke before they move bars that each run from 0 to 1000.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Threading;
using GarvoNia.Chassis;
using GarvoNia.Chassis.Common;
using GarvoNia.Chassis.Common.Util;
using GarvoNia.CrystalControl;
using GarvoNia.CrystalControl.Properties;

namespace GarvoNia.sytaZo
{
    public partial class sytaZoFirmwareUpdateForm : Form
    {
        /// <summary>
        /// Signature of FirmwareManager_FirmwareChanged, so that handler can re-invoke itself on
        /// the UI thread.
        /// </summary>
        private delegate void FirmwareUpdateChanged(object sender, FirmwareManager.FirmwareEventArgs e);
        /// <summary>
        /// Signature of _chassis_FirmwareUpdateProgress, used the same way to marshal progress
        /// events onto the UI thread.
        /// </summary>
        private delegate void FirmwareUpdateProgress(GarvoNia.Common.FirmwareUpdateEventArgs e);

        /// <summary>
        /// Cached copy of Settings.Default.AllowAllFirmwareUpdates. Default_PropertyChanged
        /// compares against it so the panels are rebuilt only when the value really changes, and it
        /// decides whether a firmware combo box may be shown.
        /// </summary>
        private bool _AllowAllFirmwareUpdates;
        /// <summary>
        /// Set to null in FormClosing; Default_PropertyChanged and the Validating handler check for
        /// null before using it.
        /// </summary>
        private Chassis.ChassissytaZo _chassis;
        private MainWindow _mainWindow;
        /// <summary>
        /// WPF dispatcher timer that pings the chassis every 750 ms while no update is running;
        /// Tick, Rebooting, Starting and UpdateComplete all stop it.
        /// </summary>
        private DispatcherTimer _timerChassisPing;
        /// <summary>
        /// Created on the first cross-thread FirmwareChanged call and reused on later calls.
        /// </summary>
        private FirmwareUpdateChanged _firmwareUpdateDelegate;
        /// <summary>
        /// Created on the first cross-thread progress event and reused on later calls.
        /// </summary>
        private FirmwareUpdateProgress _firmwareUpdateProgressDelegate;

        /// <summary>
        /// Takes the chassis to be updated; every AddFirmware and RemoveFirmware call in the form
        /// goes to this object.
        /// </summary>
        public sytaZoFirmwareUpdateForm(ChassissytaZo chassis)
        {
            _chassis = chassis;
            // Chassis monitoring is switched off for as long as the form exists; the form's own
            // ping timer runs in its place.
            _chassis.MonitorChassis = false;

            // Subscribed before InitializeComponent, so the cleanup handler is attached even
            // though the designer code wires only Load, SizeChanged and Validating.
            this.FormClosing += new FormClosingEventHandler(sytaZoFirmwareUpdateForm_FormClosing);

            this.InitializeComponent();

            // The timer is enabled here in the constructor, so pings can start before the form is
            // shown.
            _timerChassisPing = new DispatcherTimer();
            _timerChassisPing.Interval = TimeSpan.FromMilliseconds(750);
            _timerChassisPing.Tick += new EventHandler(_timerChassisPing_Tick);
            _timerChassisPing.IsEnabled = true;

            // The WPF application's main window is cast with 'as' and then used straight away to
            // reach its FirmwareManager.
            _mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
            Settings.Default.PropertyChanged += this.Default_PropertyChanged;
            _mainWindow.FirmwareManager.FirmwareChanged += new FirmwareManager.FirmwareEventHandler(FirmwareManager_FirmwareChanged);
            _chassis.FirmwareUpdateProgress += new GarvoNia.Common.FirmwareUpdateEventHandler(_chassis_FirmwareUpdateProgress);

            try
            {
                // Each panel's Tag holds the object it stands for. UpdatePanelBackColor reads it
                // back to tell a chassis panel from a module panel, and a null Tag leaves the
                // panel with an Unknown product ID.
                _panelChassis.Tag = _chassis;
                _panelUpper.Tag = _chassis.GetModule(GarvoNia.Modules.sytaZoModules.ModulesytaZo.ModulePosition.Upper);
                _panelLower.Tag = _chassis.GetModule(GarvoNia.Modules.sytaZoModules.ModulesytaZo.ModulePosition.Lower);
                // GetModule returns null for an empty position, and that null is what the check
                // below uses to hide the BARO panel.
                _panelBARO.Tag = _chassis.GetModule(GarvoNia.Modules.sytaZoModules.ModulesytaZo.ModulePosition.Baro);

                // if BARO cartridge isnt present, then dont show it on this updater
                if (_panelBARO.Tag == null)
                {
                    // Hidden at the panel level, so _ckBARO reports Visible false as well; Load
                    // and the Starting branch rely on that to skip BARO.
                    _panelBARO.Visible = false;
                }
            }
            catch (NullReferenceException) { }
            catch (Exception) { }
        }

        /// <summary>
        /// Stops the timer first so no Tick can call Ping after _chassis is cleared below. Removing
        /// a new delegate instance works because delegates compare equal by target and method.
        /// </summary>
        private void sytaZoFirmwareUpdateForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            _timerChassisPing.IsEnabled = false;

            Settings.Default.PropertyChanged -= this.Default_PropertyChanged;
            _mainWindow.FirmwareManager.FirmwareChanged -= new FirmwareManager.FirmwareEventHandler(FirmwareManager_FirmwareChanged);
            _chassis.FirmwareUpdateProgress -= new GarvoNia.Common.FirmwareUpdateEventHandler(_chassis_FirmwareUpdateProgress);
            // Nulling the chassis makes Default_PropertyChanged ignore later settings changes and
            // stops Validating from cancelling.
            _chassis = null;

        }

        /// <summary>
        /// Reacts only to the AllowAllFirmwareUpdates setting. It does nothing while the chassis is
        /// in ConnectedUpdating, so the panels are not rebuilt during a flash.
        /// </summary>
        private void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (null != _chassis && ChassisBase.ChassisState.ConnectedUpdating != _chassis.State)
            {
                switch (e.PropertyName)
                {
                    case "AllowAllFirmwareUpdates":
                        // Guards against PropertyChanged firing with an unchanged value; without
                        // it each notification would clear the combo boxes and rebuild every
                        // panel.
                        if (_AllowAllFirmwareUpdates != Settings.Default.AllowAllFirmwareUpdates)
                        {
                            _AllowAllFirmwareUpdates = Settings.Default.AllowAllFirmwareUpdates;
                            this.UpdateUI();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Caches the setting, fills the instruction text, builds the panels, and then runs the
        /// checkbox handler once for each visible box.
        /// </summary>
        private void FirmwareUpdateForm_Load(object sender, EventArgs e)
        {
            _AllowAllFirmwareUpdates = Settings.Default.AllowAllFirmwareUpdates;
            // FirmwareUpdateInstructionsFormat is a resource format string, and "Update Gauge"
            // fills its {0} placeholder.
            _lblInstructions.Text = string.Format(GarvoNia.CrystalControl.Properties.Resources.FirmwareUpdateInstructionsFormat, "Update Gauge");

            _progressChassis.Visible = false;
            _progressUpper.Visible = false;
            _progressLower.Visible = false;
            _progressTotal.Visible = false;

            // UpdateUI sets Checked, but CheckedChanged fires only when the value changes. The
            // explicit calls below make every visible box apply its colour, combo state and
            // Add/RemoveFirmware queue entry even when Checked did not change.
            UpdateUI();
            if (_ckChassis.Visible) _ckCheckedChanged(_ckChassis, null);
            if (_ckUpper.Visible) _ckCheckedChanged(_ckUpper, null);
            if (_ckLower.Visible) _ckCheckedChanged(_ckLower, null);
            if (_ckBARO.Visible) _ckCheckedChanged(_ckBARO, null);
        }

        /// <summary>
        /// Rebuilds the chassis panel from the live chassis and firmware list, then calls
        /// UpdateModulePanel for the upper, lower and BARO positions. It runs at Load, when the
        /// setting changes, and on the Updated and UpdateFailed firmware events.
        /// </summary>
        private void UpdateUI()
        {
            _pbChassis.Image = _chassis.Image;

            string chassisLabel = "sytaZo";
            // Model codes other than "NV" and "NL" keep the default "sytaZo" label.
            switch (_chassis.Model)
            {
                case "NV":
                    chassisLabel = "sytaZo";
                    break;
                case "NL":
                    chassisLabel = "sytaZo Lab Reference";
                    break;
            }
            _lblChassisDescription.Text = string.Format("Chassis:\n{0}\nSN:{1}\n{2}", chassisLabel, _chassis.SerialNumber, _chassis.FirmwareVersion);

            // The list is fetched fresh by product ID each time, so a rebuild picks up files the
            // firmware manager has added or removed.
            _cbChassis.Items.Clear();
            ReadOnlyCollection<FirmwareManager.FirmwareFileInfo> firmwareList = _mainWindow.FirmwareManager.GetFirmwareList(_chassis.ProductID);

            // The combo box appears only when there is a real choice and the setting allows it;
            // otherwise the bordered label shows the single entry. Example: three files with the
            // setting off gives a hidden combo and a visible label.
            _cbChassis.Visible = firmwareList.Count > 1 && _AllowAllFirmwareUpdates;
            _lblChassisAvailable.Visible = false == _cbChassis.Visible;

            // With no firmware the panel gets a placeholder "None" entry and is disabled. The box
            // is then set again from UpdateAvailable below.
            if (0 == firmwareList.Count)
            {
                _cbChassis.Items.Add("None");
                _cbChassis.SelectedIndex = 0;
                _ckChassis.Checked = false;
                _panelChassis.Enabled = false;
            }
            else
            {
                // Walks the list from the last entry to the first, so the last entry becomes index
                // 0 and is preselected. Example: [A, B, C] gives C, B, A when all updates are
                // allowed; otherwise the break leaves only C.
                for (int i = firmwareList.Count - 1; i >= 0; i--)
                {
                    // Module number 0 is written onto the list's own entries here, while
                    // UpdateModulePanel stamps copies instead.
                    firmwareList[i].ModuleNumber = 0;
                    _cbChassis.Items.Add(firmwareList[i]);

                    if (false == Settings.Default.AllowAllFirmwareUpdates)
                    {
                        break;
                    }
                }
                // Setting the index raises SelectedIndexChanged, but
                // _cbFirmware_SelectedIndexChanged acts only when the combo is enabled, which
                // happens only while the chassis box is ticked.
                _cbChassis.SelectedIndex = 0;
            }
            // Pre-ticks the chassis when the firmware manager reports a newer version for this
            // product and installed major/minor. A change here raises CheckedChanged, which queues
            // or removes the chassis entry.
            _ckChassis.Checked = _mainWindow.FirmwareManager.UpdateAvailable(_chassis.ProductID, _chassis.FirmwareVersionMajor, _chassis.FirmwareVersionMinor);

            this.UpdateModulePanel(_chassis.GetModule(GarvoNia.Modules.sytaZoModules.ModulesytaZo.ModulePosition.Upper), _panelUpper);
            this.UpdateModulePanel(_chassis.GetModule(GarvoNia.Modules.sytaZoModules.ModulesytaZo.ModulePosition.Lower), _panelLower);
            this.UpdateModulePanel(_chassis.GetModule(GarvoNia.Modules.sytaZoModules.ModulesytaZo.ModulePosition.Baro), _panelBARO);
        }

        /// <summary>
        /// Fills one module panel. It finds the panel's checkbox, combo, available label, picture,
        /// description and status controls by Tag through GetPanelControl; any failure, such as a
        /// control not being found, is swallowed and leaves the panel part-filled.
        /// </summary>
        private void UpdateModulePanel(GarvoNia.Modules.sytaZoModules.ModulesytaZo module, Panel panel)
        {
            try
            {
                CheckBox ck = (CheckBox)GetPanelControl(panel, "checkbox", typeof(CheckBox));
                ComboBox cb = (ComboBox)GetPanelControl(panel, "firmware", typeof(ComboBox));
                // The combo and the available label share the tag "firmware", so the type argument
                // is what tells them apart.
                Label lblAvail = (Label)GetPanelControl(panel, "firmware", typeof(Label));
                PictureBox pb = (PictureBox)GetPanelControl(panel, "picture", typeof(PictureBox));
                Label lblDesc = (Label)GetPanelControl(panel, "description", typeof(Label));
                Label lblStatus = (Label)GetPanelControl(panel, "status", typeof(Label));

                // Stays "Unknown" when the module is null because the switch runs only for a
                // present module, so an empty slot reads "Unknown" followed by "Empty".
                string sMod = "Unknown";
                if (null != module)
                {
                    switch (module.Position)
                    {
                        case GarvoNia.Modules.sytaZoModules.ModulesytaZo.ModulePosition.Upper:
                            sMod = "Upper Module:";
                            break;
                        case GarvoNia.Modules.sytaZoModules.ModulesytaZo.ModulePosition.Lower:
                            sMod = "Lower Module:";
                            break;
                        case GarvoNia.Modules.sytaZoModules.ModulesytaZo.ModulePosition.Baro:
                            sMod = "";
                            break;
                    }

                    pb.Image = module.Image;
                    // Modules of type Empty show only position and model, with no serial number or
                    // firmware line.
                    if (GarvoNia.Modules.Module.ModuleTypes.Empty != module.Type)
                    {
                        lblDesc.Text = string.Format("{0}\n{1}\nSN: {2}\n{3}", sMod, module.Model, module.SerialNumber, module.FirmwareVersion);
                    }
                    else
                    {
                        lblDesc.Text = string.Format("{0}\n{1}", sMod, module.Model);
                    }

                    cb.Items.Clear();
                    ReadOnlyCollection<FirmwareManager.FirmwareFileInfo> firmwareList = _mainWindow.FirmwareManager.GetFirmwareList(module.ProductID);
                    // Same rule as the chassis panel: the combo is shown only with more than one
                    // file and the setting on.
                    cb.Visible = firmwareList.Count > 1 && _AllowAllFirmwareUpdates;
                    lblAvail.Visible = false == cb.Visible;

                    if (0 == firmwareList.Count)
                    {
                        cb.Items.Add("None");
                        cb.SelectedIndex = 0;
                        panel.Enabled = false;
                    }
                    else
                    {
                        // Same reverse walk as UpdateUI, so the last list entry comes first and
                        // only it is offered when all updates are not allowed.
                        for (int i = firmwareList.Count - 1; i >= 0; i--)
                        {
                            // Works on a copy so the slot and serial number written for this
                            // module do not change the list entries used for other panels; these
                            // fields tell AddFirmware which module the file is for.
                            FirmwareManager.FirmwareFileInfo firmware = new FirmwareManager.FirmwareFileInfo(firmwareList[i]);
                            firmware.ModuleNumber = module.SlotNumber;
                            firmware.ModuleSerialNumber = module.SerialNumber;

                            cb.Items.Add(firmware);

                            if (false == Settings.Default.AllowAllFirmwareUpdates)
                            {
                                break;
                            }
                        }
                        cb.SelectedIndex = 0;
                    }

                    // Pre-ticks the module when an update is available, raising CheckedChanged if
                    // the value changes.
                    ck.Checked = _mainWindow.FirmwareManager.UpdateAvailable(module.ProductID, module.FirmwareVersionMajor, module.FirmwareVersionMinor);
                }
                else
                {
                    // With no module in the slot the box is unticked, disabled and hidden, so
                    // click handlers, Check All and the Starting branch leave it alone.
                    pb.Image = null;
                    lblDesc.Text = string.Format("{0}\nEmpty", sMod);
                    ck.Checked = false;
                    ck.Enabled = false;
                    ck.Visible = false;
             
                    lblStatus.Visible = false;
                    cb.Enabled = false;

                }
            }
            catch (NullReferenceException) { }
            catch (Exception) { }
        }

        /// <summary>
        /// Shared CheckedChanged handler for all four boxes; Load also calls it with a null
        /// EventArgs, which it never reads. It picks the panel's combo, status label and position
        /// from which box sent the event.
        /// </summary>
        private void _ckCheckedChanged(object sender, EventArgs e)
        {
            if (sender is CheckBox)
            {
                CheckBox ck = (CheckBox)sender;
                if (ck.Checked)
                {
                    // Provisional colour only; the UpdatePanelBackColor call below sets the final
                    // colour from the downgrade and update checks.
                    ck.Parent.BackColor = SystemColors.GradientActiveCaption;
                }
                else
                {
                    ck.Parent.BackColor = this.BackColor;
                }

                // Each branch follows the same order: enable the combo only while ticked, recolour
                // the panel, then queue the selected file or remove this position's queued file.
                if (ck == _ckChassis)
                {
                    _cbChassis.Enabled = ck.Checked;
                    this.UpdatePanelBackColor(_panelChassis, _lblChassisStatus);
                    // A ticked but disabled box (for example after Starting) takes the
                    // RemoveFirmware path rather than queueing.
                    if (ck.Checked && ck.Enabled)
                    {
                        _chassis.AddFirmware((FirmwareManager.FirmwareFileInfo)_cbChassis.SelectedItem);
                    }
                    else
                    {
                        // Firmware is removed by the integer value of the position enum, the same
                        // values the progress handler compares against e.ModuleNumber.
                        _chassis.RemoveFirmware((int)Chassis.ChassissytaZo.ModulePosition.Chassis);
                    }
                }
                else if (ck == _ckUpper)
                {
                    _cbUpper.Enabled = ck.Checked;
                    this.UpdatePanelBackColor(_panelUpper, _lblUpperStatus);
                    if (ck.Checked && ck.Enabled)
                    {
                        _chassis.AddFirmware((FirmwareManager.FirmwareFileInfo)_cbUpper.SelectedItem);
                    }
                    else
                    {
                        _chassis.RemoveFirmware((int)Chassis.ChassissytaZo.ModulePosition.Upper);
                    }
                }
                else if (ck == _ckLower)
                {
                    _cbLower.Enabled = ck.Checked;
                    this.UpdatePanelBackColor(_panelLower, _lblLowerStatus);
                    if (ck.Checked && ck.Enabled)
                    {
                        _chassis.AddFirmware((FirmwareManager.FirmwareFileInfo)_cbLower.SelectedItem);
                    }
                    else
                    {
                        _chassis.RemoveFirmware((int)Chassis.ChassissytaZo.ModulePosition.Lower);
                    }
                }
                else if (ck == _ckBARO)
                {
                    _cbBARO.Enabled = ck.Checked;
                    this.UpdatePanelBackColor(_panelBARO, _lblBAROStatus);
                    if (ck.Checked && ck.Enabled)
                    {
                        _chassis.AddFirmware((FirmwareManager.FirmwareFileInfo)_cbBARO.SelectedItem);
                    }
                    else
                    {
                        _chassis.RemoveFirmware((int)Chassis.ChassissytaZo.ModulePosition.Baro);
                    }
                }


                // Tells WPF to re-query CanExecute for its commands, so anything bound to the
                // queued firmware list can refresh its enabled state.
                System.Windows.Input.CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Makes all four panels the same width: the main panel's width minus the chassis panel's
        /// left offset on both sides. Example: 615 - 3*2 = 609. The height stays as it is.
        /// </summary>
        private void FirmwareUpdateForm_SizeChanged(object sender, EventArgs e)
        {
            _panelChassis.Size = _panelUpper.Size = _panelLower.Size = _panelBARO.Size =
                new Size(_panelMain.Width - _panelChassis.Location.X * 2, _panelChassis.Height);
        }

        /// <summary>
        /// Ticks every enabled box; each change raises CheckedChanged, which queues that panel's
        /// selected file.
        /// </summary>
        private void _btnCheckAll_Click(object sender, EventArgs e)
        {
            if (_ckChassis.Enabled)
            {
                _ckChassis.Checked = true;
            }
            if (_ckUpper.Enabled)
            {
                _ckUpper.Checked = true;
            }
            if (_ckLower.Enabled)
            {
                _ckLower.Checked = true;
            }
            if (_ckBARO.Enabled)
            {
                _ckBARO.Checked = true;
            }
        }

        /// <summary>
        /// Unticks every enabled box; each change raises CheckedChanged, which removes that
        /// position's queued file.
        /// </summary>
        private void _btnCheckNone_Click(object sender, EventArgs e)
        {
            if (_ckChassis.Enabled)
            {
                _ckChassis.Checked = false;
            }
            if (_ckUpper.Enabled)
            {
                _ckUpper.Checked = false;
            }
            if (_ckLower.Enabled)
            {
                _ckLower.Checked = false;
            }
            if (_ckBARO.Enabled)
            {
                _ckBARO.Checked = false;
            }
        }

        /// <summary>
        /// Rebuilds the panels when the firmware manager reports Updated or UpdateFailed; other
        /// event kinds are ignored.
        /// </summary>
        private void FirmwareManager_FirmwareChanged(object sender, FirmwareManager.FirmwareEventArgs e)
        {
            if (this.InvokeRequired)
            {
                if (null == _firmwareUpdateDelegate)
                {
                    _firmwareUpdateDelegate = new FirmwareUpdateChanged(FirmwareManager_FirmwareChanged);
                }
                // Invoke runs this same method synchronously on the UI thread, where the else
                // branch does the work.
                this.Invoke(_firmwareUpdateDelegate, sender, e);
            }
            else
            {
                if (FirmwareManager.FirmwareEventArgs.FirmwareEvent.Updated == e.Event)
                {
                    this.UpdateUI();
                }
                else if (FirmwareManager.FirmwareEventArgs.FirmwareEvent.UpdateFailed == e.Event)
                {
                    this.UpdateUI();
                }
            }
        }

        /// <summary>
        /// Drives the per-item bars, the total bar and the status text from chassis progress
        /// events, and handles the start, reboot, cancel and completion of an update. Calls from
        /// another thread are first sent to the UI thread.
        /// </summary>
        private void _chassis_FirmwareUpdateProgress(GarvoNia.Common.FirmwareUpdateEventArgs e)
        {
            if (this.InvokeRequired)
            {
                if (null == _firmwareUpdateProgressDelegate)
                {
                    _firmwareUpdateProgressDelegate = new FirmwareUpdateProgress(_chassis_FirmwareUpdateProgress);
                }
                this.Invoke(_firmwareUpdateProgressDelegate, e);
            }
            else
            {
                switch (e.State)
                {
                    case GarvoNia.Common.FirmwareUpdateEventArgs.FirmwareUpdateState.UpdateChassis:
                    case GarvoNia.Common.FirmwareUpdateEventArgs.FirmwareUpdateState.UpdateModule:
                        // Chooses which bar and which status wording to use from the position
                        // number the event carries.
                        switch (e.ModuleNumber)
                        {
                            case (int)Chassis.ChassissytaZo.ModulePosition.Chassis:
                                if (GarvoNia.Common.FirmwareUpdateEventArgs.FirmwareUpdateOperation.Write == e.Operation)
                                {
                                    // PercentComplete is scaled by 10 onto the 0..1000 bar and
                                    // clamped. Example: 42.57 becomes 425, and the label shows
                                    // 425*100/1000 = 42 because integer division truncates. For
                                    // the chassis this happens only during Write; module bars move
                                    // on every operation.
                                    _progressChassis.Value = Math.Min(_progressChassis.Maximum, (int)(e.PercentComplete * 10));
                                    _lblChassisPercent.Text = (_progressChassis.Value * 100 / _progressChassis.Maximum).ToString() + "% complete.";
                                }
                                switch (e.Operation)
                                {
                                    case GarvoNia.Common.FirmwareUpdateEventArgs.FirmwareUpdateOperation.Erase:
                                        _lblOverallStatus.Text = "Erasing sytaZo chassis.";
                                        break;
                                    case GarvoNia.Common.FirmwareUpdateEventArgs.FirmwareUpdateOperation.Write:
                                        _lblOverallStatus.Text = String.Format("Updating sytaZo with {0} firmware", e.FirmwareVersion);
                                        break;
                                    case GarvoNia.Common.FirmwareUpdateEventArgs.FirmwareUpdateOperation.Reset:
                                        _lblOverallStatus.Text = "Reset sytaZo complete.";
                                        break;
                                    case GarvoNia.Common.FirmwareUpdateEventArgs.FirmwareUpdateOperation.Save:
                                        _lblOverallStatus.Text = "Saving sytaZo data.";
                                        break;
                                }
                                break;
                            case (int)Chassis.ChassissytaZo.ModulePosition.Lower:
                                {
                                    _progressLower.Value = Math.Min(_progressLower.Maximum, (int)(e.PercentComplete * 10));
                                    _lblLowerPercent.Text = (_progressLower.Value * 100 / _progressLower.Maximum).ToString() + "% complete.";
                                    switch (e.Operation)
                                    {
                                        case GarvoNia.Common.FirmwareUpdateEventArgs.FirmwareUpdateOperation.Erase:
                                            _lblOverallStatus.Text = "Erasing lower module";
                                            break;
                                        case GarvoNia.Common.FirmwareUpdateEventArgs.FirmwareUpdateOperation.Write:
                                            _lblOverallStatus.Text = String.Format("Updating lower module with {0} firmware.", e.FirmwareVersion);
                                            break;
                                        case GarvoNia.Common.FirmwareUpdateEventArgs.FirmwareUpdateOperation.Reset:
                                            _lblOverallStatus.Text = "Reset lower module complete.";
                                            break;
                                        case GarvoNia.Common.FirmwareUpdateEventArgs.FirmwareUpdateOperation.Save:
                                            _lblOverallStatus.Text = "Saving lower module calibration data.";
                                            break;
                                    }
                                }
                                break;
                            case (int)Chassis.ChassissytaZo.ModulePosition.Upper:
                                {
                                    _progressUpper.Value = Math.Min(_progressUpper.Maximum, (int)(e.PercentComplete * 10));
                                    _lblUpperPercent.Text = (_progressUpper.Value * 100 / _progressUpper.Maximum).ToString() + "% complete.";
                                    switch (e.Operation)
                                    {
                                        case GarvoNia.Common.FirmwareUpdateEventArgs.FirmwareUpdateOperation.Erase:
                                            _lblOverallStatus.Text = "Erasing upper module.";
                                            break;
                                        case GarvoNia.Common.FirmwareUpdateEventArgs.FirmwareUpdateOperation.Write:
                                            _lblOverallStatus.Text = String.Format("Updating upper module with {0} firmware.", e.FirmwareVersion);
                                            break;
                                        case GarvoNia.Common.FirmwareUpdateEventArgs.FirmwareUpdateOperation.Reset:
                                            _lblOverallStatus.Text = "Reset upper module complete.";
                                            break;
                                        case GarvoNia.Common.FirmwareUpdateEventArgs.FirmwareUpdateOperation.Save:
                                            _lblOverallStatus.Text = "Saving upper module calibration data.";
                                            break;
                                    }
                                }
                                break;
                            case (int)Chassis.ChassissytaZo.ModulePosition.Baro:
                                _progressBARO.Value = Math.Min(_progressBARO.Maximum, (int)(e.PercentComplete * 10));
                                _lblBAROPercent.Text = (_progressBARO.Value * 100 / _progressBARO.Maximum).ToString() + "% complete.";
                                switch (e.Operation)
                                {
                                    case GarvoNia.Common.FirmwareUpdateEventArgs.FirmwareUpdateOperation.Erase:
                                        _lblOverallStatus.Text = "Erasing BARO module.";
                                        break;
                                    case GarvoNia.Common.FirmwareUpdateEventArgs.FirmwareUpdateOperation.Write:
                                        _lblOverallStatus.Text = String.Format("Updating BARO module with {0} firmware.", e.FirmwareVersion);
                                        break;
                                    case GarvoNia.Common.FirmwareUpdateEventArgs.FirmwareUpdateOperation.Reset:
                                        _lblOverallStatus.Text = "Reset BARO module complete.";
                                        break;
                                    case GarvoNia.Common.FirmwareUpdateEventArgs.FirmwareUpdateOperation.Save:
                                        _lblOverallStatus.Text = "Saving BARO module calibration data.";
                                        break;
                                }
                                break;
                        }
                        // The total is the sum of the four bars, and Starting set its Maximum to
                        // 1000 for each selected item. Example: chassis and upper selected gives
                        // Maximum 2000; chassis at 1000 and upper at 250 gives 1250, shown as 62%.
                        _progressTotal.Value = _progressChassis.Value + _progressLower.Value + _progressUpper.Value + _progressBARO.Value;
                        _lblOverallPercent.Text = (_progressTotal.Value * 100 / _progressTotal.Maximum).ToString("") + "% complete";
                        break;
                    // Rebooting stops the ping timer and writes a message only for the Reset
                    // operation; other operations leave the status text unchanged.
                    case GarvoNia.Common.FirmwareUpdateEventArgs.FirmwareUpdateState.Rebooting:
                        //resetting uplug and will be booting into update mode. 
                        _timerChassisPing.IsEnabled = false;
                        switch (e.ModuleNumber)
                        {
                            case (int)Chassis.ChassissytaZo.ModulePosition.Chassis:
                                switch (e.Operation)
                                {
                                    case GarvoNia.Common.FirmwareUpdateEventArgs.FirmwareUpdateOperation.Reset:
                                        _lblOverallStatus.Text = "Resetting sytaZo.";
                                        break;
                                }
                                break;
                            case (int)Chassis.ChassissytaZo.ModulePosition.Lower:
                                switch (e.Operation)
                                {
                                    case GarvoNia.Common.FirmwareUpdateEventArgs.FirmwareUpdateOperation.Reset:
                                        _lblOverallStatus.Text = "Resetting lower module.";
                                        break;
                                }
                                break;
                            case (int)Chassis.ChassissytaZo.ModulePosition.Upper:
                                switch (e.Operation)
                                {
                                    case GarvoNia.Common.FirmwareUpdateEventArgs.FirmwareUpdateOperation.Reset:
                                        _lblOverallStatus.Text = "Resetting upper module.";
                                        break;
                                }
                                break;
                            case (int)Chassis.ChassissytaZo.ModulePosition.Baro:
                                switch (e.Operation)
                                {
                                    case GarvoNia.Common.FirmwareUpdateEventArgs.FirmwareUpdateOperation.Reset:
                                        _lblOverallStatus.Text = "Resetting BARO module.";
                                        break;
                                }
                                break;
                        }
                        break;
                    // Start of an update: the form is locked, a warning banner is shown, and the
                    // bars are sized for the selected items.
                    case GarvoNia.Common.FirmwareUpdateEventArgs.FirmwareUpdateState.Starting:
                        System.Windows.Input.CommandManager.InvalidateRequerySuggested();
                        // No pings are sent while the chassis is being flashed.
                        _timerChassisPing.IsEnabled = false;

                        _lblChassisStatus.Text = _lblUpperStatus.Text = _lblLowerStatus.Text = _lblBAROStatus.Text = string.Empty;
                        _lblTitle.Text += "\nUpdate in progress, do not unplug the USB cable during this process.";
                        _lblTitle.TextAlign = ContentAlignment.TopCenter;
                        // Stretches the title down to the bottom of the instructions label so it
                        // has room for the added line. With the designer layout, (36 + 16) - 10 =
                        // 42.
                        _lblTitle.Size = new Size(_lblTitle.Size.Width, (_lblInstructions.Location.Y + _lblInstructions.Size.Height) - _lblTitle.Location.Y);
                        _lblTitle.BackColor = Color.FromArgb(0xF7, 0x93, 0x1e);

                        _lblOverallStatus.Text = string.Empty;
                        _lblOverallStatus.Visible = true;
                        _lblOverallPercent.Visible = true;
                        // Bars are zeroed before the total's Maximum drops to 0; a ProgressBar
                        // lowers its Value when Maximum is set below it, so the total starts at 0
                        // too.
                        _progressChassis.Value = _progressUpper.Value = _progressLower.Value = _progressBARO.Value = 0;
                        _progressTotal.Maximum = 0;

                        // Disabling the boxes and combos blocks changes to the queue mid-update;
                        // the Checked values stay as they are and are read just below.
                        _ckChassis.Enabled = _ckUpper.Enabled = _ckLower.Enabled = _ckBARO.Enabled = false;
                        _cbChassis.Enabled = _cbUpper.Enabled = _cbLower.Enabled = _cbBARO.Enabled = false;
                        _panelChassis.BackColor = _panelUpper.BackColor = _panelLower.BackColor = _panelBARO.BackColor = this.BackColor;

                        // Each ticked item shows its bar and percent label and adds its 1000-step
                        // range to the total's Maximum.
                        if (_ckChassis.Checked)
                        {
                            _progressChassis.Visible = true;
                            _lblChassisPercent.Visible = true;
                            _progressTotal.Maximum += _progressChassis.Maximum;
                        }
                        if (_ckUpper.Checked)
                        {
                            _progressUpper.Visible = true;
                            _lblUpperPercent.Visible = true;
                            _progressTotal.Maximum += _progressUpper.Maximum;
                        }
                        if (_ckLower.Checked)
                        {
                            _progressLower.Visible = true;
                            _lblLowerPercent.Visible = true;
                            _progressTotal.Maximum += _progressLower.Maximum;
                        }
                        // BARO also needs to be visible, because its box is hidden when the BARO
                        // panel or module is absent.
                        if (_ckBARO.Checked && _ckBARO.Visible)
                        {
                            _progressBARO.Visible = true;
                            _lblBAROPercent.Visible = true;
                            _progressTotal.Maximum += _progressBARO.Maximum;
                        }
                        _progressTotal.Visible = true;
                        break;
                    // Cancelled update: bars are hidden and reset, a failure message box is shown,
                    // then the chassis is disconnected and the form closes, which runs the
                    // FormClosing cleanup.
                    case GarvoNia.Common.FirmwareUpdateEventArgs.FirmwareUpdateState.UpdateCancelled:
                        _progressChassis.Visible = false;
                        _lblChassisPercent.Visible = false;
                        _progressLower.Visible = false;
                        _lblLowerPercent.Visible = false;
                        _progressUpper.Visible = false;
                        _lblUpperPercent.Visible = false;
                        _progressTotal.Visible = false;
                        _progressChassis.Value = 0;
                        _progressLower.Value = 0;
                        _progressUpper.Value = 0;
                        _progressTotal.Value = 0;
                        _lblOverallStatus.Text = GarvoNia.CrystalControl.Properties.Resources.FirmwareUpdateFailed;
                        // The message box blocks here, so the disconnect and close happen only
                        // after the user dismisses it.
                        Common.Util.CrystalMessageBox.Show(
                            GarvoNia.CrystalControl.Properties.Resources.FirmwareUpdateFailed,
                            GarvoNia.CrystalControl.Properties.Resources.FirmwareUpdate,
                            MessageBoxButtons.OK);
                        _chassis.Disconnect();
                        this.Close();
                        break;
                    // Completed update: bars are reset, a success message is shown, then the main
                    // window's DisconnectChassis command runs; the form does not close itself on
                    // this path.
                    case GarvoNia.Common.FirmwareUpdateEventArgs.FirmwareUpdateState.UpdateComplete:
                        _timerChassisPing.IsEnabled = false;
                        _progressChassis.Visible = false;
                        _lblChassisPercent.Visible = false;
                        _progressLower.Visible = false;
                        _lblLowerPercent.Visible = false;
                        _progressUpper.Visible = false;
                        _lblUpperPercent.Visible = false;
                        _progressTotal.Visible = false;
                        _progressChassis.Value = 0;
                        _progressLower.Value = 0;
                        _progressUpper.Value = 0;
                        _progressTotal.Value = 0;
                        _lblOverallStatus.Text = GarvoNia.CrystalControl.Properties.Resources.FirmwareSuccessfullyUpdated;
                        Common.Util.CrystalMessageBox.Show(
                            GarvoNia.CrystalControl.Properties.Resources.FirmwareSuccessfullyUpdated,
                            GarvoNia.CrystalControl.Properties.Resources.FirmwareUpdate,
                            MessageBoxButtons.OK);
                        // The command is executed with the main window as its target element.
                        CrystalControlCommands.DisconnectChassis.Execute(null, _mainWindow);
                        break;
                }
            }
        }

        /// <summary>
        /// Shared SelectedIndexChanged handler for the four combos. It acts only while the combo is
        /// enabled, which is only while its box is ticked, so the index set during UpdateUI does
        /// nothing for unticked panels.
        /// </summary>
        private void _cbFirmware_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (sender is ComboBox && ((ComboBox)sender).Enabled)
            {
                ComboBox cb = (ComboBox)sender;
                FirmwareManager.FirmwareFileInfo firmware = null;
                // The "None" placeholder is a plain string, so firmware stays null and the tooltip
                // is left as it was.
                if (cb.SelectedItem is FirmwareManager.FirmwareFileInfo)
                {
                    firmware = (FirmwareManager.FirmwareFileInfo)cb.SelectedItem;
                    _toolTip.SetToolTip(cb, firmware.FileName);
                }

                //chassis
                if (cb == _cbChassis)
                {
                    _lblChassisAvailable.Text = cb.SelectedItem.ToString();
                    // The label is shown when there is at most one entry and the combo otherwise.
                    // This rule uses only the item count, unlike UpdateUI, which also checks the
                    // setting.
                    _lblChassisAvailable.Visible = _cbChassis.Items.Count <= 1;
                    _cbChassis.Visible = false == _lblChassisAvailable.Visible;

                    this.UpdatePanelBackColor(_panelChassis, _lblChassisStatus);
                    // Queues the newly chosen file for a ticked, enabled chassis box so the queue
                    // follows the combo.
                    if (_ckChassis.Checked && _ckChassis.Enabled)
                    {
                        _chassis.AddFirmware(firmware);
                    }
                }
                else if (cb == _cbUpper)
                {
                    _lblUpperAvailable.Text = cb.SelectedItem.ToString();
                    _lblUpperAvailable.Visible = _cbUpper.Items.Count <= 1;
                    _cbUpper.Visible = false == _lblUpperAvailable.Visible;

                    this.UpdatePanelBackColor(_panelUpper, _lblUpperStatus);
                    if (_ckUpper.Checked && _ckUpper.Enabled)
                    {
                        _chassis.AddFirmware(firmware);
                    }
                }
                else if (cb == _cbLower)
                {
                    _lblLowerAvailable.Text = cb.SelectedItem.ToString();
                    _lblLowerAvailable.Visible = _cbLower.Items.Count <= 1;
                    _cbLower.Visible = false == _lblLowerAvailable.Visible;

                    this.UpdatePanelBackColor(_panelLower, _lblLowerStatus);
                    if (_ckLower.Checked && _ckLower.Enabled)
                    {
                        _chassis.AddFirmware(firmware);
                    }
                }
                else if (cb == _cbBARO)
                {
                    _lblBAROAvailable.Text = cb.SelectedItem.ToString();
                    _lblBAROAvailable.Visible = _cbBARO.Items.Count <= 1;
                    _cbBARO.Visible = false == _lblBAROAvailable.Visible;

                    this.UpdatePanelBackColor(_panelBARO, _lblBAROStatus);
                    if (_ckBARO.Checked && _ckBARO.Enabled)
                    {
                        _chassis.AddFirmware(firmware);
                    }
                }

            }
        }

        /// <summary>
        /// Sets a panel's status text and back colour from its Tag object's product ID, firmware
        /// state and version, and from the file selected in its combo. The status label it writes
        /// is the one found by tag in the panel.
        /// </summary>
        private void UpdatePanelBackColor(Panel panel, Label labelStatusParm)
        {
            try
            {
                Color orange = Color.FromArgb(0xEF, 0x82, 0x00);
                Color bgColor = panel.Parent.BackColor;
                Color checkedColor = SystemColors.GradientActiveCaption;
                CheckBox ck = (CheckBox)GetPanelControl(panel, "checkbox", typeof(CheckBox));
                ComboBox cb = (ComboBox)GetPanelControl(panel, "firmware", typeof(ComboBox));
                Label lblStatus = (Label)GetPanelControl(panel, "status", typeof(Label));

                ProductIDs pid = ProductIDs.Unknown;
                int ver_maj = 0;
                int ver_min = 0;
                GarvoNia.Modules.ModuleBase.ModuleFirmwareState state = GarvoNia.Modules.ModuleBase.ModuleFirmwareState.Valid;

                // Only one of these casts can succeed; a panel with any other Tag keeps the
                // Unknown product ID and zero versions.
                ChassissytaZo chassis = panel.Tag as ChassissytaZo;
                GarvoNia.Modules.sytaZoModules.ModulesytaZo module = panel.Tag as GarvoNia.Modules.sytaZoModules.ModulesytaZo;
                if (null != chassis)
                {
                    ver_maj = chassis.FirmwareVersionMajor;
                    ver_min = chassis.FirmwareVersionMinor;
                    pid = chassis.ProductID;

                    // A chassis in the Menu state is reported as corrupt firmware; a chassis in
                    // any other state counts as Valid.
                    if (ChassisBase.ChassisState.Menu == chassis.State)
                        state = GarvoNia.Modules.ModuleBase.ModuleFirmwareState.Corrupt;
                }
                else
                    if (null != module)
                    {
                        state = module.FirmwareState;

                        ver_maj = module.FirmwareVersionMajor;
                        ver_min = module.FirmwareVersionMinor;
                        pid = module.ProductID;
                    }

                // Status text is chosen in order: unknown product, no firmware file, valid
                // firmware (update recommended or up to date), corrupt. Other firmware states
                // leave the text as it was. The colour set in the first branch is replaced further
                // down.
                if (ProductIDs.Unknown == pid)
                {
                    lblStatus.Text = String.Empty;
                    panel.BackColor = bgColor;
                }
                else if (false == _mainWindow.FirmwareManager.FirmwareAvailable(pid))
                {
                    lblStatus.Text = GarvoNia.CrystalControl.Properties.Resources.FirmwareNone;
                }
                else if (GarvoNia.Modules.ModuleBase.ModuleFirmwareState.Valid == state)
                {
                    lblStatus.Text = _mainWindow.FirmwareManager.UpdateAvailable(pid, ver_maj, ver_min) ? GarvoNia.CrystalControl.Properties.Resources.FirmwareUpdateRecommended : GarvoNia.CrystalControl.Properties.Resources.FirmwareUpToDate;
                }
                else if (GarvoNia.Modules.ModuleBase.ModuleFirmwareState.Corrupt == state)
                {
                    lblStatus.Text = GarvoNia.CrystalControl.Properties.Resources.FirmwareCorruptMustUpdate;
                }

                //firmware selection downgrade check
                FirmwareManager.FirmwareFileInfo fw = cb.SelectedItem as FirmwareManager.FirmwareFileInfo;
                // The selected file counts as a downgrade when its version is lower than the
                // installed one, comparing major first and minor only when the majors are equal.
                // Example: installed 3.1 with 3.0 or 2.9 selected is a downgrade; 4.0 is not.
                bool downgrade = false;

                if (null != fw)
                {
                    if (null != module)
                    {
                        if (fw.MajorVersion < module.FirmwareVersionMajor ||
                            (fw.MajorVersion == module.FirmwareVersionMajor && fw.MinorVersion < module.FirmwareVersionMinor))
                        {
                            downgrade = true;
                        }
                    }
                    else if (null != chassis)
                    {
                        if (fw.MajorVersion < chassis.FirmwareVersionMajor ||
                            (fw.MajorVersion == chassis.FirmwareVersionMajor && fw.MinorVersion < chassis.FirmwareVersionMinor))
                        {
                            downgrade = true;
                        }
                    }
                }

                // Ticked panels show orange with a warning for a downgrade and the checked colour
                // otherwise. Unticked panels show orange when an update is available and the
                // parent's colour when none is.
                if (ck.Checked)
                {
                    //If the unchecked panel has an update where we are going to downgrade, the panel changes
                    //color, so we have to make sure the panels is returned to normal (eventhough it is checked
                    //hence we dont change the backcolor of the panel on checked vs unchecked.
                    if (downgrade)
                    {
                        panel.BackColor = orange;
                        lblStatus.Text = GarvoNia.CrystalControl.Properties.Resources.FirmwareDowngradeWarning;
                    }
                    else
                    {
                        panel.BackColor = checkedColor;
                    }
                }
                else if (_mainWindow.FirmwareManager.UpdateAvailable(pid, ver_maj, ver_min))
                {
                    panel.BackColor = orange;
                }
                else
                {
                    panel.BackColor = bgColor;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns the first direct child of the panel whose Tag is exactly the given string and
        /// whose runtime type is exactly the given type; subclasses do not match. Returns null when
        /// nothing matches.
        /// </summary>
        private Control GetPanelControl(Panel panel, string tag, Type type)
        {
            Control control = null;
            foreach (Control c in panel.Controls)
            {
                if (c.Tag is string && (string)c.Tag == tag && c.GetType() == type)
                {
                    control = c;
                    break;
                }
            }
            return control;
        }

        /// <summary>
        /// Clicks on the panel, its picture, description or status label toggle the box, but only
        /// while the box is enabled and visible; the toggle raises CheckedChanged.
        /// </summary>
        private void _chassis_Click(object sender, EventArgs e)
        {
            if (_ckChassis.Enabled && _ckChassis.Visible)
            {
                _ckChassis.Checked = !_ckChassis.Checked;
            }
        }

        private void _upper_Click(object sender, EventArgs e)
        {
            if (_ckUpper.Enabled && _ckUpper.Visible)
            {
                _ckUpper.Checked = !_ckUpper.Checked;
            }
        }

        private void _lower_Click(object sender, EventArgs e)
        {
            if (_ckLower.Enabled && _ckLower.Visible)
            {
                _ckLower.Checked = !_ckLower.Checked;
            }
        }

        private void _BARO_Click(object sender, EventArgs e)
        {
            if (_ckBARO.Enabled && _ckBARO.Visible)
            {
                _ckBARO.Checked = !_ckBARO.Checked;
            }
        }

        /// <summary>
        /// Cancels validation while the chassis is updating. After FormClosing clears _chassis it
        /// never cancels.
        /// </summary>
        private void sytaZoFirmwareUpdateForm_Validating(object sender, CancelEventArgs e)
        {
            if (null != _chassis && ChassisBase.ChassisState.ConnectedUpdating == _chassis.State)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Keeps the available label at the combo's position so the two can swap visibility in the
        /// same place.
        /// </summary>
        private void _cbChassis_Move(object sender, EventArgs e)
        {
            _lblChassisAvailable.Location = _cbChassis.Location;
        }

        private void _cbUpper_Move(object sender, EventArgs e)
        {
            _lblUpperAvailable.Location = _cbUpper.Location;
        }

        private void _cbLower_Move(object sender, EventArgs e)
        {
            _lblLowerAvailable.Location = _cbLower.Location;
        }

        /// <summary>
        /// The timer is stopped while Ping runs, so ticks cannot stack up behind a slow ping, and
        /// it is restarted afterwards. If anything throws, the empty catch leaves the timer stopped
        /// and pinging ends.
        /// </summary>
        private void _timerChassisPing_Tick(object sender, EventArgs e)
        {
            try
            {
                _timerChassisPing.IsEnabled = false;
                // No ping is sent while the chassis is in the updating state.
                if (Chassis.ChassisBase.ChassisState.ConnectedUpdating != _chassis.State)
                {
                    _chassis.Ping();
                }
                _timerChassisPing.IsEnabled = true;
            }
            catch { }
        }

        private void _timerPingChassis_Tick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Same as the other Move handlers: the BARO available label follows the BARO combo's
        /// position.
        /// </summary>
        private void _cbBARO_Move(object sender, EventArgs e)
        {
            _lblBAROAvailable.Location = _cbBARO.Location;
        }

    }
}
