/*
 * Runs a two-step calibration of the switch input on a ModuleMA20 and hands the resulting offset
 * and userspan back through the Offset and Userspan properties. A System.Timers timer polls the
 * module for a voltage every 250 ms on a pool thread and stores it in _reading under _readingLock.
 * The WinForms _timerUpdate reads that value every 250 ms on the UI thread, shows it, converts it
 * with the module's unmodified calibration and advances the State machine. Clicking Start collects
 * ten open-switch samples, then the form waits for the reading to drop more than 0.5 below the
 * open average and collects ten closed samples, and Finished derives and range-checks the new
 * pair. A separate timer gives up if the switch never closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GarvoNia.Common;
using GarvoNia.Common.Util;
using GarvoNia.Modules;
using GarvoNia.Modules.sytaZoModules;
using System.Timers;
using GarvoNia.Common.sytaZo.Units;

namespace GarvoNia.sytaZo.PluginConfig
{
    public class SwitchTestCalibrationForm : Form
    {
        /// <summary>
        /// Start is the state before the Start button is pressed; in it _timerUpdate only refreshes
        /// the reading labels.
        /// </summary>
        private enum State 
        {
            Start = 0,
            ReadingSwitchOpen,
            ReadingSwitchClosed,
            Finished
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer _timerUpdate;
        private System.Windows.Forms.Label _lblCalibratedReading;
        private System.Windows.Forms.Label _lblInstructions;
        private System.Windows.Forms.Button _btnStart;
        private System.Windows.Forms.ProgressBar _progress;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button _btnCancel;
        private System.Windows.Forms.TableLayoutPanel _pnlFactoryData;
        private System.Windows.Forms.Label _lblUserspan;
        private System.Windows.Forms.Label _lblOffset;
        private System.Windows.Forms.Timer _timerWaitingForSwitchClose;
        private System.Windows.Forms.PictureBox _pbVisualInstructions;
        private System.Windows.Forms.Button _btnResetToFactoryDefaults;
        private System.Windows.Forms.Button _btnFinished;
        private System.Windows.Forms.Label _lblStatus;
        private System.Windows.Forms.Label _lblUncalibratedReading;
        private System.Windows.Forms.Label label2;

        /// <summary>
        /// Next free slot in whichever sample array the current state is filling; reset to 0 when a
        /// state completes and by the Start button.
        /// </summary>
        private int _nIndex = 0;
        private State _state;
        private double[] _openReadings = new double[10];
        private double[] _closedReadings = new double[10];
        /// <summary>
        /// Sentinel values until an average is computed; the Start button restores them before each
        /// run.
        /// </summary>
        private double _openReading = double.MinValue;
        private double _closedReading = double.MaxValue;

        private ModuleMA20 _module;
        private System.Timers.Timer _takeReadingTimer = new System.Timers.Timer(250);
        
        private Units _unit;
        private double _reading = 0;
        private float _offset = 0;
        private float _userspan = 1f;
        /// <summary>
        /// Guards _reading and _unit, which the pool-thread timer writes and the UI timer reads.
        /// </summary>
        private object _readingLock = new object();
        /// <summary>
        /// How many times the user is asked about the wiring when the switch does not close, before
        /// the form gives up without asking.
        /// </summary>
        private int _numClosedWarnings = 1;
        /// <summary>
        /// Holds the module's current offset until a run succeeds or the reset button sets 0; the
        /// caller reads it after an OK result.
        /// </summary>
        public float Offset
        {
            get { return _offset; }
        }

        public float Userspan
        {
            get { return _userspan; }
        }

        /// <summary>
        /// Starts from the module's present calibration so that a failed run can fall back to it.
        /// </summary>
        public SwitchTestCalibrationForm(ModuleMA20 module)
        {
            _module = module;
            _offset = _module.SwitchOffset;
            _userspan = _module.SwitchUserspan;
            InitializeComponent();

            // AutoReset keeps the timer repeating, but the Elapsed handler turns it off while it
            // reads so that reads never overlap.
            _takeReadingTimer.AutoReset = true;
            _takeReadingTimer.Elapsed += new ElapsedEventHandler(_takeReadingTimer_Elapsed);

            // Finished sits exactly on top of Start; Load hides Finished and the Start button
            // swaps them, so only one is visible at a time.
            _btnFinished.Location = _btnStart.Location;
            _btnFinished.Size = _btnStart.Size;

            // The unit ends up as Voltage, which the reading timer expects.
            _module.ReadingUnit = Units.Resistance;
            _module.ReadingUnit = Units.Voltage;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides layout, this enables _timerUpdate at 250 ms from construction and gives the wait
        /// timer a 5000 ms interval, which the open-switch step later replaces with 20000 ms.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.Label label10;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SwitchTestCalibrationForm));
            this._timerUpdate = new System.Windows.Forms.Timer(this.components);
            this._lblCalibratedReading = new System.Windows.Forms.Label();
            this._lblInstructions = new System.Windows.Forms.Label();
            this._btnStart = new System.Windows.Forms.Button();
            this._progress = new System.Windows.Forms.ProgressBar();
            this.label1 = new System.Windows.Forms.Label();
            this._btnCancel = new System.Windows.Forms.Button();
            this._pnlFactoryData = new System.Windows.Forms.TableLayoutPanel();
            this._lblUncalibratedReading = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this._lblUserspan = new System.Windows.Forms.Label();
            this._lblOffset = new System.Windows.Forms.Label();
            this._timerWaitingForSwitchClose = new System.Windows.Forms.Timer(this.components);
            this._pbVisualInstructions = new System.Windows.Forms.PictureBox();
            this._btnResetToFactoryDefaults = new System.Windows.Forms.Button();
            this._btnFinished = new System.Windows.Forms.Button();
            this._lblStatus = new System.Windows.Forms.Label();
            label10 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label3 = new System.Windows.Forms.Label();
            this._pnlFactoryData.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._pbVisualInstructions)).BeginInit();
            this.SuspendLayout();
            // 
            // label10
            // 
            resources.ApplyResources(label10, "label10");
            label10.Name = "label10";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // _timerUpdate
            // 
            this._timerUpdate.Enabled = true;
            this._timerUpdate.Interval = 250;
            this._timerUpdate.Tick += new System.EventHandler(this._timerUpdate_Tick);
            // 
            // _lblCalibratedReading
            // 
            resources.ApplyResources(this._lblCalibratedReading, "_lblCalibratedReading");
            this._lblCalibratedReading.Name = "_lblCalibratedReading";
            // 
            // _lblInstructions
            // 
            resources.ApplyResources(this._lblInstructions, "_lblInstructions");
            this._lblInstructions.Name = "_lblInstructions";
            // 
            // _btnStart
            // 
            resources.ApplyResources(this._btnStart, "_btnStart");
            this._btnStart.Name = "_btnStart";
            this._btnStart.UseVisualStyleBackColor = true;
            this._btnStart.Click += new System.EventHandler(this._btnStart_Click);
            // 
            // _progress
            // 
            resources.ApplyResources(this._progress, "_progress");
            this._progress.Name = "_progress";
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
            this._btnCancel.Click += new System.EventHandler(this._btnCancel_Click);
            // 
            // _pnlFactoryData
            // 
            resources.ApplyResources(this._pnlFactoryData, "_pnlFactoryData");
            this._pnlFactoryData.Controls.Add(this._lblUncalibratedReading, 0, 1);
            this._pnlFactoryData.Controls.Add(this.label2, 0, 1);
            this._pnlFactoryData.Controls.Add(label10, 2, 0);
            this._pnlFactoryData.Controls.Add(this.label1, 0, 0);
            this._pnlFactoryData.Controls.Add(this._lblCalibratedReading, 1, 0);
            this._pnlFactoryData.Controls.Add(label3, 2, 1);
            this._pnlFactoryData.Controls.Add(this._lblUserspan, 3, 0);
            this._pnlFactoryData.Controls.Add(this._lblOffset, 3, 1);
            this._pnlFactoryData.Name = "_pnlFactoryData";
            // 
            // _lblUncalibratedReading
            // 
            resources.ApplyResources(this._lblUncalibratedReading, "_lblUncalibratedReading");
            this._lblUncalibratedReading.Name = "_lblUncalibratedReading";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // _lblUserspan
            // 
            resources.ApplyResources(this._lblUserspan, "_lblUserspan");
            this._lblUserspan.Name = "_lblUserspan";
            // 
            // _lblOffset
            // 
            resources.ApplyResources(this._lblOffset, "_lblOffset");
            this._lblOffset.Name = "_lblOffset";
            // 
            // _timerWaitingForSwitchClose
            // 
            this._timerWaitingForSwitchClose.Interval = 5000;
            this._timerWaitingForSwitchClose.Tick += new System.EventHandler(this._timerWaitingForSwitchClose_Tick);
            // 
            // _pbVisualInstructions
            // 
            resources.ApplyResources(this._pbVisualInstructions, "_pbVisualInstructions");
            this._pbVisualInstructions.Name = "_pbVisualInstructions";
            this._pbVisualInstructions.TabStop = false;
            // 
            // _btnResetToFactoryDefaults
            // 
            this._btnResetToFactoryDefaults.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this._btnResetToFactoryDefaults, "_btnResetToFactoryDefaults");
            this._btnResetToFactoryDefaults.Name = "_btnResetToFactoryDefaults";
            this._btnResetToFactoryDefaults.UseVisualStyleBackColor = true;
            this._btnResetToFactoryDefaults.Click += new System.EventHandler(this._btnResetToFactoryDefaults_Click);
            // 
            // _btnFinished
            // 
            resources.ApplyResources(this._btnFinished, "_btnFinished");
            this._btnFinished.Name = "_btnFinished";
            this._btnFinished.UseVisualStyleBackColor = true;
            this._btnFinished.Click += new System.EventHandler(this._btnFinished_Click);
            // 
            // _lblStatus
            // 
            resources.ApplyResources(this._lblStatus, "_lblStatus");
            this._lblStatus.Name = "_lblStatus";
            // 
            // SwitchTestCalibrationForm
            // 
            this.AcceptButton = this._btnStart;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._btnCancel;
            this.ControlBox = false;
            this.Controls.Add(this._btnFinished);
            this.Controls.Add(this._btnResetToFactoryDefaults);
            this.Controls.Add(this._pbVisualInstructions);
            this.Controls.Add(this._pnlFactoryData);
            this.Controls.Add(this._btnCancel);
            this.Controls.Add(this._lblStatus);
            this.Controls.Add(this._progress);
            this.Controls.Add(this._btnStart);
            this.Controls.Add(this._lblInstructions);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SwitchTestCalibrationForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SwitchTestCalibrationForm_FormClosing);
            this.Load += new System.EventHandler(this.SwitchTestCalibrationForm_Load);
            this._pnlFactoryData.ResumeLayout(false);
            this._pnlFactoryData.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._pbVisualInstructions)).EndInit();
            this.ResumeLayout(false);
        }

        private void _takeReadingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Disabling first keeps a slow GetReading from overlapping the next 250 ms tick.
                _takeReadingTimer.Enabled = false;

                double reading;
                Units unit;
                _module.GetReading(out reading, out unit);

                // If the module answers in another unit, it is switched to Voltage and read once
                // more; a non-voltage result is dropped and the previous _reading stays.
                if (unit != Units.Voltage)
                {
                    _module.ReadingUnit = Units.Voltage;
                    _module.GetReading(out reading, out unit);
                }

                if (unit == Units.Voltage)
                {
                    lock (_readingLock)
                    {
                        _reading = reading;
                        _unit = unit;
                    }
                }
            }
            finally
            {
                // Re-arms only while the form is visible, so polling stops once the dialog is
                // hidden.
                _takeReadingTimer.Enabled = this.Visible;
            }
        }

        private void _timerUpdate_Tick(object sender, EventArgs e)
        {
            double reading = double.MinValue;
            lock (_readingLock)
            {
                reading = _reading;
            }

            // The displayed calibrated value is the raw module voltage; the samples below use the
            // value converted back with the unmodified userspan and offset.
            _lblCalibratedReading.Text = reading.ToString("f2");

            // For example a raw 2.40 with unmodified userspan 2 and offset 0.1 becomes 2.40 / 2 -
            // 0.1 = 1.10.
            reading /= _module.SwitchUserspanUnmodified;
            reading -= _module.SwitchOffsetUnmodified;
            _lblUncalibratedReading.Text = reading.ToString("f2");

            switch (_state)
            {
                case State.ReadingSwitchOpen:

                    // Ten ticks fill the array and the eleventh computes the average, so the step
                    // takes about 2.75 s and the eleventh reading is not used.
                    if (_nIndex < _openReadings.Length)
                    {
                        _openReadings[_nIndex++] = reading;
                        _progress.Value = _nIndex * 100 / _openReadings.Length;
                    }
                    else
                    {
                        _nIndex = 0;
                        
                        double sum = 0;
                        double min = double.MaxValue;
                        double max = double.MinValue;
                        
                        for (int i = 0; i < _openReadings.Length; ++i)
                        {
                            sum += _openReadings[i];
                            min = Math.Min(min, _openReadings[i]);
                            max = Math.Max(max, _openReadings[i]);
                        }
                        // Trimmed mean: dropping the lowest and highest leaves eight samples. For
                        // example 0.9, eight samples of 1.0, and 1.3 give (10.2 - 0.9 - 1.3) / 8 =
                        // 1.00.
                        sum -= min;
                        sum -= max;

                        _openReading = Math.Round(sum / (_openReadings.Length - 2), 2);

                        _state = State.ReadingSwitchClosed;
                        _lblInstructions.Text = Properties.Resources.SwitchCalibrationShortSwitchInstructions;
                        _pbVisualInstructions.Image = Properties.Resources.Switch_Wiz_Connect_Animation;
                        _lblStatus.Text = Properties.Resources.WaitingForSwitchToClose;
                        _lblStatus.Font = new Font(_lblStatus.Font, FontStyle.Bold);
                        _progress.Value = 0;
                        // Gives the user 20 s to close the switch before the wiring question
                        // appears.
                        _timerWaitingForSwitchClose.Interval = 20000;
                        _timerWaitingForSwitchClose.Enabled = true;
                    }

                    break;

                case State.ReadingSwitchClosed:

                    // Only readings more than 0.5 below the open average count as closed; other
                    // ticks are skipped without storing anything, so the ten samples can be spread
                    // out.
                    if ((_openReading - reading) > 0.5)
                    {
                        if (_lblStatus.Font.Bold)
                        {
                            _lblStatus.Font = new Font(_lblStatus.Font, FontStyle.Regular);
                        }
                        _pbVisualInstructions.Image = Properties.Resources.Switch_Wiz_Connect;
                        _lblInstructions.Text = string.Empty;
                        _lblStatus.Text = Properties.Resources.TakingReadings;
                        // The first closed reading stops the timeout for good, so later open
                        // readings cannot trigger it.
                        _timerWaitingForSwitchClose.Enabled = false;
                        // Both sample arrays hold ten values, so the open array's length bounds
                        // this one too.
                        if (_nIndex < _openReadings.Length)
                        {
                            _closedReadings[_nIndex++] = reading;
                            _progress.Value = _nIndex * 100 / _closedReadings.Length;
                        }
                        else
                        {
                            _nIndex = 0;

                            double sum = 0;
                            double min = double.MaxValue;
                            double max = double.MinValue;

                            for (int i = 0; i < _closedReadings.Length; ++i)
                            {
                                sum += _closedReadings[i];
                                min = Math.Min(min, _closedReadings[i]);
                                max = Math.Max(max, _closedReadings[i]);
                            }
                            sum -= min;
                            sum -= max;

                            _closedReading = Math.Round(sum / (_closedReadings.Length - 2), 2);

                            _state = State.Finished;
                        }
                    }
                    break;

                // Runs on the tick after the closed average is set and turns _timerUpdate off, so
                // this block runs only once.
                case State.Finished:
                    _btnResetToFactoryDefaults.Enabled = true;
                    _btnCancel.Enabled = true;
                    _timerUpdate.Enabled = false;
                    _takeReadingTimer.Enabled = false;
                    _lblStatus.Text = string.Empty;
                    // The closed reading becomes zero and the open reading becomes one. For
                    // example open 1.20 and closed 0.20 give offset -0.2 and userspan 1 / 1.00 =
                    // 1.0.
                    _offset = -Convert.ToSingle(_closedReading);
                    _userspan = Convert.ToSingle(1 / (_openReading - _closedReading));
                    _lblOffset.Text = _offset.ToString("f5");
                    _lblUserspan.Text = _userspan.ToString("f5");
                    _btnCancel.Enabled = true;
                    // Accepts only a userspan from 0.5 to 2, which means an open-to-closed
                    // difference of 0.5 to 2, and a closed reading within ±10; anything else
                    // restores the module's values.
                    if (_userspan > 2f || _userspan < 0.5f || Math.Abs(_offset) > 10f)
                    {
                        _offset = _module.SwitchOffset;
                        _userspan = _module.SwitchUserspan;
                        _btnStart.Enabled = false; 
                        _lblInstructions.Text = Properties.Resources.DidNotCalibrate;
                    }
                    else
                    {
                        _btnFinished.Focus();
                        _btnFinished.Enabled = true;
                        _lblInstructions.Text = Properties.Resources.SwitchCalibrationSuccessful;
                    }
                    break;
            }
        }

        /// <summary>
        /// Resets the sentinels and index so that each run starts clean, and it hides Start in
        /// favour of a disabled Finished that only a successful run enables.
        /// </summary>
        private void _btnStart_Click(object sender, EventArgs e)
        {
            _pbVisualInstructions.Image = Properties.Resources.Switch_Wiz_Disconnect;
            _lblInstructions.Text = string.Empty;
            _nIndex = 0;
            _openReading = double.MinValue;
            _closedReading = double.MaxValue;
            _state = State.ReadingSwitchOpen;
            _timerUpdate.Enabled = true;
            _takeReadingTimer.Enabled = true;
            _lblStatus.Text = Properties.Resources.TakingReadings;
            _btnStart.Enabled = false;
            _btnStart.Visible = false;
            _btnFinished.Visible = true;
            _btnFinished.Enabled = false;
            _btnResetToFactoryDefaults.Enabled = false;
        }

        private void SwitchTestCalibrationForm_Load(object sender, EventArgs e)
        {
            _btnStart.Focus();
            // Re-arms the single wiring question each time the form is shown.
            _numClosedWarnings = 1;
            _lblInstructions.Text = Properties.Resources.SwitchCalibrationStartInstructions;
            _pbVisualInstructions.Image = Properties.Resources.Switch_Wiz_Disconnect_Animation;
            _lblStatus.Text = string.Empty;
            _lblUserspan.Text = _module.SwitchUserspan.ToString("f5");
            _lblOffset.Text = _module.SwitchOffset.ToString("f5");
            _progress.Value = 0;
            _takeReadingTimer.Enabled = true;
            _btnFinished.Visible = false;
            _btnFinished.Enabled = false;
            // Removing the reset button from the form keeps it out of the layout; its handler
            // stays wired.
            this.Controls.Remove(_btnResetToFactoryDefaults);
            // Fits the status label between Start and Cancel with equal gaps. For example
            // Start.Right 100, status Left 110 and Cancel.Left 300 give 300 - 100 - 20 = 180,
            // which ends 10 px before Cancel.
            _lblStatus.Width = _btnCancel.Left - _btnStart.Right - 2 * (_lblStatus.Left - _btnStart.Right);
            _pnlFactoryData.Visible = false;
            // Height minus the client bottom is the title bar and border height, so the client
            // area now ends where the hidden factory panel begins.
            this.Height = _pnlFactoryData.Top + (this.Height - this.ClientRectangle.Bottom);
        }

        /// <summary>
        /// Stops all three timers so that no tick touches the form after it closes.
        /// </summary>
        private void SwitchTestCalibrationForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            _timerUpdate.Enabled = false;
            _takeReadingTimer.Enabled = false;
            _timerWaitingForSwitchClose.Enabled = false;
        }

        /// <summary>
        /// Turns itself off first so that it cannot fire again while the message box is open.
        /// </summary>
        private void _timerWaitingForSwitchClose_Tick(object sender, EventArgs e)
        {
            _timerWaitingForSwitchClose.Enabled = false;
            if (_numClosedWarnings > 0)
            {
                // Pauses sampling while the question is shown.
                _timerUpdate.Enabled = false;
                _takeReadingTimer.Enabled = false;
                --_numClosedWarnings;
                DialogResult answer = CrystalMessageBox.Show(Properties.Resources.DidYouConnectGroundToSwitch, this.Text, MessageBoxButtons.YesNoCancel);
                // Yes means the wiring was connected and the switch still did not close, so the
                // calibration is abandoned.
                if (answer == DialogResult.Yes)
                {
                    CrystalMessageBox.Show(Properties.Resources.DidNotCalibrate);
                    this.DialogResult = DialogResult.Cancel;
                }
                else if (answer == DialogResult.No)
                {
                    // No restarts sampling and the 20 s wait for one more try; the counter is now
                    // 0, so the next timeout goes straight to the else branch.
                    _timerWaitingForSwitchClose.Enabled = true;
                    _timerUpdate.Enabled = true;
                    _takeReadingTimer.Enabled = true;
                }
                else
                {
                    // Setting DialogResult on a modal form closes it.
                    this.DialogResult = DialogResult.Cancel;
                }
            }
            else
            {
                _timerUpdate.Enabled = false;
                _takeReadingTimer.Enabled = false;
                CrystalMessageBox.Show(Properties.Resources.DidNotCalibrate);
                this.DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Closing comes from the button's DialogResult of Cancel set in InitializeComponent.
        /// </summary>
        private void _btnCancel_Click(object sender, EventArgs e)
        {
        }

        private void _btnResetToFactoryDefaults_Click(object sender, EventArgs e)
        {
            // Reports an offset of 0 and a userspan of 1 to the caller with an OK result.
            _offset =  0f;
            _userspan =1f;
            this.DialogResult= DialogResult.OK;
        }

        private void _btnFinished_Click(object sender, EventArgs e)
        {
            // Shows a warning that the calibration has changed, and then returns OK so that the
            // caller reads the new Offset and Userspan.
            CrystalMessageBox.Show(Properties.Resources.SwitchCalibrationChanged, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            this.DialogResult = DialogResult.OK;
        }
    }
}
