/*
 * A modal WinForms dialog for editing a calibrated-on date, a calibration-due date, and userspan
 * and offset values for the mA and VDC channels. Callers set the properties, which write both the
 * backing fields and the on-screen text, show the dialog, and read the properties back when it
 * returns OK. The date pickers and text boxes keep CausesValidation false, so ordinary focus
 * changes do not run the checks; the OK handler turns validation on only while it calls
 * ValidateChildren. The Validating handlers enforce ranges and show a message on failure, and the
 * Validated handlers parse the accepted text into the backing fields that the getters return.
 */
using System;


using System.ComponentModel;



using System.Windows.Forms;

using GarvoNia.Modules.sytaZoModules;

using GarvoNia.Common.sytaZo.Units;

using GarvoNia.Common.Util;

using GarvoNia.sytaZo.PluginConfig.Properties;



namespace GarvoNia.sytaZo.PluginConfig.Config.sytaZo.Modules

{
    /// <summary>

    /// EditMA20CalData form ... used to edit mA20 calibration information

    /// </summary>

    public class EditMA20CalData : Form

    {

        /// <summary>
        /// Holds designer components and is disposed in Dispose; it stays null unless the designer
        /// adds components to it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Backs CalOn directly, with no separate field; its MinDate follows MinCalDate.
        /// </summary>
        private System.Windows.Forms.DateTimePicker _dtCalOn;

        private System.Windows.Forms.DateTimePicker _dtCalDue;

        /// <summary>
        /// The shared userspan handlers tell this box from _tbUserspan_VDC by comparing the sender
        /// against each field.
        /// </summary>
        private System.Windows.Forms.TextBox _tbUserspan_mA;

        private System.Windows.Forms.TextBox _tbOffset_mA;

        private System.Windows.Forms.Button _btnUserspanWizard;

        private System.Windows.Forms.Button _btnOK;

        private System.Windows.Forms.Button _btnCancel;

        private System.Windows.Forms.Button button1;

        private System.Windows.Forms.TextBox _tbUserspan_VDC;

        private System.Windows.Forms.TextBox _tbOffset_VDC;



        /// <summary>
        /// Lower bound for both date pickers. It is applied in the constructor and by the
        /// MinCalDate setter, and the date Validating handlers compare against it.
        /// </summary>
        private DateTime _dtMinCalDate = new DateTime(2009, 01, 01);



        private ModuleMA20 _module;



        //Default min/max calibration/userspan settings

        public float MinUserspan_mA = 0.95f;

        /// <summary>
        /// The userspan and offset bounds are public fields that are read each time validation
        /// runs, so a caller can change them before showing the dialog. With the defaults, "1.06"
        /// is rejected because 1.06 &gt; 1.05.
        /// </summary>
        public float MaxUserspan_mA = 1.05f;

        /// <summary>
        /// Returned by UserSpan_mA and changed only by its setter and by _userspan_Validated, so an
        /// edit is not seen by the getter until it passes validation.
        /// </summary>
        private float _userSpan_mA = 1.0f;



        public float MinOffset_mA = -1.0f;

        public float MaxOffset_mA = 1.0f;

        /// <summary>
        /// Holds values rounded to three decimals when they come from _tbOffsetValidated.
        /// </summary>
        private float _offset_mA = 0;



        //Default min/max calibration/userspan settings

        public float MinUserspan_VDC = 0.95f;

        public float MaxUserspan_VDC = 1.05f;

        /// <summary>
        /// VDC counterpart of _userSpan_mA, filled by the same setter and Validated paths.
        /// </summary>
        private float _userSpan_VDC = 1.0f;



        public float MinOffset_VDC = -1.0f;

        public float MaxOffset_VDC = 1.0f;

        /// <summary>
        /// VDC counterpart of _offset_mA, also rounded to three decimals after validation.
        /// </summary>
        private float _offset_VDC = 0;



        /// <summary>

        /// constructor

        /// </summary>

        /// <param name="module">module to edit</param>

        public EditMA20CalData(ModuleMA20 module)

        {

            _module = module;



            // Must run before the MinDate assignments below, because the pickers are created
            // inside InitializeComponent.
            InitializeComponent();



            // Replaces the lower MinDate that the designer set, so the pickers cannot go below
            // _dtMinCalDate.
            _dtCalDue.MinDate = _dtMinCalDate;

            _dtCalOn.MinDate = _dtMinCalDate;

        }



