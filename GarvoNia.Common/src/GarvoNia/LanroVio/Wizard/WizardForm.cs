/*
 * Hosts a sequence of WizardStep forms inside one panel and shows one at a time, with Back,
 * Next/Finish and Cancel buttons. Callers add steps with AddStep before the form loads. Load sizes
 * the panel to the largest step and shows step 0, and the panel's Resize handler then grows the
 * form so the margins measured in the constructor are kept. Next and Back first run the current
 * step's StepValidating and StepValidated, then move to the nearest neighbouring step whose
 * ShowStep is true; on a finish step, Next closes the form with DialogResult.OK. ProcessCmdKey
 * moves Tab and Shift+Tab between a step's edge controls and the buttons, and closing the form
 * disposes every step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using GarvoNia.Common.Wizard;
using System.ComponentModel;
using System.Drawing;

namespace GarvoNia.LanroVio.Wizard
{
    public class WizardForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Steps in the order added; a step's index here is its step number. LoadStep indexes this
        /// list with positions from _panelStep.Controls, so the panel must hold exactly these steps
        /// in the same order.
        /// </summary>
        private List<WizardStep> _steps = new List<WizardStep>();
        /// <summary>
        /// Running maximum of all step widths and heights, starting at 0x0; it is applied to the
        /// panel only in the Load handler.
        /// </summary>
        private System.Drawing.Size _maxStepSize;
        /// <summary>
        /// Index into _steps of the step being shown.
        /// </summary>
        private int _currentStepNumber;
        /// <summary>
        /// Gap between the panel's bottom edge and the client area's bottom, taken from the
        /// designer layout and reapplied on every panel resize. Example: client height 300, panel
        /// at Y 10 with height 240 gives 50.
        /// </summary>
        private int _HeightBelowPanel;
        private int _WidthRightOfPanel;
        /// <summary>
        /// Counter used by FixControls; it is never reset, so each call continues numbering from
        /// where the last one stopped.
        /// </summary>
        private int tabIndex;

        public WizardForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Properties reads this Hashtable back through Tag; if Tag is replaced with anything
            // else, Properties returns null because of the as cast.
            this.Tag = new Hashtable();

            _HeightBelowPanel = ClientRectangle.Height -
                (_panelStep.Location.Y + _panelStep.Height);

            _WidthRightOfPanel = ClientRectangle.Width -
                (_panelStep.Location.X + _panelStep.Width);
        }

        /// <summary>
        /// Key/value bag held in Tag, available to anyone holding the form.
        /// </summary>
        public Hashtable Properties
        {
            get
            {
                return this.Tag as Hashtable;
            }
        }

        /// <summary>
        /// Must be called before the form loads, because the panel is sized from _maxStepSize only
        /// in the Load handler. Clearing TopLevel is what allows a Form to be added to another
        /// control's Controls; the step stays hidden until LoadStep shows it. Example: steps 400
        /// and 450 wide give a panel 450 wide.
        /// </summary>
        public void AddStep(WizardStep step)
        {
            step.TopLevel = false;
            step.FormBorderStyle = FormBorderStyle.None;
            step.Visible = false;

            this._panelStep.Controls.Add(step);
            this._steps.Add(step);

            _maxStepSize.Width = Math.Max(_maxStepSize.Width, step.Width);
            _maxStepSize.Height = Math.Max(_maxStepSize.Height, step.Height);
        }

        private void WizardForm_Load(object sender, System.EventArgs e)
        {
            // Setting the size raises the panel's Resize event, whose handler resizes the form
            // around the panel.
            this._panelStep.Size = _maxStepSize;
            _currentStepNumber = 0;
            LoadStep(_currentStepNumber);
        }

        /// <summary>
        /// The base handler always runs first, and its answer is returned unless focus is moved
        /// here. Tab, when none of the buttons has focus and the step's last tab stop is focused,
        /// goes to the first enabled button in the order Back, Next/Finish, Cancel; Shift+Tab on
        /// the step's first tab stop tries Cancel, Next/Finish, Back. Returning true consumes the
        /// key; if no button is enabled the key is left to the base handler.
        /// </summary>
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData)
        {
            bool bAnswer = base.ProcessCmdKey(ref msg, keyData);
            if (keyData == Keys.Tab && !_btnBack.Focused && !_btnNextFinish.Focused
                && !_btnCancel.Focused && IsEndControl(_steps[_currentStepNumber].DisplayControl))
            {
                bool bFoundActiveControl = false;
                if (_btnBack.Enabled)
                {
                    _btnBack.Focus();
                    bFoundActiveControl = true;
                }
                else if (_btnNextFinish.Enabled)
                {
                    _btnNextFinish.Focus();
                    bFoundActiveControl = true;
                }
                else if (_btnCancel.Enabled)
                {
                    _btnCancel.Focus();
                    bFoundActiveControl = true;
                }
                if (bFoundActiveControl == true)
                {
                    return true;
                }
            }
            if (keyData == (Keys.Tab | Keys.Shift) && !_btnBack.Focused && !_btnNextFinish.Focused
                && !_btnCancel.Focused && IsBeginControl(_steps[_currentStepNumber].DisplayControl))
            {
                bool bFoundActiveControl = false;
                if (_btnCancel.Enabled)
                {
                    _btnCancel.Focus();
                    bFoundActiveControl = true;
                }
                else if (_btnNextFinish.Enabled)
                {
                    _btnNextFinish.Focus();
                    bFoundActiveControl = true;
                }
                else if (_btnBack.Enabled)
                {
                    _btnBack.Focus();
                    bFoundActiveControl = true;
                }
                if (bFoundActiveControl == true)
                {
                    return true;
                }
            }
            return bAnswer;
        }

        /// <summary>
        /// Descends through the current step's controls along the highest TabIndex. Only enabled,
        /// visible children that are tab stops or have children take part, and with &gt;= a later
        /// control wins a tie. A container found this way is searched recursively; a plain control
        /// counts only if it has focus. A parent with no such children gives false.
        /// </summary>
        private bool IsEndControl(Control parentControl)
        {
            bool bEndControlFound = false;
            int iMaxTabIndex = 0;
            Control activeControl = null;

            foreach (Control ctrl in parentControl.Controls)
            {
                if (ctrl.HasChildren == true || ctrl.TabStop == true)
                {
                    if (ctrl.Enabled == true && ctrl.Visible == true && ctrl.TabIndex >= iMaxTabIndex)
                    {
                        iMaxTabIndex = ctrl.TabIndex;
                        activeControl = ctrl;
                    }
                }
            }
            if (activeControl != null && activeControl.TabIndex == iMaxTabIndex)
            {
                if (activeControl.HasChildren == true)
                {
                    bEndControlFound = IsEndControl(activeControl);
                }
                else if (activeControl.Focused == true)
                {
                    bEndControlFound = true;
                }
            }

            return bEndControlFound;
        }

        /// <summary>
        /// Mirrors IsEndControl along the lowest TabIndex. The first eligible child seeds the
        /// minimum, so the starting value 100 is only kept when none is eligible; with &lt;= a
        /// later child wins a tie.
        /// </summary>
        private bool IsBeginControl(Control parentControl)
        {
            bool bBeginControlFound = false;
            int iLoopCounter = 0;
            int iMinTabIndex = 100;
            Control activeControl = null;

            foreach (Control ctrl in parentControl.Controls)
            {
                if (ctrl.HasChildren == true || ctrl.TabStop == true)
                {
                    if (ctrl.Enabled == true && ctrl.Visible == true)
                    {
                        if (iLoopCounter == 0)
                        {
                            iMinTabIndex = ctrl.TabIndex;
                            ++iLoopCounter;
                        }
                        if (ctrl.TabIndex <= iMinTabIndex)
                        {
                            iMinTabIndex = ctrl.TabIndex;
                            activeControl = ctrl;
                        }
                    }
                }
            }
            if (activeControl != null && activeControl.TabIndex == iMinTabIndex)
            {
                if (activeControl.HasChildren == true)
                {
                    bBeginControlFound = IsBeginControl(activeControl);
                }
                else if (activeControl.Focused == true)
                {
                    bBeginControlFound = true;
                }
            }

            return bBeginControlFound;
        }

        /// <summary>
        /// The form disposes each step it holds when it closes and empties the list, so step
        /// instances cannot be reused after the wizard closes.
        /// </summary>
        private void WizardForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            foreach (WizardStep step in this._steps)
            {
                step.Dispose();
            }
            _steps.Clear();
        }

        /// <summary>
        /// Renumbers TabIndex depth-first in Controls collection order, giving each tab stop the
        /// next value of the tabIndex counter.
        /// </summary>
        private void FixControls(Control parentContainer)
        {
            foreach (Control ctrl in parentContainer.Controls)
            {
                if (ctrl.TabStop)
                {
                    ctrl.TabIndex = tabIndex++;
                }

                if (ctrl.HasChildren)
                {
                    FixControls(ctrl);
                }
            }
        }

        /// <summary>
        /// Searches backwards for the nearest step with ShowStep set. Example: from step 3, with
        /// step 2 hidden and step 1 shown, it lands on 1. If none is found the current step stays
        /// and is loaded again.
        /// </summary>
        private void LoadPreviousStep()
        {
            for (int index = _currentStepNumber - 1; index >= 0; --index)
            {
                if (_steps[index].ShowStep == true)
                {
                    _currentStepNumber = index;
                    break;
                }
            }
            LoadStep(_currentStepNumber);
        }

        /// <summary>
        /// Searches forwards for the nearest step with ShowStep set; if none remains, the current
        /// step is loaded again.
        /// </summary>
        private void LoadNextStep()
        {
            for (int index = _currentStepNumber + 1; index < this._steps.Count; ++index)
            {
                if (_steps[index].ShowStep == true)
                {
                    _currentStepNumber = index;
                    break;
                }
            }
            LoadStep(_currentStepNumber);
        }

        /// <summary>
        /// Every step's display is hidden and undocked before the chosen one is shown and docked to
        /// fill the panel. StepInitialize runs every time a step is shown, including on the way
        /// back. Exceptions are swallowed, and ResumeLayout in the finally block always balances
        /// SuspendLayout.
        /// </summary>
        private void LoadStep(int iStepNumber)
        {
            try
            {
                _panelStep.SuspendLayout();
                for (int nIndex = 0; nIndex < this._panelStep.Controls.Count; nIndex++)
                {
                    _steps[nIndex].DisplayControl.Dock = DockStyle.None;
                    _steps[nIndex].DisplayControl.Visible = false;
                }
                _steps[iStepNumber].DisplayControl.Visible = true;
                _steps[iStepNumber].DisplayControl.Dock = DockStyle.Fill;

                _steps[iStepNumber].StepInitialize();

                Text = _steps[iStepNumber].DisplayControl.Text;
                // The button reads Finish or Next from resources, and on a finish step it is
                // enabled only if the step reports IsFinishEnabled.
                _btnNextFinish.Text = (_steps[iStepNumber].IsFinishStep) ? GarvoNia.Common.Properties.Resources.FinishButtonText : GarvoNia.Common.Properties.Resources.NextButtonText;
                _btnNextFinish.Enabled = (_steps[iStepNumber].IsFinishStep) ? _steps[iStepNumber].IsFinishEnabled : true;
                // Back depends only on the index, not on whether any earlier step has ShowStep
                // set.
                _btnBack.Enabled = iStepNumber > 0;
            }
            catch (Exception) { }
            finally
            {
                _panelStep.ResumeLayout();
            }
        }

        /// <summary>
        /// Keeps the recorded margins. Example: panel at X 10, width 450 and a right margin of 12
        /// give a client width of 472.
        /// </summary>
        private void _panelStep_Resize(object sender, System.EventArgs e)
        {
            ClientSize = new System.Drawing.Size(_panelStep.Location.X + _panelStep.Width + _WidthRightOfPanel,
                _panelStep.Location.Y + _panelStep.Height + _HeightBelowPanel);
        }

        private void _btnCancel_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// If StepValidating sets Cancel, the user stays on the current step; otherwise
        /// StepValidated runs before moving back.
        /// </summary>
        private void _btnBack_Click(object sender, System.EventArgs e)
        {
            CancelEventArgs ce = new CancelEventArgs();
            _steps[_currentStepNumber].StepValidating(ce);
            if (ce.Cancel == false)
            {
                _steps[_currentStepNumber].StepValidated();
                LoadPreviousStep();
            }
        }

        /// <summary>
        /// Uses the same validation gate as Back. On a finish step, success sets DialogResult.OK
        /// and closes the form, which disposes the steps through the FormClosing handler.
        /// </summary>
        private void _btnNextFinish_Click(object sender, System.EventArgs e)
        {
            CancelEventArgs ce = new CancelEventArgs();
            _steps[_currentStepNumber].StepValidating(ce);
            if (ce.Cancel == false)
            {
                _steps[_currentStepNumber].StepValidated();
                if (_steps[_currentStepNumber].IsFinishStep == false)
                {
                    LoadNextStep();
                }
                else
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Container for the step forms; its Resize handler keeps the form sized around it.
        /// </summary>
        private System.Windows.Forms.Panel _panelStep;
        private System.Windows.Forms.Button _btnCancel;
        private System.Windows.Forms.Button _btnNextFinish;
        private System.Windows.Forms.Button _btnBack;
        private System.Windows.Forms.Panel _pbSplit;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardForm));
            this._panelStep = new System.Windows.Forms.Panel();
            this._btnCancel = new System.Windows.Forms.Button();
            this._btnNextFinish = new System.Windows.Forms.Button();
            this._btnBack = new System.Windows.Forms.Button();
            this._pbSplit = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // _panelStep
            // 
            resources.ApplyResources(this._panelStep, "_panelStep");
            this._panelStep.Name = "_panelStep";
            this._panelStep.Resize += new System.EventHandler(this._panelStep_Resize);
            // 
            // _btnCancel
            // 
            resources.ApplyResources(this._btnCancel, "_btnCancel");
            this._btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._btnCancel.Name = "_btnCancel";
            this._btnCancel.UseVisualStyleBackColor = true;
            this._btnCancel.Click += new System.EventHandler(this._btnCancel_Click);
            // 
            // _btnNextFinish
            // 
            resources.ApplyResources(this._btnNextFinish, "_btnNextFinish");
            this._btnNextFinish.Name = "_btnNextFinish";
            this._btnNextFinish.UseVisualStyleBackColor = true;
            this._btnNextFinish.Click += new System.EventHandler(this._btnNextFinish_Click);
            // 
            // _btnBack
            // 
            resources.ApplyResources(this._btnBack, "_btnBack");
            this._btnBack.Name = "_btnBack";
            this._btnBack.UseVisualStyleBackColor = true;
            this._btnBack.Click += new System.EventHandler(this._btnBack_Click);
            // 
            // _pbSplit
            // 
            resources.ApplyResources(this._pbSplit, "_pbSplit");
            this._pbSplit.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._pbSplit.Name = "_pbSplit";
            // 
            // WizardForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.CancelButton = this._btnCancel;
            this.Controls.Add(this._pbSplit);
            this.Controls.Add(this._btnBack);
            this.Controls.Add(this._btnNextFinish);
            this.Controls.Add(this._btnCancel);
            this.Controls.Add(this._panelStep);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WizardForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WizardForm_FormClosing);
            this.Load += new System.EventHandler(this.WizardForm_Load);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
