/*
 * A wizard step collects one calibration point: the pressure actually applied and the value the
 * gauge shows, both entered in a unit chosen from the module's enabled units. StepInitialize takes
 * the module and the shared settings "SelectedUnit" and "UseDisplayedValue" from WizardProps, then
 * fills the unit list and the text boxes. It must run before any timer tick, since the tick reads
 * from the module. When the check box is on, a timer copies the module's live reading into the
 * indicated box. StepValidating checks that both boxes parse as numbers, and StepValidated stores
 * the pair in PSI in the shared "DataPoints" list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using GarvoNia.Common;
using GarvoNia.Common.Util;
using GarvoNia.Common.Wizard;
using GarvoNia.Modules.sytaZoModules;

namespace GarvoNia.sytaZo.PluginConfig.Config.sytaZo.Modules.WizardPressureCalibration
{
    public partial class WizardPressureCalibrationSetPoint : WizardStep
    {
        protected internal TextBox _tbApplied;
        protected internal TextBox _tbIndicated;
        protected internal CheckBox _ckUseDisplayedValues;
        protected internal Label _lblInstructions;
        protected internal ComboBox _cbUnits;
        protected internal double _recommendedSetPoint = 0;
        private ModulePressure _module;
        private Unit.Units _defaultUnit = Unit.Units.mmHg;

        /// <summary>
        /// recommendedSetPoint is in PSI. It seeds the applied text and is also the key this
        /// step's point is stored under.
        /// </summary>
        public WizardPressureCalibrationSetPoint(String title, String instructions, double recommendedSetPoint, Unit.Units defaultUnit)
        {
            _defaultUnit = defaultUnit;
            Text = title;
            _recommendedSetPoint = recommendedSetPoint;
            InitializeComponent();
            _lblInstructions.Text = instructions;
        }

        public override void StepInitialize()
        {
            // WizardProps is shared by every step, so the module, the chosen unit and the data
            // points carry from one step to the next.
            _module = WizardProps["Module"] as ModulePressure;

            // The list is filled only once, so revisiting the step keeps the existing data source
            // and selection.
            if (_cbUnits.DataSource == null)
            {
                var unitsList = new List<Unit>();
                unitsList.AddRange(_module.EnabledUnits);
                _cbUnits.DataSource = unitsList;
            }

            var unit = new Unit(_defaultUnit);
            // With no enabled units, nothing is selected and the seed conversion below uses the
            // default unit.
            if (_cbUnits.Items.Count > 0)
            {
                // If the default unit is not among the enabled units, the first listed unit is
                // used instead.
                if (_cbUnits.Items.IndexOf(unit) == -1)
                {
                    unit = _cbUnits.Items[0] as Unit;
                }
                // A unit stored by an earlier step takes precedence, so every step shows the same
                // unit. Otherwise this step records its own choice for the steps after it.
                if (WizardProps.ContainsKey("SelectedUnit"))
                {
                    unit = WizardProps["SelectedUnit"] as Unit;
                }
                else
                {
                    WizardProps["SelectedUnit"] = unit;
                }

                _cbUnits.SelectedItem = unit;
            }
            // The applied box is seeded only when it is empty, so values typed on an earlier visit
            // survive a return to this step.
            if (_tbApplied.Text.Length == 0)
            {
                // The recommended point is converted from PSI into the selected unit and rounded
                // to the module's precision for that unit.
                var f = (float)Unit.Convert(_recommendedSetPoint,Unit.Units.PSI,unit.Value);
                _tbApplied.Text = Math.Round(f, _module.GetPrecision(unit.Value)).ToString();
            }

            if (_tbIndicated.Text.Length == 0)
            {
                _tbIndicated.Text = _tbApplied.Text;
            }

            if (WizardProps.ContainsKey("UseDisplayedValue"))
            {
                // Restoring the check box also starts the timer. The direct tick fills the
                // indicated box at once instead of after the first 333 ms interval.
                _ckUseDisplayedValues.Checked = (bool)WizardProps["UseDisplayedValue"];
                _timerReading.Enabled = _ckUseDisplayedValues.Checked;
                if (_timerReading.Enabled)
                {
                    _timerReading_Tick(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// This event fires only when the user picks a unit, not when SelectedItem is set in code,
        /// so only a user's choice is saved.
        /// </summary>
        private void _cbUnits_SelectionChangeCommitted(object sender, EventArgs e)
        {
            WizardProps["SelectedUnit"] = _cbUnits.SelectedItem;
        }

        /// <summary>
        /// This event also fires on programmatic selection, which keeps the unit label beside the
        /// indicated box in step with the combo box.
        /// </summary>
        private void _cbUnits_SelectedIndexChanged(object sender, EventArgs e)
        {
            _lblUnit.Text = _cbUnits.SelectedItem.ToString();
        }

        private void _ckUseDisplayedValues_CheckedChanged(object sender, EventArgs e)
        {
            WizardProps["UseDisplayedValue"] = _ckUseDisplayedValues.Checked;
            // With live readings on, the indicated box is read-only, so the user cannot type over
            // the polled value.
            _tbIndicated.ReadOnly = _ckUseDisplayedValues.Checked;
            _timerReading.Enabled = _ckUseDisplayedValues.Checked;
        }

        private void _timerReading_Tick(object sender, EventArgs e)
        {
            Unit.Units unit  = ((Unit) _cbUnits.SelectedItem).Value;
            var reading = _module.GetReading(unit);
            // The reading is formatted with as many decimals as the module's precision allows;
            // with precision 2, a reading of 3.14159 shows as 3.14.
            _tbIndicated.Text = reading.ToString("f" + _module.GetPrecision(unit).ToString());
        }

        public override void  StepValidating(CancelEventArgs e)
        {
            double appliedPressure = 0;

            try
            {
                // A FormatException cancels the step and returns focus to the box. Other
                // exceptions, such as an OverflowException, are only logged and do not cancel.
                appliedPressure = Convert.ToDouble(_tbApplied.Text);
            }
            catch (FormatException ex)
            {
                e.Cancel = true;

                CrystalMessageBox.Show("Please enter a valid floating point number.");
                _tbApplied.Focus();
                _tbApplied.SelectAll();

                Debug.WriteLine(ex.ToString());
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }

            if (!e.Cancel)
            {
                try
                {
                    // The rounded value is discarded; parsing the text is what checks it.
                    Math.Round(Convert.ToDouble(_tbIndicated.Text), _module.GetPrecision(((Unit)_cbUnits.SelectedItem).Value));
                }
                catch (FormatException ex)
                {
                    CrystalMessageBox.Show("Please enter a valid floating point number.");
                    _tbIndicated.Focus();
                    _tbIndicated.SelectAll();
                    e.Cancel = true;

                    Debug.WriteLine(ex.ToString());
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Holds the applied value (actual) and the gauge value (displayed) for one point.
        /// </summary>
        internal struct SetPoint
        {
            internal double actual;
            internal double displayed;
        }

        public override void StepValidated()
        {
            try
            {
                SortedList<double, SetPoint> items = WizardProps["DataPoints"] as SortedList<double, SetPoint>;

                SetPoint set = new SetPoint();
                // Both values are converted from the selected unit to PSI, so stored points share
                // one unit. Keying by _recommendedSetPoint makes a revisit replace this step's
                // point instead of adding another.
                set.actual = Unit.Convert(Convert.ToDouble(_tbApplied.Text), ((Unit)_cbUnits.SelectedItem).Value, Unit.Units.PSI);
                set.displayed = Unit.Convert(Convert.ToDouble(_tbIndicated.Text), ((Unit)_cbUnits.SelectedItem).Value, Unit.Units.PSI);

                items[_recommendedSetPoint] = set;
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
        }
    }
}