        /// <summary>

        /// Clean up any resources being used.

        /// </summary>

        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>

        protected override void Dispose(bool disposing)

        {

            // components is only non-null when the designer has added components, so the null
            // check avoids a NullReferenceException.
            if (disposing && (components != null))

            {

                components.Dispose();

            }

            base.Dispose(disposing);

        }



        #region Windows Form Designer generated code



        /// <summary>

        /// Required method for Designer support - do not modify

        /// the contents of this method with the code editor.

        /// </summary>

        private void InitializeComponent()

        {

            System.Windows.Forms.Label label9;

            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditMA20CalData));

            System.Windows.Forms.Label label11;

            System.Windows.Forms.Label _lblOffset;

            System.Windows.Forms.Label label1;

            System.Windows.Forms.Label label2;

            System.Windows.Forms.Label label3;

            System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;

            this._dtCalOn = new System.Windows.Forms.DateTimePicker();

            this._dtCalDue = new System.Windows.Forms.DateTimePicker();

            this._tbOffset_mA = new System.Windows.Forms.TextBox();

            this._tbUserspan_mA = new System.Windows.Forms.TextBox();

            this.button1 = new System.Windows.Forms.Button();

            this._tbUserspan_VDC = new System.Windows.Forms.TextBox();

            this._tbOffset_VDC = new System.Windows.Forms.TextBox();

            this._btnUserspanWizard = new System.Windows.Forms.Button();

            this._btnOK = new System.Windows.Forms.Button();

            this._btnCancel = new System.Windows.Forms.Button();

            label9 = new System.Windows.Forms.Label();

            label11 = new System.Windows.Forms.Label();

            _lblOffset = new System.Windows.Forms.Label();

            label1 = new System.Windows.Forms.Label();

            label2 = new System.Windows.Forms.Label();

            label3 = new System.Windows.Forms.Label();

            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();

            tableLayoutPanel1.SuspendLayout();

            this.SuspendLayout();

            // 

            // label9

            // 

            resources.ApplyResources(label9, "label9");

            label9.Name = "label9";

            // 

            // label11

            // 

            resources.ApplyResources(label11, "label11");

            label11.Name = "label11";

            // 

            // _lblOffset

            // 

            resources.ApplyResources(_lblOffset, "_lblOffset");

            _lblOffset.Name = "_lblOffset";

            // 

            // label1

            // 

            resources.ApplyResources(label1, "label1");

            label1.Name = "label1";

            // 

            // label2

            // 

            resources.ApplyResources(label2, "label2");

            label2.Name = "label2";

            // 

            // label3

            // 

            resources.ApplyResources(label3, "label3");

            label3.Name = "label3";

            // 

            // tableLayoutPanel1

            // 

            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");

            tableLayoutPanel1.Controls.Add(_lblOffset, 2, 2);

            tableLayoutPanel1.Controls.Add(label9, 0, 0);

            tableLayoutPanel1.Controls.Add(this._dtCalOn, 1, 0);

            tableLayoutPanel1.Controls.Add(label11, 0, 1);

            tableLayoutPanel1.Controls.Add(this._dtCalDue, 1, 1);

            tableLayoutPanel1.Controls.Add(label1, 1, 2);

            tableLayoutPanel1.Controls.Add(this._tbOffset_mA, 2, 3);

            tableLayoutPanel1.Controls.Add(this._tbUserspan_mA, 1, 3);

            tableLayoutPanel1.Controls.Add(label2, 0, 3);

            tableLayoutPanel1.Controls.Add(label3, 0, 4);

            tableLayoutPanel1.Controls.Add(this.button1, 3, 4);

            tableLayoutPanel1.Controls.Add(this._tbUserspan_VDC, 1, 4);

            tableLayoutPanel1.Controls.Add(this._tbOffset_VDC, 2, 4);

            tableLayoutPanel1.Controls.Add(this._btnUserspanWizard, 3, 3);

            tableLayoutPanel1.Name = "tableLayoutPanel1";

            // 

            // _dtCalOn

            // 

            resources.ApplyResources(this._dtCalOn, "_dtCalOn");

            this._dtCalOn.CausesValidation = false;

            tableLayoutPanel1.SetColumnSpan(this._dtCalOn, 2);

            this._dtCalOn.Format = System.Windows.Forms.DateTimePickerFormat.Custom;

