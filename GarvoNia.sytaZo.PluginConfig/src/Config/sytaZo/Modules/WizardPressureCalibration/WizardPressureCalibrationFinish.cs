using System;


using System.Drawing;


using System.Windows.Forms;

using System.ComponentModel;

using GarvoNia.Common.Wizard;

using GarvoNia.sytaZo.PluginConfig.Properties;



namespace GarvoNia.sytaZo.PluginConfig.Config.sytaZo.Modules.WizardPressureCalibration

{
    /// <summary>

    /// WizardPressureCalibrationFinish: Final wizard step indicating calibration is complete...this shows

    /// the results of the userspan calibration process.

    /// </summary>

    public class WizardPressureCalibrationFinish : WizardStep

    {

        private System.ComponentModel.IContainer components = null;



        /// <summary>

        /// Clean up any resources being used.

        /// </summary>

        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>

        protected override void Dispose(bool disposing)

        {

            // components stays null unless container-owned components are added. The labels are
            // child controls and are released by base.Dispose.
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

            System.Windows.Forms.Label label1;

            System.Windows.Forms.Label _lblResults;

            label1 = new System.Windows.Forms.Label();

            _lblResults = new System.Windows.Forms.Label();

            this.SuspendLayout();

            // 

            // label1

            // 

            label1.AutoSize = true;

            label1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));

            label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;

            label1.Location = new System.Drawing.Point(12, 9);

            label1.Name = "label1";

            label1.Size = new System.Drawing.Size(75, 19);

            label1.TabIndex = 1;

            label1.Text = "Finished";

            // 

            // _lblResults

            // 

            _lblResults.ImeMode = System.Windows.Forms.ImeMode.NoControl;

            _lblResults.Location = new System.Drawing.Point(12, 39);

            _lblResults.Name = "_lblResults";

            _lblResults.Size = new System.Drawing.Size(381, 73);

            _lblResults.TabIndex = 2;

            _lblResults.Text = "<DO NOT TRANSLATE>";

            // 

            // WizardPressureCalibrationFinish

            // 

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);

            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;

            this.ClientSize = new System.Drawing.Size(405, 121);

            this.ControlBox = false;

            this.Controls.Add(_lblResults);

            this.Controls.Add(label1);

            this.MaximizeBox = false;

            this.MinimizeBox = false;

            this.Name = "WizardUserspanFinish";

            this.ShowIcon = false;

            this.ShowInTaskbar = false;

            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;

            this.Text = "Finished";

            this.VisibleChanged += new System.EventHandler(this.WizardUserspanFinish_VisibleChanged);

            this.ResumeLayout(false);

            this.PerformLayout();



        }



        #endregion



        /// <summary>

        /// constructor

        /// </summary>

        public WizardPressureCalibrationFinish()

        {

            // The results label is a local inside InitializeComponent, so this class keeps no
            // reference to it after construction.
            InitializeComponent();

        }





        #region EVENT HANDLING

        //////////////////////////////////////////////////////////////////////////////

        // Event Handling

        //////////////////////////////////////////////////////////////////////////////



        /// <summary>

        /// clean up on visible changed

        /// </summary>

        /// <param name="sender"></param>

        /// <param name="e"></param>

        private void WizardUserspanFinish_VisibleChanged(object sender, EventArgs e)

        {

            // This runs on both show and hide. Only the showing case is examined, and a page being
            // disposed returns at once.
            if (Visible)

            {

                if (Disposing)

                    return;

            }

        }

        #endregion



        #region IMPLEMENT ABSTRACT METHODS



        /// <summary>

        /// validation

        /// </summary>

        /// <param name="e"></param>

        public override void StepValidating(System.ComponentModel.CancelEventArgs e)

        {

        }



        /// <summary>

        /// after validation

        /// </summary>

        public override void StepValidated()

        {



        }



        /// <summary>

        /// initialize

        /// </summary>

        public override void StepInitialize()

        {

        }



        /// <summary>

        /// indicates whether this step is the final step

        /// </summary>

        public override bool IsFinishStep

        {

            // This is always true, so the wizard treats this page as the last step whatever the
            // earlier steps produced.
            get { return true; }

        }

        #endregion

    }

}
