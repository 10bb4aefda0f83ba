using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using GarvoNia.Common.Wizard;
using GarvoNia.sytaZo.PluginConfig.Config.sytaZo.Modules.WizardPressureCalibration;

namespace GarvoNia.sytaZo.PluginConfig.Config.sytaZo.Modules.WizardBAROCalibration {

    public partial class WizardBAROChooseMethod : WizardStep {

        internal enum BAROCalMode {
            OnePoint,
            TwoPoint
        }
        /// <summary>
        /// Key under which the chosen mode is stored in WizardProps.
        /// </summary>
        internal const string kCalMode = "BAROCalMode";

        public WizardBAROChooseMethod() {
            InitializeComponent();
        }

        #region WizardStep Override Methods

        /// <summary>
        /// Als the wizard to intialize itself.
        /// </summary>
        public override void StepInitialize() {
            // TwoPoint is used when no mode is stored or the stored value is not a BAROCalMode.
            BAROCalMode calMode = BAROCalMode.TwoPoint;

            if (  WizardProps[kCalMode] is BAROCalMode ) {
                calMode = (BAROCalMode)WizardProps[kCalMode];
            }
            _rd1PointCal.Checked = (calMode == BAROCalMode.OnePoint);
            // Exactly one of the two options is always checked.
            _rd2PointCal.Checked = !_rd1PointCal.Checked;
        }

        /// <summary>
        /// Allows the step to validate itself.
        /// </summary>
        public override void StepValidating(CancelEventArgs e) {
            //nothing for us to do here
        }

        /// <summary>
        /// Called after some step has completed successfully.
        /// </summary>
        public override void StepValidated() {
            // Read the previous mode before it is overwritten. It uses the same TwoPoint default,
            // so a first pass that keeps TwoPoint is not seen as a change.
            BAROCalMode oldSelection = BAROCalMode.TwoPoint;
            if (WizardProps[kCalMode] is BAROCalMode) {
                oldSelection = (BAROCalMode)WizardProps[kCalMode];
            }

            if (_rd1PointCal.Checked) {
                WizardProps[kCalMode] = BAROCalMode.OnePoint;
            }
            else if(_rd2PointCal.Checked) {
                WizardProps[kCalMode] = BAROCalMode.TwoPoint;
            }

            //if the user changes the calibration mode then clear out the
            //list of data points.
            if (!oldSelection.Equals(WizardProps[kCalMode])) {
                SortedList<double, WizardPressureCalibrationSetPoint.SetPoint> dp;

                dp = WizardProps["DataPoints"] 
                    as SortedList<double, WizardPressureCalibrationSetPoint.SetPoint>;
                dp.Clear();
            }
        }
        #endregion
    }
}