            this._dtCalOn.MaxDate = new System.DateTime(2050, 12, 31, 0, 0, 0, 0);

            this._dtCalOn.MinDate = new System.DateTime(1969, 12, 31, 0, 0, 0, 0);

            this._dtCalOn.Name = "_dtCalOn";

            this._dtCalOn.Validating += new System.ComponentModel.CancelEventHandler(this._dtCalOn_Validating);

            // 

            // _dtCalDue

            // 

            resources.ApplyResources(this._dtCalDue, "_dtCalDue");

            this._dtCalDue.CausesValidation = false;

            tableLayoutPanel1.SetColumnSpan(this._dtCalDue, 2);

            this._dtCalDue.Format = System.Windows.Forms.DateTimePickerFormat.Custom;

            this._dtCalDue.MaxDate = new System.DateTime(2050, 12, 31, 0, 0, 0, 0);

            this._dtCalDue.MinDate = new System.DateTime(1969, 12, 31, 0, 0, 0, 0);

            this._dtCalDue.Name = "_dtCalDue";

            this._dtCalDue.Validating += new System.ComponentModel.CancelEventHandler(this._dtCalDue_Validating);

            // 

            // _tbOffset_mA

            // 

            resources.ApplyResources(this._tbOffset_mA, "_tbOffset_mA");

            this._tbOffset_mA.CausesValidation = false;

            this._tbOffset_mA.Name = "_tbOffset_mA";

            this._tbOffset_mA.Validating += new System.ComponentModel.CancelEventHandler(this._tbOffsetValidating);

            this._tbOffset_mA.Validated += new System.EventHandler(this._tbOffsetValidated);

            // 

            // _tbUserspan_mA

            // 

            resources.ApplyResources(this._tbUserspan_mA, "_tbUserspan_mA");

            this._tbUserspan_mA.CausesValidation = false;

            this._tbUserspan_mA.Name = "_tbUserspan_mA";

            this._tbUserspan_mA.Validating += new System.ComponentModel.CancelEventHandler(this._userspan_Validating);

            this._tbUserspan_mA.Validated += new System.EventHandler(this._userspan_Validated);

            // 

            // button1

            // 

            resources.ApplyResources(this.button1, "button1");

            this.button1.Name = "button1";

            this.button1.UseVisualStyleBackColor = true;

            // 

            // _tbUserspan_VDC

            // 

            resources.ApplyResources(this._tbUserspan_VDC, "_tbUserspan_VDC");

            this._tbUserspan_VDC.CausesValidation = false;

            this._tbUserspan_VDC.Name = "_tbUserspan_VDC";

            this._tbUserspan_VDC.Validating += new System.ComponentModel.CancelEventHandler(this._userspan_Validating);

            this._tbUserspan_VDC.Validated += new System.EventHandler(this._userspan_Validated);

            // 

            // _tbOffset_VDC

            // 

            resources.ApplyResources(this._tbOffset_VDC, "_tbOffset_VDC");

            this._tbOffset_VDC.CausesValidation = false;

            this._tbOffset_VDC.Name = "_tbOffset_VDC";

            this._tbOffset_VDC.Validating += new System.ComponentModel.CancelEventHandler(this._tbOffsetValidating);

            this._tbOffset_VDC.Validated += new System.EventHandler(this._tbOffsetValidated);

            // 

            // _btnUserspanWizard

            // 

            resources.ApplyResources(this._btnUserspanWizard, "_btnUserspanWizard");

            this._btnUserspanWizard.Name = "_btnUserspanWizard";

            this._btnUserspanWizard.UseVisualStyleBackColor = true;

            // 

            // _btnOK

            // 

            resources.ApplyResources(this._btnOK, "_btnOK");

            this._btnOK.Name = "_btnOK";

            this._btnOK.UseVisualStyleBackColor = true;

            this._btnOK.Click += new System.EventHandler(this._btnOK_Click);

            // 

            // _btnCancel

            // 

            resources.ApplyResources(this._btnCancel, "_btnCancel");

            this._btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;

            this._btnCancel.Name = "_btnCancel";

            this._btnCancel.UseVisualStyleBackColor = true;

            this._btnCancel.Click += new System.EventHandler(this._btnCancel_Click);

            // 

            // EditMA20CalData

            // 

            this.AcceptButton = this._btnOK;

            resources.ApplyResources(this, "$this");

            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;

