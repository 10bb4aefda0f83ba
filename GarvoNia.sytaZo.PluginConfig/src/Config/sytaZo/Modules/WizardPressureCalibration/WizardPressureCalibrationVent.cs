/*
 * A wizard step has the user vent and zero the gauge while it shows the live reading. Each time
 * the step becomes visible, it fills the unit list, applies the shared "SelectedUnit", and starts
 * a timer that polls the module. StepValidating warns when the last reading is not close to zero,
 * and cancels unless the user answers Yes. StepValidated then records a point with actual value 0
 * under key 0 in the shared "DataPoints" list. StepInitialize must run before the step is shown,
 * because it supplies the module.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using GarvoNia.Common;
using GarvoNia.Common.Util;
using GarvoNia.Common.Wizard;
using GarvoNia.Modules.sytaZoModules;

namespace GarvoNia.sytaZo.PluginConfig.Config.sytaZo.Modules.WizardPressureCalibration
{
    public partial class WizardPressureCalibrationVent : WizardStep
    {
        private ModulePressure _module;
        /// <summary>
        /// Stays at Double.MinValue until the first tick stores a real reading.
        /// </summary>
        private double _lastReading = Double.MinValue;

        public WizardPressureCalibrationVent()
        {
            InitializeComponent();
        }

        private void _timerReading_Tick(object sender, EventArgs e)
        {
            Unit.Units unit = ((Unit)_cbUnits.SelectedItem).Value;
            _lastReading = _module.GetReading(unit);
            _tbIndicated.Text = _lastReading.ToString("f" + _module.GetPrecision(unit).ToString());
        }

        private void WizardUserspanVent_VisibleChanged(object sender, EventArgs e)
        {
            // Polling stops whenever the step is hidden or being disposed.
            if (!Visible || (Disposing))
            {
                _timerReading.Enabled = false;
                return;
            }
            if (_cbUnits.DataSource == null)
            {
                var unitsList = new List<Unit>();
                unitsList.AddRange(_module.EnabledUnits);
                _cbUnits.DataSource = unitsList;
            }

            // mmHg is kept only when no units are enabled. Otherwise the first unit is used,
            // unless a stored selection replaces it.
            var selectedUnit = new Unit(Unit.Units.mmHg);
            if (_cbUnits.Items.Count > 0)
            {
                selectedUnit = _cbUnits.Items[0] as Unit;
                if (WizardProps.ContainsKey("SelectedUnit"))
                {
                    selectedUnit = WizardProps["SelectedUnit"] as Unit;
                }
                else
                {
                    WizardProps["SelectedUnit"] = selectedUnit;
                }

                _cbUnits.SelectedItem = selectedUnit;
            }

            _timerReading.Enabled = true;
            // Ticks once at once so the box is filled without waiting for the first interval.
            _timerReading_Tick(this, new EventArgs());
        }

        private void _cbUnits_SelectionChangeCommitted(object sender, EventArgs e)
        {
            WizardProps["SelectedUnit"] = _cbUnits.SelectedItem;
        }

        public override void StepValidating(CancelEventArgs e)
        {
            var selectedUnit = (Unit) _cbUnits.SelectedItem;
            string reading = _lastReading.ToString("f" + _module.GetPrecision(selectedUnit.Value).ToString());
            // The tolerance is two steps of the display precision. With precision 2 it is 2 × 0.01
            // = 0.02, so a reading of 0.03 brings up the warning.
            var okZeroTolerance = 2 * (1 / Math.Pow(10, _module.GetPrecision(selectedUnit.Value)));
            if (Math.Abs(_lastReading) > okZeroTolerance)
            {
                var result = CrystalMessageBox.Show(Properties.Resources.ZeroWarning,
                                                 Properties.Resources.Warning, MessageBoxButtons.YesNo);
                if (result != DialogResult.Yes)
                {
                    e.Cancel = true;
                }
            }
        }

        public override void StepValidated()
        {
            // The list is created here when it does not exist yet, so this step can supply the
            // first point.
            var items = WizardProps["DataPoints"] as SortedList<float, WizardPressureCalibrationSetPoint.SetPoint>;
            if (items == null)
            {
                items = new SortedList<float, WizardPressureCalibrationSetPoint.SetPoint>();
                WizardProps["DataPoints"] = items;
            }

            WizardPressureCalibrationSetPoint.SetPoint set = new WizardPressureCalibrationSetPoint.SetPoint();
            set.actual = 0;
            set.displayed = Convert.ToSingle(_tbIndicated.Text);
            // The vented point uses key 0, so returning to this step replaces the point instead of
            // adding another.
            items[0] = set;
        }

        public override void StepInitialize()
        {
            _module = WizardProps["Module"] as ModulePressure;
        }
    }
}
