using GarvoNia.Common.Wizard;
using GarvoNia.sytaZo.PluginConfig.Config.sytaZo.Modules.WizardPressureCalibration;
using System.Collections.Generic;

namespace GarvoNia.sytaZo.PluginConfig.Config.sytaZo.Modules.WizardBAROCalibration
{
    /// <summary>
    /// First step of the BARO calibration wizard. It performs no validation and only resets the
    /// collected data points.
    /// </summary>
    public class WizardBAROStart : WizardStep
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.Label label1;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardBAROStart));
            this.label3 = new System.Windows.Forms.Label();
            label1 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label2;
            label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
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
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // WizardBAROStart
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label3);
            this.Controls.Add(label2);
            this.Controls.Add(label1);
            this.Name = "WizardBAROStart";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label3;


        public WizardBAROStart()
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
            // A fresh list is made for each run. The finish step reads Values[0] and Values[1] in
            // ascending key order. Adding a duplicate key to a SortedList throws.
            WizardProps["DataPoints"] = new SortedList<double, WizardPressureCalibrationSetPoint.SetPoint>();
        }
    }
}
