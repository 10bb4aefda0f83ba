/*
 * A barometric calibration wizard step built on the pressure set-point step. It appears only when
 * the mode stored under kCalMode in WizardProps equals the mode given to the constructor, and it
 * titles the window by that mode. Before the user can leave, it checks that the applied and
 * indicated texts parse as numbers and that the applied pressure lies between 600 and 1200 hPa.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using GarvoNia.Common.Util;
using GarvoNia.Modules.sytaZoModules;
using GarvoNia.sytaZo.PluginConfig.Properties;
using GarvoNia.Common;

namespace GarvoNia.sytaZo.PluginConfig.Config.sytaZo.Modules.WizardBAROCalibration
{
	public class WizardBAROSetPoint : WizardPressureCalibration.WizardPressureCalibrationSetPoint
	{
		/// <summary>
		/// Replaced by the constructor's calMode, which decides the only mode for which ShowStep is
		/// true.
		/// </summary>
		private WizardBAROChooseMethod.BAROCalMode _calMode = WizardBAROChooseMethod.BAROCalMode.TwoPoint;

		internal WizardBAROSetPoint(String title, String instructions, float recommendedSetPointPSI, Unit.Units defaultUnit, WizardBAROChooseMethod.BAROCalMode calMode) : base(title, instructions, recommendedSetPointPSI, defaultUnit)
		{
			_calMode = calMode;
			InitializeComponent();
		}

		public override bool ShowStep
		{
			get
			{
				bool bret = true;

				WizardBAROChooseMethod.BAROCalMode calMode = WizardBAROChooseMethod.BAROCalMode.TwoPoint;

				try
				{
					// If the lookup or the cast throws, the exception is swallowed and TwoPoint is
					// assumed, so a TwoPoint step still shows when no mode was stored.
					calMode = (WizardBAROChooseMethod.BAROCalMode)WizardProps[WizardBAROChooseMethod.kCalMode];
				}
				catch (Exception) { }

				bret = (calMode == _calMode);

				return bret;
			}
		}

		public override void StepInitialize()
		{
			base.StepInitialize();

			WizardBAROChooseMethod.BAROCalMode calMode = WizardBAROChooseMethod.BAROCalMode.TwoPoint;

			// Uses a type test instead of try/catch, with the same TwoPoint default when nothing
			// valid is stored.
			if (WizardProps[WizardBAROChooseMethod.kCalMode] is WizardBAROChooseMethod.BAROCalMode)
				calMode = (WizardBAROChooseMethod.BAROCalMode)WizardProps[WizardBAROChooseMethod.kCalMode];

			switch (calMode)
			{
				case WizardBAROChooseMethod.BAROCalMode.OnePoint:
					{
						Text = "Calibration Wizard - 1 Point Calibration";
					}
					break;
				case WizardBAROChooseMethod.BAROCalMode.TwoPoint:
					{
						Text = "Calibration Wizard - 2 Point Calibration";
					}
					break;
				// Any other mode keeps the title already set.
				default:
					{

					}
					break;
			}
		}

		public override void StepValidating(System.ComponentModel.CancelEventArgs e)
		{
			double appliedPressure = Double.NaN;

			try
			{
				// Only FormatException warns the user; other exceptions, such as overflow, leave
				// appliedPressure at NaN, and the range test below then rejects NaN because every
				// comparison with NaN is false.
				appliedPressure = Convert.ToDouble(_tbApplied.Text);
			}
			catch (FormatException)
			{
				e.Cancel = true;

				CrystalMessageBox.Show("Please enter a valid floating point number.");
				_tbApplied.Focus();
				_tbApplied.SelectAll();
			}
			catch (Exception) { }

			if (!e.Cancel)
			{
				try
				{
					// The indicated value is parsed only to prove it is a number; the result is
					// not used here.
					double temp = Convert.ToDouble(_tbIndicated.Text);
				}
				catch (FormatException)
				{
					e.Cancel = true;

					CrystalMessageBox.Show("Please enter a valid floating point number.");
					_tbIndicated.Focus();
					_tbIndicated.SelectAll();
				}
				catch (Exception) { }
			}

			if (!e.Cancel)
			{
				// The applied value is converted from the selected unit to hPa before the range
				// test, so 1013 hPa passes and 500 hPa is rejected, whatever unit was entered.
				double appliedPressureInHpa = Unit.Convert(appliedPressure, ((Unit)_cbUnits.SelectedItem).Value, Unit.Units.hPa);
				if (!(appliedPressureInHpa >= 600d && appliedPressureInHpa <= 1200d))
				{
					CrystalMessageBox.Show("Please enter a valid applied pressure");
					_tbApplied.Focus();
					_tbApplied.SelectAll();

					e.Cancel = true;
				}
			}
		}

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Disposes the designer container before the base form's resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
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
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Text = "WizardBAROSetPoint";
		}

		#endregion
	}
}
