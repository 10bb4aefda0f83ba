/*
 * A modal dialog that edits two calibration dates, a user span and an RRef value. Callers set the
 * properties, show the dialog, and read the properties back when the result is OK. The designer
 * turns CausesValidation off on every input, and only the OK click turns it on, for the visible
 * inputs alone, before calling ValidateChildren. Each Validating handler checks its own range.
 * Each Validated handler copies the parsed text into the float field that the UserSpan or RRef
 * getter returns.
 */
using GarvoNia.Common.Util;
using GarvoNia.Modules.sytaZoModules;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace GarvoNia.sytaZo.PluginConfig.Config.sytaZo.Modules
{
    public partial class EditRTDCalData : Form
    {
        #region Public Properties
        /// <summary>
        /// Setting this also moves the lower bound of both pickers. The date Validating handlers
        /// compare against the same value.
        /// </summary>
        public DateTime MinCalDate 
        { 
            get 
            { 
                return _dtMinCalDate; 
            } 
            set 
            { 
                _dtMinCalDate = value;
                _dtCalDue.MinDate = value;
                _dtCalOn.MinDate = value; 
            } 
        }
        /// <summary>
        /// These read and write the pickers directly and keep no field of their own, so they always
        /// reflect what is on screen.
        /// </summary>
        public DateTime CalOn { get { return _dtCalOn.Value; } set { _dtCalOn.Value = value; } }
        public DateTime CalDue { get { return _dtCalDue.Value; } set { _dtCalDue.Value = value; } }
        /// <summary>
        /// The getter returns the field, not the text box. Typed text becomes the value only after
        /// _tbSpan_Validated runs. The setter shows five decimals, so 1.0 appears as "1.00000".
        /// </summary>
        public float UserSpan
        {
            get {return _userSpan;} 
            set { _userSpan = value; _tbUserspan.Text = _userSpan.ToString("F05"); } 
        }
        public float RRef 
        { 
            get { return _RRef; } 
            set { _RRef = value; _tbRRef.Text = _RRef.ToString("F05"); }
        }
        /// <summary>
        /// Hiding the RRef box also excludes it from validation, because the OK click sets
        /// CausesValidation from Visible. RRef then keeps its last set value.
        /// </summary>
        public bool ShowRRef { get { return _lblRRef.Visible; } set { _lblRRef.Visible = value; _tbRRef.Visible = value; } }
        #endregion

        #region Public Members
        /// <summary>
        /// These are inclusive limits read by the Validating handlers. Because they are public, a
        /// caller can change them before showing the dialog.
        /// </summary>
        public float MinUserspan = 0.95F;
        public float MaxUserspan = 1.05F;
        public float MinRRef = 495.0F;
        public float MaxRRef = 505.0F;
        #endregion

        #region Private Members
        private ModuleRTD100 _module;
        /// <summary>
        /// Applied to both pickers in the constructor, replacing the MinDate set by the designer.
        /// </summary>
        private DateTime _dtMinCalDate = new DateTime(2009, 1, 1);
        float _userSpan = 1.0f;
        float _RRef = 500.0f;
        #endregion

        #region Constructors
        public EditRTDCalData(ModuleRTD100 module)
        {
            _module = module;
            InitializeComponent();
            // This must follow InitializeComponent, because the pickers are created there.
            this._dtCalDue.MinDate = this._dtMinCalDate;
            this._dtCalOn.MinDate = this._dtMinCalDate;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Validation runs only inside this click. ValidateChildren raises Validating on each
        /// input, and DialogResult becomes OK only if no handler cancels. The finally block
        /// switches validation off again, so later focus changes show no messages.
        /// </summary>
        private void _btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                _dtCalDue.CausesValidation = _dtCalDue.Visible;
                _dtCalOn.CausesValidation = _dtCalOn.Visible;
                _tbUserspan.CausesValidation = _tbUserspan.Visible;
                _tbRRef.CausesValidation = _tbRRef.Visible;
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
                _tbRRef.CausesValidation = false;
            }
        }
        private void _btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
        /// <summary>
        /// The CausesValidation check makes this a no-op when Validating fires outside the OK
        /// click. A date equal to MinCalDate passes.
        /// </summary>
        private void _dtCalOn_Validating(object sender, CancelEventArgs e)
        {
            if (_dtCalOn.CausesValidation && _dtCalOn.Value < this.MinCalDate)
            {
                CrystalMessageBox.Show("Please enter a date greater than " + this._dtMinCalDate.ToShortDateString(),
                            "Calibration Date", MessageBoxButtons.OK);
                _dtCalOn.Focus();
                e.Cancel = true;
            }
        }
        private void _dtCalDue_Validating(object sender, CancelEventArgs e)
        {
            if (_dtCalDue.CausesValidation && _dtCalDue.Value < this.MinCalDate)
            {
                CrystalMessageBox.Show("Please enter a date greater than " + this._dtMinCalDate.ToShortDateString(),
                            "Calibration Date", MessageBoxButtons.OK);
                _dtCalDue.Focus();
                e.Cancel = true;
            }
        }
        /// <summary>
        /// Any value outside MinUserspan..MaxUserspan is rethrown as FormatException, so it reports
        /// the same message as unparsable text. For example, "1.2" fails with the limits shown as
        /// "0.95" and "1.05". Empty text also fails, because Convert.ToSingle throws
        /// FormatException on it.
        /// </summary>
        private void _tbSpan_Validating(object sender, CancelEventArgs e)
        {
            if (_tbUserspan.CausesValidation)
            {
                string errorMsg = string.Empty;
                try
                {
                    float tempUserSpan = Convert.ToSingle(_tbUserspan.Text);
                    if (tempUserSpan < MinUserspan || tempUserSpan > MaxUserspan)
                    {
                        throw new FormatException();
                    }
                }
                catch (FormatException)
                {
                    errorMsg = string.Format(GarvoNia.sytaZo.PluginConfig.Properties.Resources.InvalidUserspanFormat,
                    _tbUserspan.Text, MinUserspan.ToString("F2"), MaxUserspan.ToString("F2"));
                }
                catch (OverflowException)
                {
                    errorMsg = string.Format(GarvoNia.sytaZo.PluginConfig.Properties.Resources.InvalidUserspanFormat,
                    _tbUserspan.Text, MinUserspan.ToString("F2"), MaxUserspan.ToString("F2"));
                }
                finally
                {
                    // A non-empty message means failure: the handler cancels validation, which
                    // keeps DialogResult unset, then reselects the text.
                    if (string.Empty != errorMsg)
                    {
                        e.Cancel = true;
                        CrystalMessageBox.Show(errorMsg, this.Text, MessageBoxButtons.OK);
                        _tbUserspan.SelectAll();
                        _tbUserspan.Focus();
                    }
                }
            }
        }
        /// <summary>
        /// This runs after an uncancelled Validating. The empty catch keeps the previous value if
        /// the text cannot be parsed.
        /// </summary>
        private void _tbSpan_Validated(object sender, EventArgs e)
        {
            try
            {
                _userSpan = Convert.ToSingle(_tbUserspan.Text);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Same scheme as the span check, with an inclusive range of 495 to 505. For example,
        /// "494.9" is rejected.
        /// </summary>
        private void _tbRRef_Validating(object sender, CancelEventArgs e)
        {
            if (_tbRRef.CausesValidation)
            {
                string errorMsg = string.Empty;
                try
                {
                    float tempRRef = Convert.ToSingle(_tbRRef.Text);
                    if (tempRRef < MinRRef || tempRRef > MaxRRef)
                    {
                        throw new FormatException();
                    }
                }
                catch (FormatException)
                {
                    errorMsg = string.Format(GarvoNia.sytaZo.PluginConfig.Properties.Resources.InvalidRRefFormat,
                    _tbRRef.Text, MinRRef.ToString("F2"), MaxRRef.ToString("F2"));
                }
                catch (OverflowException)
                {
                    errorMsg = string.Format(GarvoNia.sytaZo.PluginConfig.Properties.Resources.InvalidRRefFormat,
                    _tbRRef.Text, MinRRef.ToString("F2"), MaxRRef.ToString("F2"));
                }
                finally
                {
                    if (string.Empty != errorMsg)
                    {
                        CrystalMessageBox.Show(errorMsg, this.Text, MessageBoxButtons.OK);
                        _tbRRef.SelectAll();
                        _tbRRef.Focus();
                        e.Cancel = true;
                    }
                }
            }
        }
        /// <summary>
        /// Copies the accepted text into the field that RRef returns. Parse failures leave the old
        /// value in place.
        /// </summary>
        private void _tbRRef_Validated(object sender, EventArgs e)
        {
            try
            {
                _RRef = Convert.ToSingle(_tbRRef.Text);
            }
            catch
            {
            }
        }

        #endregion
    }
}
