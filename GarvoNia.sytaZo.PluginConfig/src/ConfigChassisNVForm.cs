/*
 * Edits one chassis's settings by writing straight to the chassis object. Init copies values from
 * the chassis into the controls, and after that each control's event handler writes its change
 * back. Three trackbars map their position to an index in a static preset list: FindBestMatchIndex
 * turns a stored timespan into the nearest index, and TimeSpanShortString builds the label. The
 * message-store and custom-interval textboxes share one 2-second one-shot timer that calls
 * ValidateChildren on the UI thread, where their Validating handlers check limits and their
 * Validated handlers commit. Password, screen and run-tag buttons open modal dialogs and copy
 * results back on OK, and Deinit detaches the firmware and module handlers Init attached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using GarvoNia.sytaZo.PluginConfig.Properties;
using System.Resources;
using GarvoNia.Common;
using GarvoNia.Common.Util;
using GarvoNia.Chassis.Common.Util;
using GarvoNia.sytaZo.PluginConfig.Config.sytaZo;

namespace GarvoNia.sytaZo.PluginConfig
{
    /// <summary>
    /// Settings page for one chassis. Init must run before any event handler, since they all
    /// dereference _chassis.
    /// </summary>
    public class ConfigChassisNVForm : ConfigChassisForm
    {
        #region Designer Variables
        /// <summary>
        /// Container for non-control components; it owns the tooltip created in InitializeComponent
        /// and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label _lblModel;
        /// <summary>
        /// Shows the serial number; its double-click handler is wired but has an empty body.
        /// </summary>
        private System.Windows.Forms.Label _lblSerialNumber;
        private System.Windows.Forms.Label _lblFirmwareVersion;
        private System.Windows.Forms.TextBox _tbMessageStore;
        /// <summary>
        /// Position is an index into _backlightShutoffList once Init has set the range.
        /// </summary>
        private System.Windows.Forms.TrackBar _trackBacklightShutoffTime;
        /// <summary>
        /// Position is an index into _autoShutoffList once Init has set the range.
        /// </summary>
        private System.Windows.Forms.TrackBar _trackAutoShutoffTime;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblAutoShutoffTime;
        private System.Windows.Forms.Panel panel3;
        /// <summary>
        /// Positions 0 to 26 index _loggingIntervalList; the one extra position past the list
        /// selects Custom.
        /// </summary>
        private System.Windows.Forms.TrackBar _trackLoggingInterval;
        private System.Windows.Forms.Label lblBacklightShutoffTime;
        private System.Windows.Forms.Label _lblCustomIntervalFormat;
        private System.Windows.Forms.PictureBox _pbScreenLockPassword;
        /// <summary>
        /// Shows the serial number next to _lblSerialNumber; Init fills both, and the event
        /// handlers wired to this textbox have empty bodies.
        /// </summary>
        private System.Windows.Forms.TextBox _tbSerialNumber;
        private System.Windows.Forms.Panel panel8;
        private System.Windows.Forms.PictureBox _pbAdminPassword;
        private System.Windows.Forms.Button _btnChangeAdminPassword;
        private System.Windows.Forms.Button _btnChangeLockoutPassword;
        /// <summary>
        /// Created by the designer inside adminPasswordPanel and detached from it by the
        /// constructor.
        /// </summary>
        private System.Windows.Forms.Button _btnGenUnlock;
        private System.Windows.Forms.Panel adminPasswordPanel;
        private System.Windows.Forms.Label _lblFirmwareUpdate;
        private System.Windows.Forms.Label _lblLoggingInterval;
        /// <summary>
        /// Masked textbox for the custom logging interval, read as minutes:seconds by
        /// ConvertLoggingInterval; it is enabled only while the logging trackbar sits at its Custom
        /// position.
        /// </summary>
        private System.Windows.Forms.MaskedTextBox _tbLoggingInterval;
        private System.Windows.Forms.ToolTip _toolTip;
        private System.Windows.Forms.Label _lblCPLDVersionHeader;
        private System.Windows.Forms.Label _lblCPLDVersion;
        private System.Windows.Forms.Panel panel9;
        private System.Windows.Forms.Button _btnEditAvailableScreens;
        private System.Windows.Forms.Label _lblAvailableScreens;
        private System.Windows.Forms.Label _lblScreenEnabled;
        private System.Windows.Forms.Label _lblShowScreenNumber;
        private System.Windows.Forms.CheckBox _ckShowScreenNumber;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Label _lblRecordingTime;
        private System.Windows.Forms.Label _lblEnableRunTags;
        private System.Windows.Forms.CheckBox _ckEnableRunTags;
        private System.Windows.Forms.Label _lblPredefinedRunTags;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.CheckBox _ckPredefinedRunTags;
        private System.Windows.Forms.Button _btnEditPredefinedRunTags;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
        private System.Windows.Forms.CheckBox _ckShowMessageStoreAtStartup;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Label _lblShowMessageStoreAtStartup;
        #endregion

        #region Variables

        /// <summary>
        /// 2000 ms debounce for the message store and custom interval textboxes.
        /// </summary>
        private System.Timers.Timer _timerValidate = new System.Timers.Timer(2000);
        #region variables for setting messagestore
        /// <summary>
        /// Message-store text as it was before the latest key press; TextChanged restores it when
        /// an edit pushes the text past 32 characters. Init seeds it with the loaded value.
        /// </summary>
        private string                                      _messageStorePrevText = String.Empty;
        #endregion

        #region Private Variables for firmware loading
        /// <summary>
        /// Set by Init and cleared by Deinit; AvailableFirmwareChanged dereferences it on every
        /// call.
        /// </summary>
        private FirmwareManager _firmwareManager;
        /// <summary>
        /// The chassis object that every handler reads from and writes to. Init sets it, and Deinit
        /// does not clear it.
        /// </summary>
        private GarvoNia.Chassis.ChassissytaZo _chassis;

        /// <summary>
        /// Kept so that Deinit can unsubscribe the same delegate instance that Init subscribed.
        /// </summary>
        private GarvoNia.Chassis.Common.Util.FirmwareManager.FirmwareEventHandler _firmwareEventHandler;
        #endregion

        /// <summary>
        /// Used with Invoke to re-enter _validateForm on the UI thread.
        /// </summary>
        private delegate void ValidForm();

        #region lists

        /// <summary>
        /// The trackbar value is the list index, so order is display order. The final zero entry is
        /// shown as "Always On".
        /// </summary>
        static List<TimeSpan> _autoShutoffList = new List<TimeSpan>()
        {
            new TimeSpan(0,0,30),
            new TimeSpan(0,0,45),
            new TimeSpan(0,1,0),
            new TimeSpan(0,2,0),
            new TimeSpan(0,3,0),
            new TimeSpan(0,4,0),
            new TimeSpan(0,5,0),
            new TimeSpan(0,10,0),
            new TimeSpan(0,15,0),
            new TimeSpan(0,20,0),
            new TimeSpan(0,30,0),
            new TimeSpan(0,45,0),
            new TimeSpan(1,0,0),
            new TimeSpan(0)
        };
        /// <summary>
        /// Index 0 (-1 s) is shown as "Always Off" and the final zero as "Always On".
        /// </summary>
        static List<TimeSpan> _backlightShutoffList = new List<TimeSpan>()
        {
            new TimeSpan(0,0,-1),
            new TimeSpan(0,0,5),
            new TimeSpan(0,0,10),
            new TimeSpan(0,0,15),
            new TimeSpan(0,0,20), 
            new TimeSpan(0,0,30),
            new TimeSpan(0,0,45),
            new TimeSpan(0,1,0),
            new TimeSpan(0,1,30),
            new TimeSpan(0,2,0),
            new TimeSpan(0,3,0),
            new TimeSpan(0,4,0),
            new TimeSpan(0,5,0),
            new TimeSpan(0,10,0),
            new TimeSpan(0,0,0) 
        };

        /// <summary>
        /// This list has no zero entry. Entries under one second are shown as rates, for example
        /// 100 ms as "10 per second". The trackbar has one extra position past the end for Custom.
        /// </summary>
        static List<TimeSpan> _loggingIntervalList = new List<TimeSpan>()
        {   new TimeSpan(0,0,0,0,100), 
            new TimeSpan(0,0,0,0,200), 
            new TimeSpan(0,0,0,0,500), 
            new TimeSpan(0,0,1), 
            new TimeSpan(0,0,2), 
            new TimeSpan(0,0,3), 
            new TimeSpan(0,0,4), 
            new TimeSpan(0,0,5), 
            new TimeSpan(0,0,6), 
            new TimeSpan(0,0,10),
            new TimeSpan(0,0,12), 
            new TimeSpan(0,0,15), 
            new TimeSpan(0,0,20), 
            new TimeSpan(0,0,30), 
            new TimeSpan(0,1,0), 
            new TimeSpan(0,2,0), 
            new TimeSpan(0,3,0), 
            new TimeSpan(0,4,0), 
            new TimeSpan(0,5,0), 
            new TimeSpan(0,6,0), 
            new TimeSpan(0,10,0),
            new TimeSpan(0,12,0), 
            new TimeSpan(0,15,0), 
            new TimeSpan(0,20,0), 
            new TimeSpan(0,30,0), 
            new TimeSpan(0,45,0), 
            new TimeSpan(1,0,0) 
        };
        #endregion
        
        #endregion
        #region constructor / overrides
        /// <summary>
        /// InitializeComponent has to run first, because the last step reads _btnGenUnlock.Parent,
        /// which is set only once the designer code has placed the button in its panel.
        /// </summary>
        public ConfigChassisNVForm()
        {
            InitializeComponent();

            // One-shot debounce: each text change stops and re-arms it, so validation runs 2 s
            // after the last edit, not every 2 s.
            _timerValidate.AutoReset = false;
            // Elapsed runs _validateForm, which hops to the UI thread before validating.
            _timerValidate.Elapsed += new System.Timers.ElapsedEventHandler(_timerValidate_Elapsed);
            // Starts idle; only a TextChanged on one of the two debounced textboxes arms it.
            _timerValidate.Enabled = false;

            // The button is taken out of its panel at construction, so it is never displayed,
            // though its Click wiring remains.
            _btnGenUnlock.Parent.Controls.Remove(_btnGenUnlock);
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a pool thread, so this marshals onto the UI thread
        /// before touching controls. Invoke blocks the timer thread until ValidateChildren
        /// finishes.
        /// </summary>
        void _validateForm()
        {
            // True when called from the timer's pool thread; Invoke then reruns this method on the
            // UI thread, where InvokeRequired is false.
            if (InvokeRequired)
            {
                Invoke(new ValidForm(_validateForm));
                return;
            }
            
            // Raises Validating and then Validated on the child controls, where the message-store
            // and custom-interval checks and commits live; a canceled Validating skips that
            // control's Validated.
            this.ValidateChildren();
        }
        
        void _timerValidate_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _validateForm();
        }

        private void ConfigChassisNVForm_Validating(object sender, CancelEventArgs e)
        {
            // Stops a pending debounce so a form-level validation is not followed by a second one
            // from the timer.
            _timerValidate.Enabled = false;
        }

        /// <summary>
        /// Both paint overrides only defer to the base class.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
        }
        #endregion

        #region Init / Deinit

        /// <summary>
        /// Init method - store the chassis and setup the personalization stuff
        /// </summary>
        public override bool Init(GarvoNia.Chassis.ChassissytaZo chassis, GarvoNia.Chassis.Common.Util.FirmwareManager firmwareManager)
        {
            // Stored first so that the subscription below and AvailableFirmwareChanged at the end
            // of the try block can use it.
            _firmwareManager = firmwareManager;
            _firmwareEventHandler = new GarvoNia.Chassis.Common.Util.FirmwareManager.FirmwareEventHandler(_firmwareManager_FirmwareChanged);
            // Subscribed before the try block, so the handler stays attached even when Init
            // returns false. Deinit removes it.
            _firmwareManager.FirmwareChanged += _firmwareEventHandler;

            // Stays false unless the try block reaches its last statement.
            bool retVal = false;

            try
            {
                // Must be assigned before any trackbar value changes below, because the
                // ValueChanged handlers write straight to _chassis.
                _chassis = chassis;

                #region setup trackbar min & max

                // The designer creates each trackbar with Minimum and Value at -1. The range is
                // reset here so that positions line up with list indexes: the auto shutoff list
                // has 14 entries, so Maximum is 13.
                _trackAutoShutoffTime.Minimum = 0;
                _trackAutoShutoffTime.Maximum = _autoShutoffList.Count-1;

                _trackBacklightShutoffTime.Minimum = 0;
                // The backlight list has 15 entries, so Maximum is 14, which is the Always On
                // position.
                _trackBacklightShutoffTime.Maximum = _backlightShutoffList.Count - 1;

                _trackLoggingInterval.Minimum = 0;
                // Maximum is Count rather than Count - 1 on purpose. The extra last position
                // (index 27) has no list entry and means "Custom"; the ValueChanged handler never
                // indexes the list there.
                _trackLoggingInterval.Maximum = _loggingIntervalList.Count;   //added 1 for "Custom" option

                #endregion

                #region chassis Info
                // Display-only chassis identity; nothing on this page writes these values back.
                _lblModel.Text = _chassis.Model;
                _lblSerialNumber.Text = _chassis.SerialNumber;
                _tbSerialNumber.Text = _chassis.SerialNumber;
                _lblFirmwareVersion.Text = _chassis.FirmwareVersion;
                
                //setup lock icons
                _pbAdminPassword.Image = _chassis.AdminPassword == 0 ? Resources.CC_GUI_unlock : Resources.CC_GUI_lock;
                // A zero password is treated as none set and shows the unlocked icon and the set
                // caption; any other value shows the lock and the change caption. The same pair of
                // lines runs again after each password dialog.
                _btnChangeAdminPassword.Text = _chassis.AdminPassword == 0 ? Resources.SetPassword : Resources.ChangePassword;

                _pbScreenLockPassword.Image = _chassis.ScreenLockPassword == 0 ? Resources.CC_GUI_unlock : Resources.CC_GUI_lock;
                _btnChangeLockoutPassword.Text = _chassis.ScreenLockPassword == 0 ? Resources.SetPassword : Resources.ChangePassword;
                #endregion

                #region auto shutoff
                // The handler writes the chosen preset back to the chassis, so a stored timeout
                // that is not a preset is snapped to the nearest one.
                _trackAutoShutoffTime.Value = FindBestMatchIndex(_autoShutoffList, _chassis.AutoshutoffTimeout);
                // Assigning Value raises ValueChanged only when the index changes. The explicit
                // call makes sure the label is filled either way.
                trackAutoShutoffTime_ValueChanged(this, new EventArgs());   //trigger a valuechanged event to update time
                #endregion

                #region Backlight shutoff
                // Worked cases: a stored 0 matches only the final zero entry (index 14, Always
                // On). A stored -1 s, or any negative value, finds no candidate and falls back to
                // index 0, Always Off. A stored 12 s is 2 s from 10 s and 3 s from 15 s, so it
                // selects index 2.
                _trackBacklightShutoffTime.Value = FindBestMatchIndex(_backlightShutoffList, _chassis.BacklightTimeout);
                trackBacklightShutoffTime_ValueChanged(this, new EventArgs());   //trigger a valuechanged event to update time
                #endregion
                
                #region message store
                // The chained assignment seeds _messageStorePrevText with the loaded text, so a
                // revert in TextChanged before any key press returns to the chassis value.
                _tbMessageStore.Text = _messageStorePrevText = _chassis.MessageStore;
                #endregion

                #region logging interval
                // FindBestMatchIndex returns the nearest preset, so exactness is checked
                // separately. Only an exact match selects a preset; anything else opens Custom.
                int closestIndex = FindBestMatchIndex(_loggingIntervalList, _chassis.LoggingInterval);
                // Example: a stored 7 s gives index 8 (6 s) from FindBestMatchIndex, but the 1 s
                // difference sends it to Custom. A stored zero also goes to Custom, because the
                // list has no zero entry and its fallback index 0 is 100 ms.
                if ((_loggingIntervalList[closestIndex] - _chassis.LoggingInterval).TotalMilliseconds == 0)
                {
                    _trackLoggingInterval.Value = closestIndex;
                    // In preset mode the custom textbox is filled from the saved application
                    // setting rather than from the chassis, so choosing Custom later starts from
                    // that setting's text.
                    _tbLoggingInterval.Text = Settings.Default.CustomLoggingInterval;
                }
                else
                {
                    // Minutes are total minutes, not the Minutes component: 90 s is shown as
                    // "01:30".
                    _tbLoggingInterval.Text = String.Format("{0:D2}:{1:D2}", (Int32)_chassis.LoggingInterval.TotalMinutes, _chassis.LoggingInterval.Seconds);
                    // Maximum is the extra position (27), which selects Custom.
                    _trackLoggingInterval.Value = _trackLoggingInterval.Maximum;
                }
                // In Custom mode this call also caps a stored interval above one hour at one hour.
                _trackLoggingInterval_ValueChanged(this, new EventArgs());   //trigger a valuechanged event to update time
                #endregion

                #region CPLD Version
                try
                {
                    // A chassis that throws NotSupportedException here hides both the value and
                    // its header; other exceptions are traced and leave both labels as the
                    // designer set them.
                    _lblCPLDVersion.Text = _chassis.CPLDVersion.ToString();
                    _lblCPLDVersion.Visible = true;
                    _lblCPLDVersionHeader.Visible = true;
                }
                catch (NotSupportedException)
                {
                    _lblCPLDVersion.Visible = false;
                    _lblCPLDVersionHeader.Visible = false;
                }
                catch (Exception UnexpectedException) //handle unspecified exceptions
                {
                    Trace.TraceError(UnexpectedException.Message);
                }
                #endregion

                #region available screens
                try
                {
                    // Enabled and visible are set before the reads, so the NotSupportedException
                    // branch, reached if either list read throws, is the only path that turns them
                    // off.
                    _lblAvailableScreens.Enabled = true;
                    _lblScreenEnabled.Enabled = true;
                    _btnEditAvailableScreens.Visible = true;

                    // Counts from the chassis fill the localized enabled-of-available format, with
                    // the enabled count first.
                    string screensAvailable = _chassis.AvailableScreenList.Count.ToString();
                    string screensEnabled = _chassis.ScreensEnabled.Count.ToString();
                    _lblScreenEnabled.Text = string.Format( Resources.ScreensEnabledOfAvailable, screensEnabled, screensAvailable );

                    // The count label is refreshed from barometric module property changes,
                    // because those can change the available screen list.
                    foreach ( GarvoNia.Modules.ModuleBase module in _chassis.Modules )
                    {
                        // Only barometric modules get the handler attached here.
                        if ( module is GarvoNia.Modules.sytaZoModules.ModuleBARO )
                        {
                            module.LANMEREX_PropertyChanged += new LANMEREX_PropertyChangedEventHandler( moduleBaro_PropertyChanged );
                        }
                    }
                }
                    
                catch (NotSupportedException)
                {
                    _lblAvailableScreens.Enabled = false;
                    _lblScreenEnabled.Enabled = false;
                    _lblScreenEnabled.Text = Resources.ScreensEnabledNotSupported;
                    _btnEditAvailableScreens.Visible = false;
                }
                catch (Exception) { }
                #endregion

                #region Display the screen
                try
                {
                    // The first assignment raises CheckedChanged only if the box was already
                    // checked, and that handler writes false to the chassis. The second then
                    // writes the real value.
                    _ckShowScreenNumber.Checked = false;
                    _ckShowScreenNumber.Checked = _chassis.ShowScreenNumber;
                }
                catch (NotSupportedException)
                {
                    // When the feature is unsupported, the box and its label are disabled, and the
                    // box stays unchecked from the first assignment above.
                    _lblShowScreenNumber.Enabled = false;
                    _ckShowScreenNumber.Enabled = false;
                }
                catch (Exception) { }
                #endregion

                #region run tags
                try
                {
                    // Raises CheckedChanged when the state changes; the handler writes the same
                    // value back and sets the predefined-tags box from the chassis.
                    _ckEnableRunTags.Checked = _chassis.RunTagsEnabled;
                    // The CheckedChanged handler fired above already set this; recomputing also
                    // respects a disabled master checkbox.
                    _ckPredefinedRunTags.Enabled = _ckEnableRunTags.Checked && _ckEnableRunTags.Enabled;

                    if (_ckPredefinedRunTags.Enabled)
                    {
                        _ckPredefinedRunTags.Checked = _chassis.RunTagListEnabled;
                    }

                    // The edit button is usable only when both run tags and the predefined list
                    // are on in the chassis.
                    if (!_chassis.RunTagsEnabled || !_chassis.RunTagListEnabled)
                        _btnEditPredefinedRunTags.Enabled = false;
                }
                catch (Exception)
                {
                    // Any failure reading the run-tag settings unchecks the whole group and greys
                    // it out.
                    _ckEnableRunTags.Checked = false;
                    _ckEnableRunTags.Enabled = false;
                    _ckPredefinedRunTags.Checked = false;
                    _ckPredefinedRunTags.Enabled = false;
                    _lblEnableRunTags.Enabled = false;
                    _lblPredefinedRunTags.Enabled = false;
                    _btnEditPredefinedRunTags.Enabled = false;
                }
                #endregion

                #region Show Message Store at Startup
                try
                {
                    // Raises CheckedChanged, which writes the same value back while the box is
                    // enabled.
                    _ckShowMessageStoreAtStartup.Checked = _chassis.ShowCustomStartupScreen;
                }
                catch (NotSupportedException)
                {
                    _lblShowMessageStoreAtStartup.Enabled = false;
                    _ckShowMessageStoreAtStartup.Enabled = false;
                    _ckShowMessageStoreAtStartup.Checked = false;
                }
                #endregion

                // Requires _firmwareManager and _chassis, both set above.
                AvailableFirmwareChanged();
                // Reached only when every region above finished without throwing.
                retVal = true;
            }
            catch (InvalidCastException cast)
            {
                // Only InvalidCastException is caught here; any other exception that escapes a
                // region propagates to the caller of Init.
                Trace.TraceError(cast.Message);
            }

            // True only if every step completed; an InvalidCastException is traced and reported as
            // false.
            return retVal;
        }

        // updates when available screens changes
        void moduleBaro_PropertyChanged( LANMEREX_PropChangedEventArgs e )
        {
            // A disabled label means screens are not supported, so the text set in Init is left
            // alone.
            if ( _lblScreenEnabled.Enabled )
            {
                // Sender is the module whose property changed; events from anything that is not a
                // barometric module are ignored.
                GarvoNia.Modules.sytaZoModules.ModuleBARO module = e.Sender as GarvoNia.Modules.sytaZoModules.ModuleBARO;
                if ( null != module )
                {
                    string screensAvailable = _chassis.AvailableScreenList.Count.ToString();
                    string screensEnabled = _chassis.ScreensEnabled.Count.ToString();
                    _lblScreenEnabled.Text = string.Format( Resources.ScreensEnabledOfAvailable, screensEnabled, screensAvailable );
                } 
            }
        }

        /// <summary>
        /// _firmwareManager is null afterwards, so AvailableFirmwareChanged and
        /// ApplicationSettingsChanged must not be called after Deinit.
        /// </summary>
        public override void Deinit()
        {
            // The guard lets a second Deinit skip the firmware unsubscribe instead of
            // dereferencing null.
            if (_firmwareManager != null && _firmwareEventHandler != null)
                _firmwareManager.FirmwareChanged -= _firmwareEventHandler;
            _firmwareManager = null;
            _firmwareEventHandler = null;
            // Removal is attempted on every module, barometric or not. A new delegate wrapping the
            // same method matches the one Init added, because delegate equality compares target
            // and method.
            if (_chassis != null)
                foreach ( GarvoNia.Modules.ModuleBase module in _chassis.Modules )
                    module.LANMEREX_PropertyChanged -= new LANMEREX_PropertyChangedEventHandler( moduleBaro_PropertyChanged );
        }

        /// <summary>
        /// Subscribed in Init and removed in Deinit. The body takes no action, so the update label
        /// changes only through AvailableFirmwareChanged and ApplicationSettingsChanged.
        /// </summary>
        private void _firmwareManager_FirmwareChanged(object sender, FirmwareManager.FirmwareEventArgs e)
        {
        } // _firmwareManager_FirmwareChanged()

        #endregion

        #region sub-functions
        /// <summary>
        /// Given a list of timespans and a timespan, determine which if the preset timespans is the closest match.
        /// The closest match is defined as the timespan closest in time ( if they have the same sign) followed by
        /// the lower timespan
        /// </summary>
        int FindBestMatchIndex( List<TimeSpan> timespans, TimeSpan timeSpan )
        {
            // The candidate must share the input's sign class: both positive, or both exactly
            // zero. Negative entries such as the -1 s "Always Off" preset are therefore never
            // chosen by distance. A negative input finds no candidate and returns 0, which in the
            // backlight list is that -1 s entry. The strict "<" sends ties to the earlier, lower
            // preset: 11 s against the logging list is 1 s from both 10 s and 12 s and yields 10 s
            // (index 9). Example: 25 s against the auto shutoff list gives diffs of -5 s (30 s)
            // and -20 s (45 s), so index 0.
            int bestMatchIndex = 0;

            // MinValue returns 0 before any subtraction, because MinValue minus a positive preset
            // would overflow.
            if ( timeSpan > TimeSpan.MinValue )
            {
                // Starting at MaxValue lets the first eligible entry win; if no entry is eligible,
                // the index stays 0.
                TimeSpan lowestTimeSpan = TimeSpan.MaxValue;
                for ( int index = 0; index < timespans.Count; index++ )
                {
                    // Signed difference, input minus preset. Only its magnitude decides the match,
                    // and the sign matters only for the exact-match test.
                    TimeSpan lowestCurrent = timeSpan - timespans[ index ];
                    if ( Math.Abs( lowestCurrent.TotalMilliseconds ) < Math.Abs( lowestTimeSpan.TotalMilliseconds ) &&
                        ( ( (timeSpan.TotalMilliseconds > 0) && (timespans[index].TotalMilliseconds > 0) ) ||
                        ( (timeSpan.TotalMilliseconds == 0) && (timespans[index].TotalMilliseconds == 0) ) ) )
                    {
                        bestMatchIndex = index;
                        lowestTimeSpan = timeSpan - timespans[ index ];

                        // An exact match cannot be beaten, so the search stops.
                        if ( 0 == lowestTimeSpan.TotalMilliseconds )
                        {
                            break;
                        }
                    }
                }
            }

            return bestMatchIndex;
        }

        /// <summary>
        /// Plain duration text, used for the two shutoff labels, where zero means Always On.
        /// </summary>
        private String TimeSpanShortString(TimeSpan timeSpan)
        {
            return TimeSpanShortString(timeSpan, false);
        }

        /// <summary>
        /// With returnHertz true, values under one second become rates and zero becomes "0"; only
        /// the logging label uses this form.
        /// </summary>
        private String TimeSpanShortString(TimeSpan timeSpan, Boolean returnHertz)
        {
            //Always on
            if (!returnHertz && timeSpan.TotalSeconds == 0)
                return "Always On";

            if (timeSpan.TotalSeconds == -1)
                return "Always Off";

            if (returnHertz && timeSpan.TotalMilliseconds == 0)
                return "0";

            String seconds;
            // Plural only above 1, so a zero count takes the singular word. Minutes, hours and
            // days are singular only at exactly 1.
            if (timeSpan.Seconds > 1)
            {
                seconds = "seconds";
            }
            else
            {
                seconds = "second";
            }

            String minutes;
            if (timeSpan.Minutes == 1)
            {

                minutes = "minute";
            }
            else
            {
                minutes = "minutes";
            }

            String hours;
            if (timeSpan.Hours == 1)
            {

                hours = "hour";
            }
            else
            {
                hours = "hours";
            }

            String days;
            if (timeSpan.Days == 1)
            {

                days = "day";
            }
            else
            {
                days = "days";
            }
            String str = timeSpan.ToString();
            // Rate is 1 / seconds, rounded: 200 ms gives 5 and 500 ms gives 2. timeSpan.Seconds is
            // 0 below one second, so the unit word is always "second".
            if (returnHertz && timeSpan.TotalMilliseconds < 1000 && timeSpan.TotalMilliseconds > 0)
            {
                str = (1 / (timeSpan.TotalMilliseconds / 1000)).ToString("F0") + " per " + seconds;
            }
            else if (timeSpan.TotalSeconds < 60)
            {
                // Under a minute: 45 s gives "45 seconds" and 1 s gives "1 second". Negative
                // values other than -1 s also land in this branch.
                str = String.Format("{0} {1}", timeSpan.Seconds, seconds);
            }
            else if (timeSpan.TotalMinutes < 60)
            {
                // 90 s gives "1 minute 30 seconds"; zero components are left out, so 1 h gives "1
                // hour".
                str = String.Format("{0} {1}", timeSpan.Minutes, minutes);

                if (timeSpan.Seconds != 0)
                    str += String.Format(" {0} {1}", timeSpan.Seconds, seconds);
            }
            else if (timeSpan.TotalHours < 24)
            {
                // An hour or more but less than a day: 1 h 30 min gives "1 hour 30 minutes".
                str = String.Format("{0} {1}", timeSpan.Hours, hours);

                if (timeSpan.Minutes != 0)
                    str += String.Format(" {0} {1}", timeSpan.Minutes, minutes);

                if (timeSpan.Seconds != 0)
                    str += String.Format(" {0} {1}", timeSpan.Seconds, seconds);
            }
            else if (timeSpan.TotalMilliseconds >= 1000)
            {
                // A day or more: 1 day 2 h gives "1 day 2 hours". The Days component is used, so
                // the hour part never exceeds 23.
                str = String.Format("{0} {1}", timeSpan.Days, days);

                if (timeSpan.Hours != 0)
                    str += String.Format(" {0} {1}", timeSpan.Hours, hours);

                if (timeSpan.Minutes != 0)
                    str += String.Format(" {0} {1}", timeSpan.Minutes, minutes);

                if (timeSpan.Seconds != 0)
                    str += String.Format(" {0} {1}", timeSpan.Seconds, seconds);
            }
            return str;
        }

        /// <summary>
        /// Reads the product ID and firmware major/minor from the chassis on each call, so the
        /// label follows the chassis's current firmware.
        /// </summary>
        public override void AvailableFirmwareChanged()
        {
            // Shown only when the manager reports an update for this product ID and firmware
            // major/minor.
            _lblFirmwareUpdate.Visible = _firmwareManager.UpdateAvailable(_chassis.ProductID, _chassis.FirmwareVersionMajor,
                _chassis.FirmwareVersionMinor);
        } // AvailableFirmwareChanged()

        /// <summary>
        /// An application settings change reruns the firmware update check; nothing else on the
        /// page is refreshed.
        /// </summary>
        public override void ApplicationSettingsChanged()
        {
            AvailableFirmwareChanged();
        }

        #endregion

        #region Event Handlers
        #region auto shutoff

        private void trackAutoShutoffTime_ValueChanged(object sender, EventArgs e)
        {
            // Writes the preset to the chassis first, then labels it. Value indexes the list
            // directly, so the range set in Init must match the list length.
            _chassis.AutoshutoffTimeout = _autoShutoffList[_trackAutoShutoffTime.Value];
            lblAutoShutoffTime.Text = TimeSpanShortString(_autoShutoffList[_trackAutoShutoffTime.Value]);
        }
        #endregion
        #region Backlight shutoff

        private void trackBacklightShutoffTime_ValueChanged(object sender, EventArgs e)
        {
            // Index 0 writes -1 s (Always Off) and index 14 writes zero (Always On).
            _chassis.BacklightTimeout = _backlightShutoffList[_trackBacklightShutoffTime.Value];
            lblBacklightShutoffTime.Text = TimeSpanShortString(_backlightShutoffList[_trackBacklightShutoffTime.Value]);
        }
        #endregion
        #region Logging Interval

        private void _trackLoggingInterval_ValueChanged(object sender, EventArgs e)
        {
            // Positions below Maximum are presets; only Maximum itself is Custom.
            if ( _trackLoggingInterval.Value < _trackLoggingInterval.Maximum )
            {
                _chassis.LoggingInterval = _loggingIntervalList[_trackLoggingInterval.Value ];
                // Shown as a rate under one second, so index 0 (100 ms) reads "10 per second", and
                // as a duration from 1 s up.
                _lblLoggingInterval.Text = TimeSpanShortString(_loggingIntervalList[_trackLoggingInterval.Value ], true);
                // Disabled in preset mode so its TextChanged, Validating and Validated handlers
                // all skip their work.
                _tbLoggingInterval.Enabled = false;
                _lblCustomIntervalFormat.Enabled = false;
            }
            else
            {
                // Custom mode allows at most one hour, the same ceiling as the textbox check.
                if (_chassis.LoggingInterval.TotalSeconds > 3600)
                {
                    _chassis.LoggingInterval = new TimeSpan(1, 0, 0);   //set to hour max
                }

                _tbLoggingInterval.Enabled = true;
                _lblCustomIntervalFormat.Enabled = true;
                _lblLoggingInterval.Text = Resources.Custom;
                // The textbox is enabled now, so ValidateChildren runs its Validating and
                // Validated handlers. Valid custom text is applied to the chassis at once; invalid
                // text shows the range message.
                _validateForm();
            }

            // Recording time is recomputed from the chassis after either branch.
            UpdateRecordingTime();
        }
        #endregion

        #region "MessageStore / Serial Number"

        /// <summary>
        /// The serial-number handlers below are wired in the designer but have empty bodies, so the
        /// serial textbox changes nothing on the chassis.
        /// </summary>
        private void _lblSerialNumber_DoubleClick(object sender, EventArgs e)
        {
        }

        private void _tbSerialNumber_Leave(object sender, EventArgs e)
        {
        }

        private void _tbSerialNumber_TextChanged(object sender, EventArgs e)
        {
        }

        private void _tbSerialNumber_Validated(object sender, EventArgs e)
        {
        }

        private void _tbSerialNumber_Validating(object sender, CancelEventArgs e)
        {
        }


        #endregion
        #region Lock Features
        private void _btnChangeAdminPassword_Click(object sender, EventArgs e)
        {
            // The dialog receives the serial number and the current admin password in both of its
            // last two arguments; the result is read from its Password property after it closes.
            ChangePassword password = new ChangePassword( _chassis.SerialNumber, _chassis.AdminPassword, _chassis.AdminPassword );
            password.Text = "Change Admin Password";
            password._lblMessage.Text = "Setting a password on CrystalControl will prevent unauthorized users from making any changes to the configuration of the chassis, including userspans, units, and messages.";
            password._lblWarning.Text = "WARNING: Do not lose your password, as it can only be removed by contacting the factory.";
            password.Owner = this;
            // OK sets the new password, Ignore removes it through the chassis, and any other
            // result, such as Cancel, leaves it unchanged.
            DialogResult dr = password.ShowDialog();

            // update info
            if ( DialogResult.OK == dr )
            {
                _chassis.AdminPassword = password.Password;
            }
            else if ( DialogResult.Ignore == dr ) // remove
            {
                _chassis.RemoveAdminPassword();
            }
            // Disposed explicitly because a form shown with ShowDialog is hidden, not disposed,
            // when it closes.
            password.Dispose();

            _pbAdminPassword.Image = _chassis.AdminPassword == 0 ? Resources.CC_GUI_unlock : Resources.CC_GUI_lock;
            _btnChangeAdminPassword.Text = _chassis.AdminPassword == 0 ? Resources.SetPassword : Resources.ChangePassword;
        }

        private void _btnChangeLockoutPassword_Click(object sender, EventArgs e)
        {
            // Passes 0 where the admin dialog passes the admin password, and hides the
            // forgot-password button.
            ChangePassword password = new ChangePassword( _chassis.SerialNumber, 0, _chassis.ScreenLockPassword );
            password._btnForgotPassword.Visible = false;
            password.Text = "Change Screen Lock Password";
            password._lblMessage.Text = "Setting a screen lock on the sytaZo will prevent unauthorized users from making any changes to the chassis, including start/stop recording, units, and zeroing a pressure module.";
            password._lblWarning.Text = "WARNING: Do not lose your password, as it can only be removed from CrystalControl.";
            password.Owner = this;
            // The screen-lock dialog offers no remove result; only OK changes the value.
            if ( DialogResult.OK == password.ShowDialog() )
            {
                _chassis.ScreenLockPassword = password.Password;
            }
            password.Dispose();
            // The icon and caption are refreshed from the chassis whatever the dialog returned.
            _pbScreenLockPassword.Image = _chassis.ScreenLockPassword == 0 ? Resources.CC_GUI_unlock : Resources.CC_GUI_lock;
            _btnChangeLockoutPassword.Text = _chassis.ScreenLockPassword == 0 ? Resources.SetPassword : Resources.ChangePassword;
        }

        /// <summary>
        /// Wired to the button that the constructor detaches; the body is empty.
        /// </summary>
        private void _btnGenUnlock_Click(object sender, EventArgs e)
        {
        }
        #endregion
        #region MessageStore
        private void _tbMessageStore_Validated(object sender, EventArgs e)
        {
            // Trimming resets the caret; restoring the old position keeps the cursor where the
            // user left it. The TextBox clamps it if the text got shorter.
            int selectionStart = _tbMessageStore.SelectionStart;
            _tbMessageStore.Text = _tbMessageStore.Text.Trim();
            _tbMessageStore.SelectionStart = selectionStart;

            // The chassis receives the trimmed text with any CRLF line break left as two
            // characters.
            _chassis.MessageStore = _tbMessageStore.Text;
        }

        private void _tbMessageStore_Validating(object sender, CancelEventArgs e)
        {
            // Uses the same normalising as TextChanged, so both checks count characters the same
            // way.
            String str = _tbMessageStore.Text.Trim().Replace("\r\n", "\n");

            // ">= 33" is the same 32-character rule as in TextChanged, checked again on focus
            // loss.
            if (str.Length >= 33)
            {
                // Canceling keeps focus in the textbox and skips Validated, so nothing is written
                // to the chassis.
                CrystalMessageBox.Show("Message Store must be 32 characters or less");
                e.Cancel = true;
            }
        }

        private void _tbMessageStore_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Captured before the key is applied, so TextChanged can roll back to it.
            _messageStorePrevText = _tbMessageStore.Text;

            String str = _tbMessageStore.Text.Trim().Replace("\r\n", "\n");

            // Enter is swallowed once the text already holds one line break, which caps the
            // message at two lines.
            if (e.KeyChar == '\r')
            {
                // Counted on trimmed text: "abc\r\n" trims to "abc" and splits into one piece, so
                // Enter is allowed; "ab\r\ncd" splits into two, so Enter is swallowed.
                String[] strs = str.Split('\n');

                if (strs.Length == 2)
                    e.Handled = true;
            }
        }

        private void _tbMessageStore_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Ctrl+A selects the whole message.
            if (e.Control && e.KeyCode == Keys.A)
                _tbMessageStore.SelectAll();
        }

        private void _tbMessageStore_TextChanged(object sender, EventArgs e)
        {
            // Stopping here and re-enabling at the end restarts the 2 s countdown on every user
            // edit.
            _timerValidate.Stop();

            // The caret position is taken before any revert and restored after it.
            int selectionStart = _tbMessageStore.SelectionStart;

            String str = _tbMessageStore.Text.Trim().Replace("\r\n", "\n");

            // The limit is 32 characters after trimming and turning CRLF into LF, so a line break
            // counts as one character. The revert restores the text captured in KeyPress, so the
            // key that crossed the limit is undone.
            if (str.Length > 32)
            {
                CrystalMessageBox.Show("Message Store must be 32 characters or less");
                // Assigning Text raises TextChanged again, nested inside this call, before the
                // caret is restored.
                _tbMessageStore.Text = _messageStorePrevText;
                _tbMessageStore.SelectionStart = selectionStart;
                _tbMessageStore.Focus();
            }

            // Setting Text in code resets Modified, so the revert above and the value loaded in
            // Init do not arm the timer. Only user edits do.
            _timerValidate.Enabled = _tbMessageStore.Modified;
        }
        #endregion
        #region "Logging Interval"
        private void _tbLoggingInterval_TextChanged(object sender, EventArgs e)
        {
            _timerValidate.Stop();
            // Armed only while the textbox is enabled, that is, in Custom mode; in preset mode the
            // setting text loaded by Init does not start the timer.
            _timerValidate.Enabled = _tbLoggingInterval.Enabled;
        }

        private void _tbLoggingInterval_Validated(object sender, EventArgs e)
        {
            TimeSpan timeSpan;
            // Runs only after Validating has passed, so the value here is already within 1 s to 1
            // h.
            if (_tbLoggingInterval.Enabled && ConvertLoggingInterval(_tbLoggingInterval.Text, out timeSpan))
            {
                _chassis.LoggingInterval = timeSpan;
                UpdateRecordingTime();
            }
        }

        private void _tbLoggingInterval_Validating(object sender, CancelEventArgs e)
        {
            if (_tbLoggingInterval.Enabled)
            {
                // Validation is running now, so any pending debounce is dropped.
                _timerValidate.Enabled = false;
                try
                {
                    TimeSpan timeSpan;
                    if (!ConvertLoggingInterval(_tbLoggingInterval.Text, out timeSpan))
                    {
                        // Throwing sends parse failures and range failures through the single
                        // catch below.
                        throw new FormatException();
                    }

                    // The accepted range is 1 s to 3600 s inclusive: "00:00" fails, "60:00"
                    // passes, "60:01" fails.
                    if ( timeSpan.TotalSeconds < 1 || timeSpan.TotalSeconds > 3600 )
                    {
                        throw new FormatException();
                    }
                }
                catch (FormatException)
                {
                    e.Cancel = true;
                    CrystalMessageBox.Show( 
                        "Please enter a valid custom logging interval between 1 second and 1 hour", 
                        "Custom Logging Interval", MessageBoxButtons.OK );
                    // The whole entry is selected and focused so the user can retype it at once.
                    _tbLoggingInterval.SelectAll();
                    _tbLoggingInterval.Focus();
                }
            }
        }

        bool ConvertLoggingInterval(String strTimespan, out TimeSpan result)
        {
            bool retVal = false;
            // Takes the first "digits:digits" anywhere in the text. With no match the groups are
            // empty, Convert.ToInt32("") throws FormatException, and the result is false. Seconds
            // above 59 roll into minutes: "01:90" becomes 2 min 30 s (150 s). Digit runs too long
            // for Int32 throw OverflowException and also give false.
            Match match = Regex.Match( strTimespan, @"(\d+):(\d+)" );
            // Zero duration on failure; callers check the return value before using it.
            result = new TimeSpan( );

            try
            {
                // Groups 1 and 2 are the minute and second digit runs; with no match, both are
                // empty strings.
                int minutes = Convert.ToInt32( match.Groups[ 1 ].Value );
                int seconds = Convert.ToInt32( match.Groups[ 2 ].Value );
                // The TimeSpan constructor normalises, so "60:00" is 3600 s, exactly the custom
                // ceiling.
                result = new TimeSpan( 0, minutes, seconds );
                retVal = true;
            }
            catch ( Exception )
            {
                retVal = false;
            }

            return retVal;
        }

        #endregion

        #region available screens
        private void _btnEditAvailableScreens_Click(object sender, EventArgs e)
        {
            // The screen dialog is given the chassis itself; only OK copies its enabled list and
            // order back.
            ConfigScreensForm screenForm = new ConfigScreensForm(_chassis);
            screenForm.Owner = this;
            DialogResult dr = screenForm.ShowDialog();

            // update info
            if ( DialogResult.OK == dr )
            {
                _chassis.ScreensEnabled = screenForm.EnabledScreens;
                _chassis.ScreenOrder = screenForm.ScreenOrder;

                _lblScreenEnabled.Text = String.Format(Resources.ScreensEnabledOfAvailable,
                    _chassis.ScreensEnabled.Count.ToString(), _chassis.AvailableScreenList.Count.ToString());

                // Enabled screens feed CalculateRecordingTime, so the estimate is refreshed.
                UpdateRecordingTime();
            }
            // Disposed whatever the result, after its properties have been read.
            screenForm.Dispose();
        }
        #endregion

        #region Show MessageStore Screen
        private void _ckEnableRunTags_CheckedChanged(object sender, EventArgs e)
        {
            // The chassis is written only while the box is enabled, so forced states set in Init's
            // error path are not pushed to it.
            if ( _ckEnableRunTags.Enabled )
            {
                _chassis.RunTagsEnabled = _ckEnableRunTags.Checked;
            }

            if (_chassis.RunTagsEnabled)
            {
                // Enabling first lets the Checked assignment below reach the chassis through the
                // predefined-tags handler.
                _ckPredefinedRunTags.Enabled = true;
                _ckPredefinedRunTags.Checked = _chassis.RunTagListEnabled;
            }
            else
            {
                // Disabling before unchecking matters. The predefined-tags handler then sees
                // Enabled false and does not write false over the chassis's stored
                // RunTagListEnabled.
                _ckPredefinedRunTags.Enabled = false;
                _ckPredefinedRunTags.Checked = false;
            }
        }
        
        private void _ckShowScreenNumber_CheckedChanged(object sender, EventArgs e)
        {
            // Any exception from the write is swallowed, and the box keeps the clicked state.
            try { _chassis.ShowScreenNumber = _ckShowScreenNumber.Checked; }
            catch {}
        }

        private void _ckPredefinedRunTags_CheckedChanged(object sender, EventArgs e)
        {
            // The chassis is written only while enabled. The edit button follows the check state
            // either way.
            if ( _ckPredefinedRunTags.Enabled )
            {
                _chassis.RunTagListEnabled = _ckPredefinedRunTags.Checked;
            }
            // The edit button follows the check state even while the box is disabled, so it greys
            // out along with it.
            _btnEditPredefinedRunTags.Enabled = _ckPredefinedRunTags.Checked;
        }

        private void _ckShowMessageStoreAtStartup_CheckedChanged(object sender, EventArgs e)
        {
            // When the feature is unsupported the box is disabled, so clearing it in Init does not
            // reach the chassis.
            if (_ckShowMessageStoreAtStartup.Enabled)
            {
                _chassis.ShowCustomStartupScreen = _ckShowMessageStoreAtStartup.Checked;    
            }
        }
        #endregion
        #region Run Tags
        private void _btnEditPredefinedRunTags_Click(object sender, EventArgs e)
        {
            // The dialog's RunTags array is filled slot by slot from the chassis, so it must have
            // at least as many slots as the chassis array.
            EditRunTags runTagForm =new EditRunTags();
            runTagForm.Owner = this;

            // init the run tags.
            for ( int tagI = 0; tagI < _chassis.RunTags.Length; tagI++ )
            {
                runTagForm.RunTags[ tagI ] = _chassis.RunTags[ tagI ];
            }

            if ( DialogResult.OK == runTagForm.ShowDialog() )
            {
                // On OK the dialog's whole array is handed to the chassis; any other result leaves
                // the chassis tags as they were.
                _chassis.RunTags = runTagForm.RunTags;
            }
            runTagForm.Dispose();
        }
        #endregion

        #endregion

        #region Calculations
        /// <summary>
        /// Called after changes that affect the estimate: the logging interval and the enabled
        /// screens.
        /// </summary>
        private void UpdateRecordingTime()
        {
            // The chassis formats the estimate from the enabled screens and the two resource
            // strings.
            String str = _chassis.CalculateRecordingTime( _chassis.ScreensEnabled, Resources.RecordingTime, Resources.RecordingNotAvailable );

            // An empty result from the chassis means the maximum point count is unknown.
            if ( str == String.Empty )
            {
                str = Resources.DataPointsMaxUnknown;
            }

            _lblRecordingTime.Text = str;
        }
        #endregion

        protected override void Dispose( bool disposing )
        {
            // components holds only designer components such as the tooltip; the validation timer
            // is created outside it, so it is disposed separately below.
            if ( disposing && (components != null) )
            {
                components.Dispose();
            }
            if ( disposing )
                _timerValidate.Dispose();
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer-built layout: each control is created, given localized properties from the
        /// form's resource file, placed in tableLayoutPanel1 by column and row, and has its event
        /// handlers wired. The three trackbars start with Minimum and Value at -1 and no tick
        /// marks, which Init replaces with list-based ranges. The form itself is borderless, with
        /// no control box, icon or taskbar entry, and is double-buffered. Its Validating event is
        /// wired to ConfigChassisNVForm_Validating.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.Label label1;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigChassisNVForm));
            System.Windows.Forms.Label label2;
            System.Windows.Forms.Label label4;
            System.Windows.Forms.Label label5;
            System.Windows.Forms.Label label6;
            System.Windows.Forms.Label label8;
            System.Windows.Forms.Panel panel2;
            System.Windows.Forms.Label label3;
            System.Windows.Forms.Label _lblAdminPassword;
            System.Windows.Forms.Panel panel6;
            System.Windows.Forms.Label label7;
            this.lblBacklightShutoffTime = new System.Windows.Forms.Label();
            this._trackBacklightShutoffTime = new System.Windows.Forms.TrackBar();
            this._pbScreenLockPassword = new System.Windows.Forms.PictureBox();
            this._btnChangeLockoutPassword = new System.Windows.Forms.Button();
            this._lblShowMessageStoreAtStartup = new System.Windows.Forms.Label();
            this._lblLoggingInterval = new System.Windows.Forms.Label();
            this._trackLoggingInterval = new System.Windows.Forms.TrackBar();
            this.adminPasswordPanel = new System.Windows.Forms.Panel();
            this._btnGenUnlock = new System.Windows.Forms.Button();
            this._pbAdminPassword = new System.Windows.Forms.PictureBox();
            this._btnChangeAdminPassword = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._lblModel = new System.Windows.Forms.Label();
            this._lblFirmwareVersion = new System.Windows.Forms.Label();
            this._tbMessageStore = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblAutoShutoffTime = new System.Windows.Forms.Label();
            this._trackAutoShutoffTime = new System.Windows.Forms.TrackBar();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel8 = new System.Windows.Forms.Panel();
            this._tbSerialNumber = new System.Windows.Forms.TextBox();
            this._lblSerialNumber = new System.Windows.Forms.Label();
            this._lblFirmwareUpdate = new System.Windows.Forms.Label();
            this.panel9 = new System.Windows.Forms.Panel();
            this._lblCPLDVersion = new System.Windows.Forms.Label();
            this._lblCPLDVersionHeader = new System.Windows.Forms.Label();
            this._lblAvailableScreens = new System.Windows.Forms.Label();
            this._lblShowScreenNumber = new System.Windows.Forms.Label();
            this.panel4 = new System.Windows.Forms.Panel();
            this._lblRecordingTime = new System.Windows.Forms.Label();
            this._tbLoggingInterval = new System.Windows.Forms.MaskedTextBox();
            this._lblCustomIntervalFormat = new System.Windows.Forms.Label();
            this._ckShowScreenNumber = new System.Windows.Forms.CheckBox();
            this._lblEnableRunTags = new System.Windows.Forms.Label();
            this._ckEnableRunTags = new System.Windows.Forms.CheckBox();
            this._lblPredefinedRunTags = new System.Windows.Forms.Label();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this._ckPredefinedRunTags = new System.Windows.Forms.CheckBox();
            this._btnEditPredefinedRunTags = new System.Windows.Forms.Button();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this._lblScreenEnabled = new System.Windows.Forms.Label();
            this._btnEditAvailableScreens = new System.Windows.Forms.Button();
            this.panel5 = new System.Windows.Forms.Panel();
            this._ckShowMessageStoreAtStartup = new System.Windows.Forms.CheckBox();
            this._toolTip = new System.Windows.Forms.ToolTip(this.components);
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            label4 = new System.Windows.Forms.Label();
            label5 = new System.Windows.Forms.Label();
            label6 = new System.Windows.Forms.Label();
            label8 = new System.Windows.Forms.Label();
            panel2 = new System.Windows.Forms.Panel();
            label3 = new System.Windows.Forms.Label();
            _lblAdminPassword = new System.Windows.Forms.Label();
            panel6 = new System.Windows.Forms.Panel();
            label7 = new System.Windows.Forms.Label();
            panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._trackBacklightShutoffTime)).BeginInit();
            panel6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._pbScreenLockPassword)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._trackLoggingInterval)).BeginInit();
            this.adminPasswordPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._pbAdminPassword)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._trackAutoShutoffTime)).BeginInit();
            this.panel8.SuspendLayout();
            this.panel9.SuspendLayout();
            this.panel4.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            this.panel5.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
            label2.Name = "label2";
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(label6, "label6");
            label6.Name = "label6";
            // 
            // label8
            // 
            resources.ApplyResources(label8, "label8");
            label8.Name = "label8";
            // 
            // panel2
            // 
            this.tableLayoutPanel1.SetColumnSpan(panel2, 2);
            panel2.Controls.Add(this.lblBacklightShutoffTime);
            panel2.Controls.Add(this._trackBacklightShutoffTime);
            resources.ApplyResources(panel2, "panel2");
            panel2.Name = "panel2";
            // 
            // lblBacklightShutoffTime
            // 
            resources.ApplyResources(this.lblBacklightShutoffTime, "lblBacklightShutoffTime");
            this.lblBacklightShutoffTime.Name = "lblBacklightShutoffTime";
            // 
            // _trackBacklightShutoffTime
            // 
            resources.ApplyResources(this._trackBacklightShutoffTime, "_trackBacklightShutoffTime");
            this._trackBacklightShutoffTime.Minimum = -1;
            this._trackBacklightShutoffTime.Name = "_trackBacklightShutoffTime";
            this._trackBacklightShutoffTime.TickStyle = System.Windows.Forms.TickStyle.None;
            this._trackBacklightShutoffTime.Value = -1;
            this._trackBacklightShutoffTime.ValueChanged += new System.EventHandler(this.trackBacklightShutoffTime_ValueChanged);
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // _lblAdminPassword
            // 
            resources.ApplyResources(_lblAdminPassword, "_lblAdminPassword");
            _lblAdminPassword.Name = "_lblAdminPassword";
            // 
            // panel6
            // 
            this.tableLayoutPanel1.SetColumnSpan(panel6, 3);
            panel6.Controls.Add(this._pbScreenLockPassword);
            panel6.Controls.Add(this._btnChangeLockoutPassword);
            resources.ApplyResources(panel6, "panel6");
            panel6.Name = "panel6";
            // 
            // _pbScreenLockPassword
            // 
            resources.ApplyResources(this._pbScreenLockPassword, "_pbScreenLockPassword");
            this._pbScreenLockPassword.Image = Resources.CC_GUI_unlock;
            this._pbScreenLockPassword.Name = "_pbScreenLockPassword";
            this._pbScreenLockPassword.TabStop = false;
            // 
            // _btnChangeLockoutPassword
            // 
            resources.ApplyResources(this._btnChangeLockoutPassword, "_btnChangeLockoutPassword");
            this._btnChangeLockoutPassword.Name = "_btnChangeLockoutPassword";
            this._btnChangeLockoutPassword.UseVisualStyleBackColor = true;
            this._btnChangeLockoutPassword.Click += new System.EventHandler(this._btnChangeLockoutPassword_Click);
            // 
            // label7
            // 
            resources.ApplyResources(label7, "label7");
            label7.Name = "label7";
            // 
            // _lblShowMessageStoreAtStartup
            // 
            resources.ApplyResources(this._lblShowMessageStoreAtStartup, "_lblShowMessageStoreAtStartup");
            this._lblShowMessageStoreAtStartup.Name = "_lblShowMessageStoreAtStartup";
            // 
            // _lblLoggingInterval
            // 
            resources.ApplyResources(this._lblLoggingInterval, "_lblLoggingInterval");
            this._lblLoggingInterval.Name = "_lblLoggingInterval";
            // 
            // _trackLoggingInterval
            // 
            resources.ApplyResources(this._trackLoggingInterval, "_trackLoggingInterval");
            this._trackLoggingInterval.Minimum = -1;
            this._trackLoggingInterval.Name = "_trackLoggingInterval";
            this._trackLoggingInterval.TickStyle = System.Windows.Forms.TickStyle.None;
            this._trackLoggingInterval.Value = -1;
            this._trackLoggingInterval.ValueChanged += new System.EventHandler(this._trackLoggingInterval_ValueChanged);
            // 
            // adminPasswordPanel
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.adminPasswordPanel, 3);
            this.adminPasswordPanel.Controls.Add(this._btnGenUnlock);
            this.adminPasswordPanel.Controls.Add(this._pbAdminPassword);
            this.adminPasswordPanel.Controls.Add(this._btnChangeAdminPassword);
            resources.ApplyResources(this.adminPasswordPanel, "adminPasswordPanel");
            this.adminPasswordPanel.Name = "adminPasswordPanel";
            // 
            // _btnGenUnlock
            // 
            resources.ApplyResources(this._btnGenUnlock, "_btnGenUnlock");
            this._btnGenUnlock.Name = "_btnGenUnlock";
            this._btnGenUnlock.UseVisualStyleBackColor = true;
            this._btnGenUnlock.Click += new System.EventHandler(this._btnGenUnlock_Click);
            // 
            // _pbAdminPassword
            // 
            resources.ApplyResources(this._pbAdminPassword, "_pbAdminPassword");
            this._pbAdminPassword.Image = Resources.CC_GUI_unlock;
            this._pbAdminPassword.Name = "_pbAdminPassword";
            this._pbAdminPassword.TabStop = false;
            // 
            // _btnChangeAdminPassword
            // 
            resources.ApplyResources(this._btnChangeAdminPassword, "_btnChangeAdminPassword");
            this._btnChangeAdminPassword.Name = "_btnChangeAdminPassword";
            this._btnChangeAdminPassword.UseVisualStyleBackColor = true;
            this._btnChangeAdminPassword.Click += new System.EventHandler(this._btnChangeAdminPassword_Click);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(label1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(label6, 0, 9);
            this.tableLayoutPanel1.Controls.Add(label5, 0, 8);
            this.tableLayoutPanel1.Controls.Add(label4, 0, 6);
            this.tableLayoutPanel1.Controls.Add(label2, 0, 3);
            this.tableLayoutPanel1.Controls.Add(label8, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this._lblModel, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this._lblFirmwareVersion, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this._tbMessageStore, 1, 6);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 1, 8);
            this.tableLayoutPanel1.Controls.Add(panel2, 1, 9);
            this.tableLayoutPanel1.Controls.Add(this.panel3, 4, 1);
            this.tableLayoutPanel1.Controls.Add(label3, 0, 10);
            this.tableLayoutPanel1.Controls.Add(_lblAdminPassword, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.adminPasswordPanel, 1, 4);
            this.tableLayoutPanel1.Controls.Add(panel6, 1, 5);
            this.tableLayoutPanel1.Controls.Add(label7, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.panel8, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this._lblFirmwareUpdate, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this.panel9, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this._lblAvailableScreens, 0, 11);
            this.tableLayoutPanel1.Controls.Add(this._lblShowScreenNumber, 0, 12);
            this.tableLayoutPanel1.Controls.Add(this.panel4, 1, 10);
            this.tableLayoutPanel1.Controls.Add(this._ckShowScreenNumber, 1, 12);
            this.tableLayoutPanel1.Controls.Add(this._lblEnableRunTags, 0, 13);
            this.tableLayoutPanel1.Controls.Add(this._ckEnableRunTags, 1, 13);
            this.tableLayoutPanel1.Controls.Add(this._lblPredefinedRunTags, 0, 14);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 1, 14);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel2, 1, 11);
            this.tableLayoutPanel1.Controls.Add(this.panel5, 0, 7);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _lblModel
            // 
            resources.ApplyResources(this._lblModel, "_lblModel");
            this._lblModel.Name = "_lblModel";
            // 
            // _lblFirmwareVersion
            // 
            resources.ApplyResources(this._lblFirmwareVersion, "_lblFirmwareVersion");
            this._lblFirmwareVersion.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
            this._lblFirmwareVersion.Name = "_lblFirmwareVersion";
            // 
            // _tbMessageStore
            // 
            this.tableLayoutPanel1.SetColumnSpan(this._tbMessageStore, 3);
            resources.ApplyResources(this._tbMessageStore, "_tbMessageStore");
            this._tbMessageStore.Name = "_tbMessageStore";
            this._tbMessageStore.TextChanged += new System.EventHandler(this._tbMessageStore_TextChanged);
            this._tbMessageStore.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._tbMessageStore_KeyPress);
            this._tbMessageStore.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this._tbMessageStore_PreviewKeyDown);
            this._tbMessageStore.Validating += new System.ComponentModel.CancelEventHandler(this._tbMessageStore_Validating);
            this._tbMessageStore.Validated += new System.EventHandler(this._tbMessageStore_Validated);
            // 
            // panel1
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.panel1, 2);
            this.panel1.Controls.Add(this.lblAutoShutoffTime);
            this.panel1.Controls.Add(this._trackAutoShutoffTime);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // lblAutoShutoffTime
            // 
            resources.ApplyResources(this.lblAutoShutoffTime, "lblAutoShutoffTime");
            this.lblAutoShutoffTime.Name = "lblAutoShutoffTime";
            // 
            // _trackAutoShutoffTime
            // 
            resources.ApplyResources(this._trackAutoShutoffTime, "_trackAutoShutoffTime");
            this._trackAutoShutoffTime.Minimum = -1;
            this._trackAutoShutoffTime.Name = "_trackAutoShutoffTime";
            this._trackAutoShutoffTime.TickStyle = System.Windows.Forms.TickStyle.None;
            this._trackAutoShutoffTime.Value = -1;
            this._trackAutoShutoffTime.ValueChanged += new System.EventHandler(this.trackAutoShutoffTime_ValueChanged);
            // 
            // panel3
            // 
            this.panel3.BackgroundImage = Resources.sytaZo_400;
            resources.ApplyResources(this.panel3, "panel3");
            this.tableLayoutPanel1.SetColumnSpan(this.panel3, 2);
            this.panel3.Name = "panel3";
            this.tableLayoutPanel1.SetRowSpan(this.panel3, 13);
            // 
            // panel8
            // 
            this.panel8.Controls.Add(this._tbSerialNumber);
            this.panel8.Controls.Add(this._lblSerialNumber);
            resources.ApplyResources(this.panel8, "panel8");
            this.panel8.Name = "panel8";
            // 
            // _tbSerialNumber
            // 
            resources.ApplyResources(this._tbSerialNumber, "_tbSerialNumber");
            this._tbSerialNumber.Name = "_tbSerialNumber";
            this._tbSerialNumber.TextChanged += new System.EventHandler(this._tbSerialNumber_TextChanged);
            this._tbSerialNumber.Leave += new System.EventHandler(this._tbSerialNumber_Leave);
            this._tbSerialNumber.Validating += new System.ComponentModel.CancelEventHandler(this._tbSerialNumber_Validating);
            this._tbSerialNumber.Validated += new System.EventHandler(this._tbSerialNumber_Validated);
            // 
            // _lblSerialNumber
            // 
            resources.ApplyResources(this._lblSerialNumber, "_lblSerialNumber");
            this._lblSerialNumber.Name = "_lblSerialNumber";
            this._lblSerialNumber.DoubleClick += new System.EventHandler(this._lblSerialNumber_DoubleClick);
            // 
            // _lblFirmwareUpdate
            // 
            resources.ApplyResources(this._lblFirmwareUpdate, "_lblFirmwareUpdate");
            this._lblFirmwareUpdate.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
            this.tableLayoutPanel1.SetColumnSpan(this._lblFirmwareUpdate, 2);
            this._lblFirmwareUpdate.Name = "_lblFirmwareUpdate";
            this._toolTip.SetToolTip(this._lblFirmwareUpdate, resources.GetString("_lblFirmwareUpdate.ToolTip"));
            // 
            // panel9
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.panel9, 2);
            this.panel9.Controls.Add(this._lblCPLDVersion);
            this.panel9.Controls.Add(this._lblCPLDVersionHeader);
            resources.ApplyResources(this.panel9, "panel9");
            this.panel9.Name = "panel9";
            // 
            // _lblCPLDVersion
            // 
            resources.ApplyResources(this._lblCPLDVersion, "_lblCPLDVersion");
            this._lblCPLDVersion.Name = "_lblCPLDVersion";
            // 
            // _lblCPLDVersionHeader
            // 
            resources.ApplyResources(this._lblCPLDVersionHeader, "_lblCPLDVersionHeader");
            this._lblCPLDVersionHeader.Name = "_lblCPLDVersionHeader";
            // 
            // _lblAvailableScreens
            // 
            resources.ApplyResources(this._lblAvailableScreens, "_lblAvailableScreens");
            this._lblAvailableScreens.Name = "_lblAvailableScreens";
            // 
            // _lblShowScreenNumber
            // 
            resources.ApplyResources(this._lblShowScreenNumber, "_lblShowScreenNumber");
            this._lblShowScreenNumber.Name = "_lblShowScreenNumber";
            // 
            // panel4
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.panel4, 3);
            this.panel4.Controls.Add(this._lblRecordingTime);
            this.panel4.Controls.Add(this._tbLoggingInterval);
            this.panel4.Controls.Add(this._lblCustomIntervalFormat);
            this.panel4.Controls.Add(this._lblLoggingInterval);
            this.panel4.Controls.Add(this._trackLoggingInterval);
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.Name = "panel4";
            // 
            // _lblRecordingTime
            // 
            resources.ApplyResources(this._lblRecordingTime, "_lblRecordingTime");
            this._lblRecordingTime.Name = "_lblRecordingTime";
            // 
            // _tbLoggingInterval
            // 
            resources.ApplyResources(this._tbLoggingInterval, "_tbLoggingInterval");
            this._tbLoggingInterval.InsertKeyMode = System.Windows.Forms.InsertKeyMode.Overwrite;
            this._tbLoggingInterval.Name = "_tbLoggingInterval";
            this._tbLoggingInterval.TextChanged += new System.EventHandler(this._tbLoggingInterval_TextChanged);
            this._tbLoggingInterval.Validating += new System.ComponentModel.CancelEventHandler(this._tbLoggingInterval_Validating);
            this._tbLoggingInterval.Validated += new System.EventHandler(this._tbLoggingInterval_Validated);
            // 
            // _lblCustomIntervalFormat
            // 
            resources.ApplyResources(this._lblCustomIntervalFormat, "_lblCustomIntervalFormat");
            this._lblCustomIntervalFormat.Name = "_lblCustomIntervalFormat";
            // 
            // _ckShowScreenNumber
            // 
            resources.ApplyResources(this._ckShowScreenNumber, "_ckShowScreenNumber");
            this._ckShowScreenNumber.Name = "_ckShowScreenNumber";
            this._ckShowScreenNumber.UseVisualStyleBackColor = true;
            this._ckShowScreenNumber.CheckedChanged += new System.EventHandler(this._ckShowScreenNumber_CheckedChanged);
            // 
            // _lblEnableRunTags
            // 
            resources.ApplyResources(this._lblEnableRunTags, "_lblEnableRunTags");
            this._lblEnableRunTags.Name = "_lblEnableRunTags";
            // 
            // _ckEnableRunTags
            // 
            resources.ApplyResources(this._ckEnableRunTags, "_ckEnableRunTags");
            this._ckEnableRunTags.Name = "_ckEnableRunTags";
            this._ckEnableRunTags.UseVisualStyleBackColor = true;
            this._ckEnableRunTags.CheckedChanged += new System.EventHandler(this._ckEnableRunTags_CheckedChanged);
            // 
            // _lblPredefinedRunTags
            // 
            resources.ApplyResources(this._lblPredefinedRunTags, "_lblPredefinedRunTags");
            this._lblPredefinedRunTags.Name = "_lblPredefinedRunTags";
            // 
            // flowLayoutPanel1
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.flowLayoutPanel1, 2);
            this.flowLayoutPanel1.Controls.Add(this._ckPredefinedRunTags);
            this.flowLayoutPanel1.Controls.Add(this._btnEditPredefinedRunTags);
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // _ckPredefinedRunTags
            // 
            resources.ApplyResources(this._ckPredefinedRunTags, "_ckPredefinedRunTags");
            this._ckPredefinedRunTags.Name = "_ckPredefinedRunTags";
            this._ckPredefinedRunTags.UseVisualStyleBackColor = true;
            this._ckPredefinedRunTags.CheckedChanged += new System.EventHandler(this._ckPredefinedRunTags_CheckedChanged);
            // 
            // _btnEditPredefinedRunTags
            // 
            resources.ApplyResources(this._btnEditPredefinedRunTags, "_btnEditPredefinedRunTags");
            this._btnEditPredefinedRunTags.Name = "_btnEditPredefinedRunTags";
            this._btnEditPredefinedRunTags.UseVisualStyleBackColor = true;
            this._btnEditPredefinedRunTags.Click += new System.EventHandler(this._btnEditPredefinedRunTags_Click);
            // 
            // flowLayoutPanel2
            // 
            resources.ApplyResources(this.flowLayoutPanel2, "flowLayoutPanel2");
            this.tableLayoutPanel1.SetColumnSpan(this.flowLayoutPanel2, 2);
            this.flowLayoutPanel2.Controls.Add(this._lblScreenEnabled);
            this.flowLayoutPanel2.Controls.Add(this._btnEditAvailableScreens);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            // 
            // _lblScreenEnabled
            // 
            resources.ApplyResources(this._lblScreenEnabled, "_lblScreenEnabled");
            this._lblScreenEnabled.Name = "_lblScreenEnabled";
            // 
            // _btnEditAvailableScreens
            // 
            resources.ApplyResources(this._btnEditAvailableScreens, "_btnEditAvailableScreens");
            this._btnEditAvailableScreens.Name = "_btnEditAvailableScreens";
            this._btnEditAvailableScreens.UseVisualStyleBackColor = true;
            this._btnEditAvailableScreens.Click += new System.EventHandler(this._btnEditAvailableScreens_Click);
            // 
            // panel5
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.panel5, 3);
            this.panel5.Controls.Add(this._ckShowMessageStoreAtStartup);
            this.panel5.Controls.Add(this._lblShowMessageStoreAtStartup);
            resources.ApplyResources(this.panel5, "panel5");
            this.panel5.Name = "panel5";
            // 
            // _ckShowMessageStoreAtStartup
            // 
            resources.ApplyResources(this._ckShowMessageStoreAtStartup, "_ckShowMessageStoreAtStartup");
            this._ckShowMessageStoreAtStartup.Name = "_ckShowMessageStoreAtStartup";
            this._ckShowMessageStoreAtStartup.UseVisualStyleBackColor = true;
            this._ckShowMessageStoreAtStartup.CheckedChanged += new System.EventHandler(this._ckShowMessageStoreAtStartup_CheckedChanged);
            // 
            // ConfigChassisNVForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
            this.ControlBox = false;
            this.Controls.Add(this.tableLayoutPanel1);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigChassisNVForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Validating += new System.ComponentModel.CancelEventHandler(this.ConfigChassisNVForm_Validating);
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._trackBacklightShutoffTime)).EndInit();
            panel6.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._pbScreenLockPassword)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._trackLoggingInterval)).EndInit();
            this.adminPasswordPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._pbAdminPassword)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._trackAutoShutoffTime)).EndInit();
            this.panel8.ResumeLayout(false);
            this.panel8.PerformLayout();
            this.panel9.ResumeLayout(false);
            this.panel9.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.flowLayoutPanel2.ResumeLayout(false);
            this.flowLayoutPanel2.PerformLayout();
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

    }
}
