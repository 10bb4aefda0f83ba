/*
 * The closing page of the BARO calibration wizard. StepInitialize reads the module, the chosen
 * mode and the set points from the shared WizardProps dictionary, which earlier steps fill. For
 * one point it computes a new user offset; for two points it fits a line and computes a new span
 * and offset. It checks each result against its limits and writes the outcome into the results
 * label. IsFinishEnabled reports whether the calibration passed. WizardProps receives "UserOffset"
 * (and "Userspan" for two points) only when the calibration passes and the values differ from the
 * module's current ones.
 */
using GarvoNia.Common.Wizard;
using GarvoNia.Modules.sytaZoModules;
using GarvoNia.sytaZo.PluginConfig.Config.sytaZo.Modules.WizardPressureCalibration;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;

namespace GarvoNia.sytaZo.PluginConfig.Config.sytaZo.Modules.WizardBAROCalibration
{
    /// <summary>
    /// This class performs the pressure calibration calculations
    /// and stores new user values for the BARO module on the wizard.
    /// </summary>
    public class WizardBAROFinish : WizardStep
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label _lblResults;
        /// <summary>
        /// Starts false and is set only by StepInitialize, so Finish stays disabled until a
        /// calculation succeeds.
        /// </summary>
        bool _isFinishEnabled = false;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the "Finished" heading and the results label. StepInitialize overwrites the
        /// label's placeholder text in every branch of both modes.
        /// </summary>
        private void InitializeComponent()
        {
            this._lblResults = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            label1.ImeMode = ImeMode.NoControl;
            label1.Location = new System.Drawing.Point(12, 7);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(75, 19);
            label1.TabIndex = 1;
            label1.Text = "Finished";
            // 
            // _lblResults
            // 
            this._lblResults.ImeMode = ImeMode.NoControl;
            this._lblResults.Location = new System.Drawing.Point(12, 32);
            this._lblResults.Name = "_lblResults";
            this._lblResults.Size = new System.Drawing.Size(381, 96);
            this._lblResults.TabIndex = 2;
            this._lblResults.Text = "<DO NOT TRANSLATE>";
            // 
            // WizardBAROFinish
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(405, 137);
            this.ControlBox = false;
            this.Controls.Add(this._lblResults);
            this.Controls.Add(label1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WizardBAROFinish";
            this.Text = "Calibration Wizard - Finished";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public WizardBAROFinish()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This page is the finish page.
        /// </summary>
        public override bool IsFinishStep
        {
            get { return true; }
        }

        /// <summary>
        /// Enable/Disable the finish button
        /// </summary>
        public override bool IsFinishEnabled
        {
            // Reflects the outcome of the last StepInitialize.
            get { return _isFinishEnabled; }
        }

        /// <summary>
        /// Calcuate new values and store the results on the wizard
        /// </summary>
        public override void StepInitialize()
        {
            // The set points are held in a SortedList, so Values is in ascending key order.
            // One-point mode needs at least one entry and two-point mode at least two.
            ModuleBARO mod = WizardProps["Module"] as ModuleBARO;
            WizardBAROChooseMethod.BAROCalMode calMode = (WizardBAROChooseMethod.BAROCalMode)WizardProps[WizardBAROChooseMethod.kCalMode];
            SortedList<double, WizardPressureCalibrationSetPoint.SetPoint> data = WizardProps["DataPoints"] as SortedList<double, WizardPressureCalibrationSetPoint.SetPoint>;

            switch (calMode)
            {
                case WizardBAROChooseMethod.BAROCalMode.OnePoint:
                    {
                        // The new offset is the current offset plus the error, rounded to five
                        // decimals. For example, a current offset of 0.01, an actual reading of
                        // 14.70 and a displayed reading of 14.68 give 0.01 + 0.02 = 0.03.
                        float offset = (float)Math.Round(mod.UserOffset + (data.Values[0].actual - data.Values[0].displayed), 5);

                        // The limit is ±0.1. On failure the method returns before anything is
                        // stored in WizardProps.
                        if (Math.Abs(offset) > 0.1F)
                        {
                            _isFinishEnabled = false;
                            _lblResults.Text = string.Format("Calibration failed, offset value of {0:f5} is out of range.", offset);
                            return;
                        }

                        _isFinishEnabled = true;

                        // A match with the current offset enables Finish but stores nothing, so
                        // the module keeps its value.
                        if (offset == mod.UserOffset)
                        {
                            _lblResults.Text = string.Format("Calibration successful, no changes required.\n\nOffset value of {0:f5} is unchanged.", offset);
                            return;
                        }

                        _lblResults.Text = string.Format(Properties.Resources.BAROWizardOnePointSuccessful,
                            offset.ToString("f5"));

                        WizardProps["UserOffset"] = offset;
                        break;
                    }
                case WizardBAROChooseMethod.BAROCalMode.TwoPoint:
                    {
                        // Uses the two lowest-keyed points; any further entries are ignored.
                        double actual1 = data.Values[0].actual;
                        double actual2 = data.Values[1].actual;

                        // Undo the current user calibration, since it was factored
                        // into the displayed presures.
                        double disp1 = (data.Values[0].displayed - mod.UserOffset) / mod.UserSpan;
                        double disp2 = (data.Values[1].displayed - mod.UserOffset) / mod.UserSpan;

                        // Equal applied values would give a zero span. Equal displayed values
                        // would make the span divide by zero, so both are rejected before the fit.
                        if (actual1 == actual2)
                        {
                            _isFinishEnabled = false;
                            _lblResults.Text = "Applied values cannot be the same, press the 'Back' button and correct the entries";
                            return;
                        }

                        if (disp1 == disp2)
                        {
                            _isFinishEnabled = false;
                            _lblResults.Text = "Displayed values cannot be the same, press the 'Back' button and correct the entries";
                            return;
                        }

                        // Calculate the new offset and span
                        // y = m(x) + b
                        // m = y2 - y1 / x2 - x1
                        // b = y1 - m(x1)
                        GarvoNia.Common.Unit u = WizardProps["SelectedUnit"] as GarvoNia.Common.Unit;
                        // The unit's precision sets the offset format; for example, a precision of
                        // 3 gives "f3".
                        int precision = mod.GetPrecision(u.Value);
                        string offsetFormat = "f" + precision.ToString();

                        // Determine the number of significant digites in the left hand (whole number) part
                        // of the pressure so that we can calculate the precsion we need in where we round
                        // the "span" value.  This should yield correct precision with pressures greater
                        // than 0 psia or just below 0 and greater than -1 psia.  Below -1 psia however there are
                        // numerical issues where the span will approach ~50 (should be ~1) and the precision
                        // we end up using causes the rounding to be too absolute.
                        double sigDigWhole = Math.Truncate(disp1);
                        // Adds the shorter integer-part length of the two displayed readings to
                        // the unit precision. For example, readings of 14.7 and 100.2 have lengths
                        // 2 and 3, so with precision 3 the result is 2 + 3 = 5 digits.
                        int presentationFormatPrecision = Math.Min(sigDigWhole.ToString().Length, Math.Truncate(disp2).ToString().Length) + precision;

                        // y = m(x) + b
                        // m = y2 - y1 / x2 - x1
                        double delApp = actual2 - actual1;
                        // For example, actual readings of 0 and 100 with corrected displayed
                        // readings of 0.5 and 100.5 give a span of 100 / 100 = 1.0 and an offset
                        // of 0 − 1.0 × 0.5 = −0.5.
                        double delDisp = disp2 - disp1;
                        double newSpan = delApp / delDisp;

                        // b = y1 - m(x1)
                        double newOffset = actual1 - (newSpan * disp1);

                        //Round the new span to something to reflect its as-displayed precision
                        newSpan = Math.Round(newSpan, Math.Max(0, presentationFormatPrecision - Math.Truncate(newSpan).ToString().Length));

                        // The offset is treated as psia and converted to the selected unit for the
                        // message only. The value stored later stays in psia.
                        double displayedOffset = newOffset;

                        if (u != null)
                        {
                            displayedOffset = GarvoNia.Common.Unit.Convert(newOffset, GarvoNia.Common.Unit.Units.psia, u.Value);
                        }
                     

                        // This measures the span's distance from 1, so the 0.05 limit is the range
                        // 0.95 to 1.05. For example, a span of 1.0612 gives 0.0612 and fails.
                        double displayedSpan = Math.Abs(1 - newSpan);
                        displayedSpan = Math.Round(displayedSpan, Math.Max(0, presentationFormatPrecision - Math.Truncate(newSpan).ToString().Length));

                        if (displayedSpan > 0.05)
                        {
                            _isFinishEnabled = false;
                            double spanMin = 0.95;
                            double spanMax = 1.05;

                            _lblResults.Text = string.Format(Properties.Resources.BAROWizardInvalidCalibration,
                                  "userspan", newSpan.ToString("f5"), spanMin.ToString("f5"), spanMax.ToString("f5"));
                            return;
                        }

                        // The limit is checked on the psia offset. Only the limits shown in the
                        // message are converted to the selected unit.
                        if (Math.Abs(newOffset) > 0.1)
                        {
                            _isFinishEnabled = false;
                           
                            double o_lowLimit = GarvoNia.Common.Unit.Convert(0.0 - 0.1, GarvoNia.Common.Unit.Units.psia, u.Value);
                            double o_highLimit = GarvoNia.Common.Unit.Convert(0.0 + 0.1, GarvoNia.Common.Unit.Units.psia, u.Value);
                            string offset = string.Format("{0} {1}", displayedOffset.ToString(offsetFormat), u.ShortName);

                            _lblResults.Text = string.Format(Properties.Resources.BAROWizardInvalidCalibration,
                                "offset", offset, o_lowLimit.ToString(offsetFormat), o_highLimit.ToString(offsetFormat));
                            return;
                        }

                        _isFinishEnabled = true;

                        // Set the wizard "outputs" accordingly.
                        if (newSpan == mod.UserSpan && newOffset == mod.UserOffset)
                        {
                            _lblResults.Text = string.Format("Calibration successful no changes required.\n\nUserspan {0:f5} unchanged.\nOffset {1} {2} unchanged.",
                                newSpan,
                                displayedOffset.ToString(offsetFormat),
                                u.ShortName);
                            return;
                        }

                        // The decimals equal the digit budget minus the span's integer length. For
                        // example, 5 − len("1") = 4 gives "f4".
                        string userspanFormat = "f" + Math.Max(0, presentationFormatPrecision-(newSpan.ToString("f0")).Length).ToString();

                        _lblResults.Text = string.Format(Properties.Resources.BAROWizardTwoPointSuccessful,
                                     newSpan.ToString(userspanFormat),
                                     displayedOffset.ToString(offsetFormat),
                                     u.ShortName);

                        // Stored as floats under the keys this step sets; the offset is the psia
                        // value, not the converted one.
                        WizardProps["Userspan"] = (float)newSpan;
                        WizardProps["UserOffset"] = (float)newOffset;
                       
                    }
                    break;
            }


        }

        /// <summary>
        /// Don't allow the user to leave
        /// </summary>
        /// <param name="e"></param>
        public override void StepValidating(System.ComponentModel.CancelEventArgs e)
        {
            // No need to call the base since we never leave this page
        }

        /// <summary>
        /// Empty, because StepInitialize has already placed the results in WizardProps.
        /// </summary>
        public override void StepValidated()
        {
        }
    }
}