            this.CancelButton = this._btnCancel;

            this.ControlBox = false;

            this.Controls.Add(this._btnCancel);

            this.Controls.Add(this._btnOK);

            this.Controls.Add(tableLayoutPanel1);

            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;

            this.MaximizeBox = false;

            this.MinimizeBox = false;

            this.Name = "EditMA20CalData";

            this.ShowIcon = false;

            this.ShowInTaskbar = false;

            this.Load += new System.EventHandler(this.EditMA20CalData_Load);

            tableLayoutPanel1.ResumeLayout(false);

            tableLayoutPanel1.PerformLayout();

            this.ResumeLayout(false);

        }



        #endregion



        #region EVENT HANDLING

        //////////////////////////////////////////////////////////////////////////////

        // Event Handling

        //////////////////////////////////////////////////////////////////////////////



        /// <summary>

        /// OK button click method

        /// </summary>

        /// <param name="sender"></param>

        /// <param name="e"></param>

        private void _btnOK_Click(object sender, EventArgs e)

        {

            // The finally block resets every flag even if a Validating handler throws, which
            // leaves the fields in their non-validating state.
            try

            {

                // Validation is enabled only for visible controls, so hidden fields are not
                // checked. The date handlers also test their own CausesValidation flag.
                _dtCalDue.CausesValidation = _dtCalDue.Visible;

                _dtCalOn.CausesValidation = _dtCalOn.Visible;

                _tbUserspan_mA.CausesValidation = _tbUserspan_mA.Visible;

                _tbOffset_mA.CausesValidation = _tbOffset_mA.Visible;

                _tbUserspan_VDC.CausesValidation = _tbUserspan_VDC.Visible;

                _tbOffset_VDC.CausesValidation = _tbOffset_VDC.Visible;



                // DialogResult becomes OK, which closes the modal dialog, only when no Validating
                // handler sets e.Cancel. Otherwise the dialog stays open with focus on the failing
                // field.
                if (ValidateChildren())

                    DialogResult = DialogResult.OK;

            }

            finally

            {

                // Returns each control to the designer's setting of false.
                _dtCalDue.CausesValidation = false;

                _dtCalOn.CausesValidation = false;

                _tbUserspan_mA.CausesValidation = false;

                _tbOffset_mA.CausesValidation = false;

                _tbUserspan_VDC.CausesValidation = false;

                _tbOffset_VDC.CausesValidation = false;

            }

        }



        /// <summary>

        /// Cancel button click method

        /// </summary>

        /// <param name="sender"></param>

        /// <param name="e"></param>

        private void _btnCancel_Click(object sender, EventArgs e)

        {

            // Setting DialogResult closes the modal dialog with Cancel, matching the designer's
            // DialogResult on the button.
            this.DialogResult = DialogResult.Cancel;

        }



        #endregion



        #region PROPERTIES



        ///////////////////////////////////////////////////////////////////////////

        // PROPERTIES

        ///////////////////////////////////////////////////////////////////////////



        /// <summary>

        /// Get/Set min date calibration performed

        /// </summary>

        public DateTime MinCalDate

        {

            get { return _dtMinCalDate; }

            set

            {

                // The setter keeps the field and both pickers in step. DateTimePicker throws
                // ArgumentOutOfRangeException if the new MinDate is later than its MaxDate.
                _dtMinCalDate = value;

                _dtCalDue.MinDate = value;

                _dtCalOn.MinDate = value;

            }

        }



        /// <summary>

        /// Get/Set calibration date

        /// </summary>

        public DateTime CalOn

        {

            // Reads the picker directly. Assigning a value outside the picker's MinDate and
            // MaxDate throws ArgumentOutOfRangeException.
            get { return _dtCalOn.Value; }

            set { _dtCalOn.Value = value; }

        }



        /// <summary>

        /// Get/set calibration date due

        /// </summary>

        public DateTime CalDue

        {

            get { return _dtCalDue.Value; }

            set { _dtCalDue.Value = value; }

        }



        /// <summary>

        /// User span value

        /// </summary>

        public float UserSpan_mA

        {

            get { return _userSpan_mA; }

            set

            {

                _userSpan_mA = value;

                // Five decimals with the current culture, so 1.0 shows as "1.00000" where the
                // decimal separator is a period.
                _tbUserspan_mA.Text = _userSpan_mA.ToString("F05");

            }

        }



        /// <summary>

        /// Offset

        /// </summary>

        public float Offset_mA

        {

            get { return _offset_mA; }

            set

            {

                _offset_mA = value;

                // Three decimals, so -0.25 shows as "-0.250", matching the rounding in
                // _tbOffsetValidated.
                _tbOffset_mA.Text = _offset_mA.ToString("F03");

            }

        }



        /// <summary>

        /// User span value

        /// </summary>

        public float UserSpan_VDC

        {

            get { return _userSpan_VDC; }

            set

            {

                _userSpan_VDC = value;

                // Same five-decimal format as the mA userspan.
                _tbUserspan_VDC.Text = _userSpan_VDC.ToString("F05");

            }

        }



        /// <summary>

        /// Offset

        /// </summary>

        public float Offset_VDC

        {

            get { return _offset_VDC; }

            set

            {

                _offset_VDC = value;

                // Same three-decimal format as the mA offset.
                _tbOffset_VDC.Text = _offset_VDC.ToString("F03");

            }

        }

        #endregion



        #region VALIDATING

        /////////////////////////////////////////////////////////////////////////////////////////

        // VALIDATING HANDLERS

        /////////////////////////////////////////////////////////////////////////////////////////

        /// <summary>

        /// Ensure calibration on is after valid date

        /// </summary>

        /// <param name="sender"></param>

        /// <param name="e"></param>

        private void _dtCalOn_Validating(object sender, CancelEventArgs e)

        {

            // The CausesValidation test makes this check run only while the OK handler has enabled
            // it. The comparison uses the full DateTime, time of day included.
            if (_dtCalOn.CausesValidation && (_dtCalOn.Value < MinCalDate))

            {

                CrystalMessageBox.Show("Please enter a date greater than " + _dtMinCalDate.ToShortDateString(), "Calibration Date", MessageBoxButtons.OK);

                _dtCalOn.Focus();

                // Cancelling makes ValidateChildren return false, so the OK handler leaves
                // DialogResult unchanged.
                e.Cancel = true;

            }

        }



        /// <summary>

        /// Ensure calibration due is after valid date

        /// </summary>

        /// <param name="sender"></param>

        /// <param name="e"></param>

        private void _dtCalDue_Validating(object sender, CancelEventArgs e)

        {

            // Same rule as _dtCalOn_Validating, applied to the due date.
            if (_dtCalDue.CausesValidation && (_dtCalDue.Value < MinCalDate))

            {

                CrystalMessageBox.Show("Please enter a date greater than " + _dtMinCalDate.ToShortDateString(), "Calibration Date", MessageBoxButtons.OK);

                _dtCalDue.Focus();

                e.Cancel = true;

            }

        }



        /// <summary>

        /// Ensure user span value is valid

        /// </summary>

        /// <param name="sender"></param>

        /// <param name="e"></param>

        private void _userspan_Validating(object sender, CancelEventArgs e)

        {

            float minVal = 0.95f;

            float maxVal = 1.05f;



            // One handler serves both userspan boxes. The bounds come from whichever box raised
            // the event, and any other sender returns without checking.
            if (sender.Equals(_tbUserspan_mA))

            {

                minVal = MinUserspan_mA;

                maxVal = MaxUserspan_mA;

            }

            else if (sender.Equals(_tbUserspan_VDC))

            {

                minVal = MinUserspan_VDC;

                maxVal = MaxUserspan_VDC;

            }

            else

                return; // nothing to do here

   

            // An empty errMsg means the value passed; the finally block acts only when a catch has
            // filled it in.
            string errMsg = string.Empty;



            try

            {

                // Convert.ToSingle parses with the current culture, and empty or non-numeric text
                // throws FormatException. A parsed value outside the bounds is thrown as a
                // FormatException so it reaches the same message path; for example, "0.9" fails
                // because 0.9 < 0.95.
                float floatVal = Convert.ToSingle(((TextBox)sender).Text);

                if (floatVal < minVal || floatVal > maxVal)

                    throw new FormatException();

            }

            catch (FormatException)

            {

                // The bounds are shown with two decimals, so with the defaults the message shows
                // "0.95" and "1.05".
                errMsg = string.Format(

                    Resources.InvalidUserspanFormat,

                    ((TextBox)sender).Text,

                    minVal.ToString("F2"),

                    maxVal.ToString("F2"));

            }

            catch (OverflowException)

            {

                errMsg = string.Format(

                    Resources.InvalidUserspanFormat,

                    ((TextBox)sender).Text,

                    minVal.ToString("F2"),

                    maxVal.ToString("F2"));

            }

            finally

            {

                // On failure the handler cancels, shows the message, and selects the whole text
                // and refocuses the box so the user can retype it.
                if (string.Empty != errMsg)

                {

                    e.Cancel = true;

                    CrystalMessageBox.Show(errMsg, this.Text, MessageBoxButtons.OK);

                    ((TextBox)sender).SelectAll();

                    ((TextBox)sender).Focus();

                }

            }

        }





        /// <summary>

        /// Ensure the userspan is assigned after it is validated

        /// </summary>

        /// <param name="sender"></param>

        /// <param name="e"></param>

        private void _userspan_Validated(object sender, EventArgs e)

        {

            try

            {

                // Validated is raised only after Validating did not cancel, so the parse normally
                // succeeds, and the empty catch ignores any failure. Userspan is stored without
                // rounding.
                if (sender.Equals(_tbUserspan_mA))

                    _userSpan_mA = Convert.ToSingle(((TextBox)sender).Text);

                else if (sender.Equals(_tbUserspan_VDC))

                    _userSpan_VDC = Convert.ToSingle(((TextBox)sender).Text);

            }

            catch

            {

                // nothing to do here

            }

        }



        /// <summary>

        /// Ensure offset is valid value

        /// </summary>

        /// <param name="sender"></param>

        /// <param name="e"></param>

        private void _tbOffsetValidating(object sender, CancelEventArgs e)

        {

            float minVal = -1.0f;

            float maxVal = 1.0f;



            // Shared by both offset boxes; the bounds come from the sender, and any other sender
            // is ignored.
            if (sender.Equals(_tbOffset_mA))

            {

                minVal = MinOffset_mA;

                maxVal = MaxOffset_mA;

            }

            else if (sender.Equals(_tbOffset_VDC))

            {

                minVal = MinOffset_VDC;

                maxVal = MaxOffset_VDC;

            }

            else

                return; // nothing to do here



            string errMsg = string.Empty;



            try

            {

                // Same parse and range rule as the userspan check. With the defaults, "1.5" fails
                // because 1.5 > 1.0.
                float floatVal = Convert.ToSingle(((TextBox)sender).Text);

                if (floatVal < minVal || floatVal > maxVal)

                    throw new FormatException();

            }

            catch (FormatException)

            {

                // The offset bounds are shown with three decimals, so the defaults read "-1.000"
                // and "1.000".
                errMsg = string.Format(

                    Resources.InvalidOffsetFormat,

                    ((TextBox)sender).Text,

                    minVal.ToString("F3"),

                    maxVal.ToString("F3"));

            }

            catch (OverflowException)

            {

                errMsg = string.Format(

                    Resources.InvalidOffsetFormat,

                    ((TextBox)sender).Text,

                    minVal.ToString("F3"),

                    maxVal.ToString("F3"));

            }

            finally

            {

                // Same failure handling as the userspan check: cancel, show the message, then
                // select the text and refocus the box.
                if (string.Empty != errMsg)

                {

                    e.Cancel = true;

                    CrystalMessageBox.Show(errMsg, this.Text, MessageBoxButtons.OK);

                    ((TextBox)sender).SelectAll();

                    ((TextBox)sender).Focus();

                }

            }

        }





        /// <summary>

        /// Ensure the offset is assigned after it is validated

        /// </summary>

        /// <param name="sender"></param>

        /// <param name="e"></param>

        private void _tbOffsetValidated(object sender, EventArgs e)

        {

            try

            {

                // Rounds to three decimals, so "0.12345" is stored as 0.123, which matches the F03
                // text the property setter writes.
                if (sender.Equals(_tbOffset_mA))

                    _offset_mA = (float)Math.Round(Convert.ToSingle(((TextBox)sender).Text), 3);

                else if (sender.Equals(_tbOffset_VDC))

                    _offset_VDC = (float)Math.Round(Convert.ToSingle(((TextBox)sender).Text), 3);

            }

            catch

            {

                // nothing to do here

            }

        }



        #endregion



        /// <summary>

        /// Form load

        /// </summary>

        /// <param name="sender"></param>

        /// <param name="e"></param>

        private void EditMA20CalData_Load(object sender, EventArgs e)

        {

        }

    }

}
