using GarvoNia.Common.Wizard;
using System.Collections.Generic;

namespace GarvoNia.sytaZo.PluginConfig.Config.sytaZo.Modules.WizardPressureCalibration
{
    public partial class WizardPressureCalibrationStart : WizardStep
    {
        
        public WizardPressureCalibrationStart()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The user is leaving the page validate the settings. Call
        /// CancelEventArgs::Cancel() if the settings are not valid.
        /// </summary>
        /// <param name="e"></param>
        public override void StepValidating(System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// The user is leaving the page, the new settings have been
        /// accepted.
        /// </summary>
        public override void StepValidated()
        {
        }

        /// <summary>
        /// Intialize the step data used on this step
        /// </summary>
        public override void StepInitialize()
        {
            // Each run starts with an empty list so points from an earlier pass are never reused.
            // Later steps read it under the "DataPoints" key, kept in ascending key order.
            WizardProps["DataPoints"] = new SortedList<double, WizardPressureCalibrationSetPoint.SetPoint>();
        }
    }
}
