/*
 * A modal dialog for a pressure module's calibration data: the calibrated-on and due dates, a
 * userspan factor, and a user offset that is stored in PSIG but typed and shown in a unit picked
 * from the module's enabled units. The caller sets the offset, display unit, minimum date and
 * offset visibility, shows the form, and after an OK result reads the values back through the
 * properties. Validation is off on the inputs until OK is clicked; the Validated handlers then
 * copy the parsed text into the fields behind UserSpan and UserOffset. The wizard button runs a
 * calibration wizard whose results overwrite the offset, its unit and the userspan.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using GarvoNia.Common;
using GarvoNia.Common.Util;
using GarvoNia.LanroVio.Wizard;
using GarvoNia.sytaZo.PluginConfig.Properties;
using GarvoNia.sytaZo.PluginConfig.Config.sytaZo.Modules.WizardBAROCalibration;
using GarvoNia.sytaZo.PluginConfig.Config.sytaZo.Modules.WizardPressureCalibration;
using GarvoNia.Modules.sytaZoModules;
using System.Collections.Generic;

namespace GarvoNia.sytaZo.PluginConfig.Config.sytaZo.Modules
{
    public partial class EditPressureCalData : Form
    {
        /// <summary>
        /// The module supplies the precision per unit, the default and enabled units, the range and
        /// the initial userspan, and it is handed to the wizard.
        /// </summary>
        private ModulePressure _module;
        /// <summary>
        /// Always held in PSIG; the text box shows it converted into _offsetDisplayUnit.
        /// </summary>
        private double _userOffset;
        /// <summary>
        /// Null until the caller sets OffsetDisplayUnit or Load falls back to the module's default
        /// unit.
        /// </summary>
        private Unit _offsetDisplayUnit;
        /// <summary>
        /// Earliest accepted date for both pickers; Load and the MinCalDate setter copy it into
        /// their MinDate, and the Validating handlers check it again.
        /// </summary>
        DateTime _dtMinCalDate = new DateTime(2009, 1, 1);
        /// <summary>
        /// Inclusive userspan bounds: 0.95 and 1.05 pass, 1.06 is rejected.
        /// </summary>
        public float MinUserspan = 0.95f;
        public float MaxUserspan = 1.05f;
        float _userSpan = 1f;
        /// <summary>
        /// Offset bounds are in PSIG and are converted to the display unit only when checked.
        /// </summary>
        public float MinOffset = -1f;
        public float MaxOffset = 1f;
        public EditPressureCalData(ModulePressure module)
        {
            _module = module;
            InitializeComponent();
        }

        /// <summary>
        /// Only visible inputs get validation turned on, so hidden offset controls cannot block OK.
        /// ValidateChildren returns false if any Validating handler cancels, which leaves the
        /// dialog open. The finally block turns validation off again so moving focus or pressing
        /// Cancel never raises the error boxes.
        /// </summary>
        private void _btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                _dtCalDue.CausesValidation = _dtCalDue.Visible;
                _dtCalOn.CausesValidation = _dtCalOn.Visible;
                _tbUserspan.CausesValidation = _tbUserspan.Visible;
                _tbOffset.CausesValidation = _tbOffset.Visible;
                _cbOffsetUnits.Visible = _tbOffset.Visible;
                if (ValidateChildren())
                {
                    DialogResult = DialogResult.OK;
                }
            }
            finally
            {
                _dtCalDue.CausesValidation = false;
                _dtCalOn.CausesValidation = false;
                _tbUserspan.CausesValidation = false;
                _tbOffset.CausesValidation = false;
            }
        }

        /// <summary>
        /// The designer also sets this button's DialogResult and makes it the CancelButton.
        /// </summary>
        private void _btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// The setter applies the date to both pickers at once, and Load applies the stored value
        /// again.
        /// </summary>
        public DateTime MinCalDate
        {
            set
            {
                _dtMinCalDate = value;
                _dtCalDue.MinDate = value;
                _dtCalOn.MinDate = value;
            }
            get { return _dtMinCalDate; }
        }

        /// <summary>
        /// No backing field: the date lives in the picker, and a DateTimePicker throws if Value is
        /// set outside its MinDate..MaxDate.
        /// </summary>
        public DateTime CalOn
        {
            get { return _dtCalOn.Value; }
            set { _dtCalOn.Value = value; }
        }

        public DateTime CalDue
        {
            get { return _dtCalDue.Value; }
            set { _dtCalDue.Value = value; }
        }

        /// <summary>
        /// Read-only: it holds the last text that passed validation or the wizard's result, and
        /// starts at 1.
        /// </summary>
        public float UserSpan
        {
            get { return _userSpan; }
        }

        /// <summary>
        /// In PSIG, not in the display unit.
        /// </summary>
        public double UserOffset
        {
            get { return _userOffset; }
            set { _userOffset = value; }
        }

        /// <summary>
        /// The label, text box and unit combo are shown or hidden together; the OK click uses the
        /// text box's visibility to decide whether the offset is checked.
        /// </summary>
        public bool ShowUserOffset
        {
            get { return _lblOffset.Visible; }
            set
            {
                _lblOffset.Visible = value;
                _tbOffset.Visible = value;
                _cbOffsetUnits.Visible = value;
            }
        }

        /// <summary>
        /// Does nothing unless the OK click enabled validation. Only dates strictly earlier than
        /// MinCalDate fail; a date equal to it passes.
        /// </summary>
        private void _dtCalOn_Validating(object sender, CancelEventArgs e)
        {
            if (_dtCalOn.CausesValidation && _dtCalOn.Value < MinCalDate)
            {
                CrystalMessageBox.Show(
                    "Please enter a date greater than " + _dtMinCalDate.ToShortDateString(), "Calibration Date",
                    MessageBoxButtons.OK);
                e.Cancel = true;
            }
        }

        private void _dtCalDue_Validating(object sender, CancelEventArgs e)
        {
            if (_dtCalDue.CausesValidation && _dtCalDue.Value < MinCalDate)
            {
                CrystalMessageBox.Show(
                    "Please enter a date greater than " + _dtMinCalDate.ToShortDateString(), "Calibration Date",
                    MessageBoxButtons.OK);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// An in-range check failure is thrown as a FormatException so that bad text, overflow and
        /// out-of-range values all reach the same message. For example "1.2" parses but exceeds
        /// 1.05 and is rejected. The finally block shows the message and cancels only when one was
        /// set.
        /// </summary>
        private void _tbUserspan_Validating(object sender, CancelEventArgs e)
        {
            if (_tbUserspan.CausesValidation)
            {
                string errorMessage = string.Empty;
                try
                {
                    float userSpan = Convert.ToSingle(_tbUserspan.Text);
                    if (userSpan < MinUserspan || userSpan > MaxUserspan)
                        throw new FormatException();
                }
                catch (FormatException)
                {
                    errorMessage = String.Format(Resources.InvalidUserspanFormat,
                        _tbUserspan.Text, MinUserspan.ToString("F2"), MaxUserspan.ToString("F2"));
                }
                catch (OverflowException)
                {
                    errorMessage = String.Format(Resources.InvalidUserspanFormat,
                        _tbUserspan.Text, MinUserspan.ToString("F2"), MaxUserspan.ToString("F2"));
                }
                finally
                {
                    if (string.Empty != errorMessage)
                    {
                        e.Cancel = true;
                        CrystalMessageBox.Show(errorMessage, Text,
                            MessageBoxButtons.OK);
                    }
                }
            }

        }

        /// <summary>
        /// Runs after Validating did not cancel; if the text does not parse, the empty catch keeps
        /// the previous _userSpan.
        /// </summary>
        private void _tbUserspan_Validated(object sender, EventArgs e)
        {
            try
            {
                _userSpan = Convert.ToSingle(_tbUserspan.Text);
            }
            catch { }
        }

        /// <summary>
        /// The PSIG bounds are converted to the display unit and rounded to that unit's precision,
        /// and the entered value is rounded the same way before comparing. With precision 2 and
        /// bounds of 1.00, "1.004" rounds to 1.00 and passes, while "1.006" rounds to 1.01 and
        /// fails. If formatting the resource message throws, a fixed message is used instead.
        /// </summary>
        private void _tbOffset_Validating(object sender, CancelEventArgs e)
        {
            if (_tbOffset.CausesValidation)
            {
                int precision = _module.GetPrecision(_offsetDisplayUnit.Value);
                double minVal = Math.Round(Unit.Convert(MinOffset, Unit.Units.PSIG, _offsetDisplayUnit.Value), precision);
                double maxVal = Math.Round(Unit.Convert(MaxOffset, Unit.Units.PSIG, _offsetDisplayUnit.Value), precision);
                
                string errorMessage = string.Empty;
                try
                {
                    double offset = Convert.ToDouble(_tbOffset.Text);
                    offset = Math.Round(offset, precision);
                    if (offset < minVal || offset > maxVal)
                        throw new FormatException();
                }
                catch (FormatException)
                {
                    try
                    {
                        errorMessage = String.Format(Resources.InvalidOffsetFormatWithUnits,
                            _tbOffset.Text, minVal.ToString(),
                            maxVal.ToString(), _offsetDisplayUnit.ShortName);
                    }
                    catch
                    { errorMessage = "Offset value is invalid."; }
                }
                catch (OverflowException)
                {
                    try
                    {
                        errorMessage = String.Format(Resources.InvalidOffsetFormatWithUnits,
                            _tbOffset.Text, minVal.ToString(),
                            maxVal.ToString(), _offsetDisplayUnit.ShortName);
                    }
                    catch
                    { errorMessage = "Offset value is invalid."; }
                }
                finally
                {
                    if (string.Empty != errorMessage)
                    {
                        CrystalMessageBox.Show(errorMessage, Text,
                            MessageBoxButtons.OK);
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// Only text the user edited is converted back to PSIG; otherwise the stored offset is kept
        /// rather than replaced by its rounded display form.
        /// </summary>
        private void _tbOffset_Validated(object sender, EventArgs e)
        {
            try
            {
                if (_tbOffset.Modified)
                {
                    _userOffset = (float)Unit.Convert(Convert.ToSingle(_tbOffset.Text),
                        _offsetDisplayUnit.Value, Unit.Units.PSIG);
                }
            }
            catch { }
        }

        /// <summary>
        /// The module and the current unit selection go to the wizard through its Properties
        /// dictionary. After OK, the dictionary may return SelectedUnit, UserOffset (in PSIG) and
        /// Userspan. BARO modules get one-point and two-point steps with fixed set points; other
        /// modules calibrate at half of MaxRange and at full MaxRange, e.g. 50 and 100 when
        /// MaxRange is 100.
        /// </summary>
        private void _btnUserspanWizard_Click(object sender, EventArgs e)
        {
            WizardForm f = new WizardForm();
            f.Owner = this;
            f.Properties["Module"] = _module;
            if (_module is ModuleBARO)
            {
                f.AddStep(new WizardBAROStart());
                f.AddStep(new WizardBAROChooseMethod());
                f.AddStep(new WizardBAROSetPoint(Resources.BAROWizardOnePointTitle,
                    Resources.BAROWizardOnePointInstructions, 14.503684F, _module.DefaultUnit.Value,
                    WizardBAROChooseMethod.BAROCalMode.OnePoint));
                f.AddStep(new WizardBAROSetPoint(Resources.BAROWizardTwoPointTitle,
                    Resources.BAROWizardTwoPointLoInstructions, 10.152579F, _module.DefaultUnit.Value,
                    WizardBAROChooseMethod.BAROCalMode.TwoPoint));
                f.AddStep(new WizardBAROSetPoint(Resources.BAROWizardTwoPointTitle,
                    Resources.BAROWizardTwoPointHiInstructions, 15.954052F, _module.DefaultUnit.Value,
                    WizardBAROChooseMethod.BAROCalMode.TwoPoint));
                f.AddStep(new WizardBAROFinish());
            }
            else
            {
                float zero = _module.MaxRange / 2;
                float span = _module.MaxRange;
                f.AddStep(new WizardPressureCalibrationStart());
                f.AddStep(new WizardPressureCalibrationVent());
                f.AddStep(new WizardPressureCalibrationSetPoint(Resources.PressureUserspanMidpointTitle,
                    Resources.PressureUserspanMidpointInstructions, zero, _module.DefaultUnit.Value));
                f.AddStep(new WizardPressureCalibrationSetPoint(Resources.PressureUserspanFullscaleTitle,
                    Resources.PressureUserspanFullScaleInstructions, span, _module.DefaultUnit.Value));
                f.AddStep(new WizardPressureCalibrationFinish());
            }
            f.Properties["SelectedUnit"] = _cbOffsetUnits.SelectedItem;
            if (DialogResult.OK == f.ShowDialog())
            {
                // If the wizard returned no unit, the combo's current item is used to format the
                // offset.
                Unit selectedDispUnit = f.Properties["SelectedUnit"] as Unit;
                if (selectedDispUnit != null)
                {
                    _cbOffsetUnits.SelectedItem = selectedDispUnit;
                    _offsetDisplayUnit = selectedDispUnit;
                }
                else
                    selectedDispUnit = _cbOffsetUnits.SelectedItem as Unit;
                if (f.Properties.ContainsKey("UserOffset"))
                {
                    // Unboxing to float requires the wizard to store exactly a float here; any
                    // other boxed type throws.
                    _userOffset = (float)f.Properties["UserOffset"];
                    float userOffsetToDisplay = (float)Unit.Convert(_userOffset,
                        Unit.Units.PSIG, selectedDispUnit.Value);
                    // The format becomes "f" plus the unit's precision, e.g. "f3" for a precision
                    // of 3.
                    _tbOffset.Text = userOffsetToDisplay.ToString("f"
                        + _module.GetPrecision(selectedDispUnit.Value).ToString());
                }
                if (f.Properties.ContainsKey("Userspan"))
                {
                    _userSpan = (float)f.Properties["Userspan"];
                    // Five decimals, the same format Load uses.
                    _tbUserspan.Text = _userSpan.ToString("f5");
                }
            }
        }

        /// <summary>
        /// Shows the offset again in the newly chosen unit. Unedited text is rebuilt from the
        /// stored PSIG offset. Edited text is converted from the previous unit and also written
        /// back to _userOffset. Choosing the same unit changes nothing.
        /// </summary>
        private void _cbOffsetUnits_SelectionChangeCommitted(object sender, EventArgs e)
        {
            try
            {
                if (!_offsetDisplayUnit.Equals((Unit)_cbOffsetUnits.SelectedItem))
                {
                    double dispValue = _userOffset;
                    Unit.Units oldDispUnit = Unit.Units.PSIG;
                    Unit.Units newDispUnit = ((Unit)_cbOffsetUnits.SelectedItem).Value;

                    bool modified = _tbOffset.Modified;
                    if (modified)
                    {
                        // Typed text is in the previous display unit. If it does not parse, the
                        // catch below leaves the text and the unit unchanged and shows the unit
                        // again in the combo.
                        dispValue = Convert.ToDouble(_tbOffset.Text);
                        oldDispUnit = _offsetDisplayUnit.Value;
                    }
                    dispValue = Unit.Convert(dispValue, oldDispUnit, newDispUnit);
                    _tbOffset.Text = dispValue.ToString("f" + 
                        _module.GetPrecision(newDispUnit).ToString());
                    _offsetDisplayUnit = (Unit)_cbOffsetUnits.SelectedItem;
                    if (modified)
                    {
                        // Stores the typed value in PSIG so it survives later unit changes before
                        // validation runs.
                        _userOffset = Unit.Convert(dispValue, _offsetDisplayUnit.Value, Unit.Units.PSIG);
                    }
                }
            }
            catch { _cbOffsetUnits.SelectedItem = _offsetDisplayUnit; }
        }
        
        /// <summary>
        /// May be set before the dialog is shown; if it is left null, Load uses the module's
        /// default unit.
        /// </summary>
        public Unit OffsetDisplayUnit
        {
            get { return _offsetDisplayUnit; }
            set { _offsetDisplayUnit = value; }
        }

        /// <summary>
        /// The unit must be resolved before the offset text is formatted and the combo item is
        /// selected, and DataSource is assigned before SelectedItem so that the item can be found
        /// in the list. The wizard button is hidden and disabled for modules that are not
        /// ModuleBARO. The userspan text comes from the module, not from _userSpan.
        /// </summary>
        private void EditPressureCalData_Load(object sender, EventArgs e)
        {
            if (null == _offsetDisplayUnit)
                _offsetDisplayUnit = _module.DefaultUnit;
            if (!(_module is ModuleBARO))
            {
                _btnUserspanWizard.Enabled = _btnUserspanWizard.Visible = false;
            }
            _dtCalDue.MinDate = _dtMinCalDate;
            _dtCalOn.MinDate = _dtMinCalDate;
            _tbUserspan.Text = _module.UserSpan.ToString("f5");
            _tbOffset.Text = Unit.Convert(_userOffset, Unit.Units.PSIG,
                _offsetDisplayUnit.Value).ToString("f" +
                _module.GetPrecision(_offsetDisplayUnit.Value).ToString());
            List<Unit> enabledUnits = new List<Unit>(_module.EnabledUnits);
            _cbOffsetUnits.DataSource = enabledUnits;
            _cbOffsetUnits.SelectedItem = _offsetDisplayUnit;
        }
    }
}
