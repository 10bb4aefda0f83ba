/*
 * Drives the module configuration pages and their calibration dialogs the way a user would,
 * against modules served by the simulator. Each test connects to a simulator, takes a module from
 * the chassis and opens its page through Page. It then queues dialog steps on a ConfigDialogs
 * before clicking the button that opens the first dialog. The steps handle windows in the order
 * they appear, so a refused entry is followed by an Answer for the message it raises and then a
 * second pass through the same dialog. Edits stay on the host until UpdateGauge writes them, which
 * is why asserts on the simulated unit's settings come after that call.
 */
using System;
using System.Windows.Forms;
using GarvoNia.Chassis;
using GarvoNia.Chassis.Common.Util;
using GarvoNia.Common;
using GarvoNia.Common.Util;
using GarvoNia.LanroVio.Wizard;
using GarvoNia.Modules;
using GarvoNia.Modules.sytaZoModules;
using GarvoNia.Simulator;
using GarvoNia.sytaZo.PluginConfig;
using GarvoNia.sytaZo.PluginConfig.Config.sytaZo.Modules;
using Xunit;

namespace GarvoNia.Tests
{
    /// <summary>
    /// The module pages of the configuration plug-in and the calibration dialogs they open, driven
    /// as a user would on modules of the simulator.
    /// </summary>
    public class ConfigModuleTests
    {
        static T Control<T>(Control parent, string name) where T : Control
        {
            // Looks the control up through ConfigDialogs, so the tests and the queued dialog steps
            // find controls by name in the same way.
            return ConfigDialogs.Control<T>(parent, name);
        }

        /// <summary>
        /// The page as ConfigControl builds it for the module, shown.
        /// </summary>
        static T Page<T>(ModulesytaZo module) where T : ConfigModuleForm, new()
        {
            // Every module type gets its page the same way, so T needs a parameterless
            // constructor. Init binds the page to the module with a new FirmwareManager and must
            // report success, so a failed bind stops the test here rather than at a later control
            // lookup.
            T page = new T();
            Assert.True(page.Init(module, new FirmwareManager()));
            page.Show();
            // Showing the page and pumping the message queue creates its handles and runs its load
            // handlers before a test reads or changes its controls.
            Application.DoEvents();
            return page;
        }

        /// <summary>
        /// Types text into the named box of a dialog.
        /// </summary>
        static void Type(Form dialog, string box, string text)
        {
            TextBox textBox = Control<TextBox>(dialog, box);
            // Assigning Text from code leaves a WinForms TextBox's Modified flag false, so the
            // flag is set afterwards to make the dialog treat the text as typed.
            textBox.Text = text;
            textBox.Modified = true;
        }

        [Fact]
        public void RTDPageEditsCalibrationAndLeadWires()
        {
            // The RTD module is listed first, which the test relies on when it takes the Lower
            // module from the chassis and reads the same module back as Modules[0] of the unit.
            SimulatedChassis unit = new SimulatedChassis(3210, Module.ModuleTypes.RTDModule, Module.ModuleTypes.PressureModule);
            using (Simulator sim = new Simulator(unit, 3210))
            {
                ChassissytaZo chassis = sim.Connect();
                ModuleRTD100 rtd = (ModuleRTD100)chassis.GetModule(ModulesytaZo.ModulePosition.Lower);
                using (ConfigRTDForm page = Page<ConfigRTDForm>(rtd))
                using (ConfigDialogs user = new ConfigDialogs())
                {
                    // These labels and combo boxes are filled from the module during Init, so they
                    // show what the page read from the unit.
                    Assert.Equal("RTD100", Control<Label>(page, "_lblModel").Text);
                    Assert.Equal("Pt100 (385) Euro", Control<ComboBox>(page, "_cbTCR").Text);
                    // The span of 1.2 is refused with a message, which Answer closes with OK. The
                    // dialog then opens again and takes 1.01. If no refusal came, the windows
                    // would not match the queued steps.
                    user.Then<EditRTDCalData>(f => { Type(f, "_tbUserspan", "1.2"); Control<Button>(f, "_btnOK").PerformClick(); })
                        .Answer(DialogResult.OK)
                        .Then<EditRTDCalData>(f => { Type(f, "_tbUserspan", "1.01"); Control<Button>(f, "_btnOK").PerformClick(); });
                    Control<Button>(page, "_btnEditCalData").PerformClick();
                    user.AssertDone();
                    // The accepted span is shown with five decimals, so 1.01 reads as 1.01000.
                    Assert.Equal("1.01000", Control<Label>(page, "_lblUserspan").Text);
                    // The lead wire choice is a pending edit, like the span, and reaches the unit
                    // only through UpdateGauge.
                    Control<ComboBox>(page, "_cbNumWires").SelectedIndex = 1;

                    // After the write the unit holds the span as the float 1.01, and lead wire
                    // index 1 is stored as 3.
                    Assert.True(chassis.UpdateGauge());
                    Assert.Equal(1.01f, unit.Modules[0].Settings[Prop.UserSpan]);
                    Assert.Equal(3, unit.Modules[0].Settings[Prop.RTDLeadType]);
                    page.Deinit();
                }
            }
        }

        [Fact]
        public void PressurePageEditsUnitsUserspanAndOffsetWithinItsLimits()
        {
            // The default simulator has a pressure module in the lower position, which is the one
            // cast here.
            using (Simulator sim = new Simulator())
            {
                ChassissytaZo chassis = sim.Connect();
                ModulePressure pressure = (ModulePressure)chassis.GetModule(ModulesytaZo.ModulePosition.Lower);
                using (ConfigPressureForm page = Page<ConfigPressureForm>(pressure))
                using (ConfigDialogs user = new ConfigDialogs())
                {
                    Assert.Equal("PM 100PSI", Control<Label>(page, "_lblModel").Text);
                    Assert.Equal("Valid", Control<Label>(page, "_lblFirmwareState").Text);
                    // Opening the page alone must not mark the chassis as changed.
                    Assert.False(chassis.HasChanges);
                    CheckedListBox units = Control<CheckedListBox>(page, "_clbEnabledUnits");
                    // The item is found with a new Unit instance, so Unit must compare equal by
                    // its unit. Unchecking bar removes it from the module's enabled units at once,
                    // before anything is written.
                    units.SetItemChecked(units.Items.IndexOf(new Unit(Unit.Units.bar)), false);
                    Assert.DoesNotContain(new Unit(Unit.Units.bar), pressure.EnabledUnits);

                    // One PSI is the largest offset the dialog takes.
                    user.Then<EditPressureCalData>(f => { Type(f, "_tbOffset", "1.5"); Control<Button>(f, "_btnOK").PerformClick(); })
                        .Answer(DialogResult.OK)
                        .Then<EditPressureCalData>(f =>
                        {
                            // The second pass changes both the span and an offset within the
                            // limit.
                            Type(f, "_tbUserspan", "1.002");
                            Type(f, "_tbOffset", "0.05");
                            Control<Button>(f, "_btnOK").PerformClick();
                        });
                    Control<Button>(page, "_btnEditCalData").PerformClick();
                    user.AssertDone();
                    // The offset label shows three decimals followed by the unit.
                    Assert.Equal("0.050 PSI", Control<Label>(page, "_lblOffset").Text);

                    Assert.True(chassis.UpdateGauge());
                    // With 10 PSI applied, the reading is 10 × 1.002 + 0.05 = 10.07 PSI. Checked
                    // to four places, this shows the span scales the raw value before the offset
                    // is added; the other order would give 10.0701.
                    sim.Chassis.Modules[0].Pressure = 10;
                    Assert.Equal(10 * 1.002 + 0.05, pressure.GetReading(Unit.Units.PSI), 4);
                    page.Deinit();
                }
            }
        }

        [Fact]
        public void AUnitPickedOverAnUnreadableOffsetIsUndone()
        {
            using (Simulator sim = new Simulator())
            {
                ModulePressure pressure = (ModulePressure)sim.Connect().GetModule(ModulesytaZo.ModulePosition.Lower);
                // The dialog is opened on its own, without a page, and shown so that its controls
                // are live.
                using (EditPressureCalData dialog = new EditPressureCalData(pressure))
                {
                    dialog.Show();
                    // An offset that cannot be parsed leaves no value to convert into another
                    // unit.
                    Type(dialog, "_tbOffset", "abc");
                    ComboBox units = Control<ComboBox>(dialog, "_cbOffsetUnits");
                    // Picks whichever of the first two units is not selected, so the selection
                    // always changes.
                    units.SelectedIndex = units.SelectedIndex == 0 ? 1 : 0;
                    // As a user's pick does.
                    typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(units, new object[] { EventArgs.Empty });
                    // Afterwards the box and the dialog's offset display unit must agree, and the
                    // typed text is left as it was rather than converted.
                    Assert.Equal(dialog.OffsetDisplayUnit, units.SelectedItem);
                    Assert.Equal("abc", Control<TextBox>(dialog, "_tbOffset").Text);
                }
            }
        }

        [Fact]
        public void RTDCalibrationTakesADateAboveAnEarlierMinimum()
        {
            // The dialog is built with no module and filled through its properties, so only its
            // own checks on OK are exercised.
            using (EditRTDCalData dialog = new EditRTDCalData(null))
            using (ConfigDialogs user = new ConfigDialogs())
            {
                // Both dates set below fall after this minimum.
                dialog.MinCalDate = new DateTime(2005, 1, 1);
                dialog.CalOn = dialog.CalDue = new DateTime(2006, 1, 1);
                dialog.UserSpan = 1;
                dialog.RRef = 500;
                dialog.Show();
                string refusal = null;
                // If the dialog refuses the dates it shows a message box. This step records the
                // text and closes the box, so a refusal fails the null check instead of leaving a
                // window open.
                user.Then<CrystalMessageBox>(f => { refusal = f.Text; f.DialogResult = DialogResult.OK; });
                Control<Button>(dialog, "_btnOK").PerformClick();
                Assert.Null(refusal);
                // With no refusal, the dialog closes with OK.
                Assert.Equal(DialogResult.OK, dialog.DialogResult);
            }
        }

        [Fact]
        public void BAROWizardTurnsItsReadingIntoANewOffset()
        {
            using (Simulator sim = new Simulator())
            {
                ChassissytaZo chassis = sim.Connect();
                // The BARO is taken from its own position, not from Lower.
                ModuleBARO baro = (ModuleBARO)chassis.GetModule(ModulesytaZo.ModulePosition.Baro);
                using (ConfigBAROForm page = Page<ConfigBAROForm>(baro))
                using (ConfigDialogs user = new ConfigDialogs())
                {
                    double suggested = 0;
                    string displayed = null;
                    // The steps follow the wizard: the user span wizard button in the calibration
                    // dialog opens it, the first page is passed, and the one point calibration is
                    // chosen.
                    user.Click<EditPressureCalData>("_btnUserspanWizard")
                        .Click<WizardForm>("_btnNextFinish")
                        .Then<WizardForm>(f => { Control<RadioButton>(f, "_rd1PointCal").Checked = true; Control<Button>(f, "_btnNextFinish").PerformClick(); })
                        .Then<WizardForm>(f =>
                        {
                            // The one point step suggests 1000 hPa in the module's unit, mbar.
                            suggested = double.Parse(Control<TextBox>(f, "_tbApplied").Text);
                            // Ticking this box is expected to put the module's current reading
                            // into the indicated box, which the next step waits for.
                            Control<CheckBox>(f, "_ckUseDisplayedValues").Checked = true;
                        })
                        .Then<WizardForm>(f =>
                        {
                            // This step's second argument is its condition: the indicated reading
                            // must start with 1013. The value 1010 is then entered over the
                            // suggested applied value.
                            displayed = Control<TextBox>(f, "_tbIndicated").Text;
                            Control<TextBox>(f, "_tbApplied").Text = "1010";
                            Control<Button>(f, "_btnNextFinish").PerformClick();
                        }, f => Control<TextBox>(f, "_tbIndicated").Text.StartsWith("1013"))
                        .Click<WizardForm>("_btnNextFinish", f => Control<Button>(f, "_btnNextFinish").Enabled)
                        .Click<EditPressureCalData>("_btnOK");
                    // The click opens the calibration dialog, and the queued steps go through the
                    // wizard and close the dialog with OK.
                    Control<Button>(page, "_btnEditCalData").PerformClick();
                    user.AssertDone();
                    Assert.Equal(1000, suggested, 1);
                    // The displayed reading was 1013.25 mbar and the applied value 1010, a
                    // difference of 1010 - 1013.25 = -3.25 mbar.
                    Assert.Equal(1013.25, double.Parse(displayed), 1);

                    // 3.25 mbar below the reading, in PSI.
                    Assert.Equal(-3.25 / 68.948, baro.UserOffset, 3);
                    // After the write the BARO reads 1013.25 - 3.25 = 1010 mbar. The offset is
                    // stored as -3.25 / 68.948 ≈ -0.0471 PSI.
                    Assert.True(chassis.UpdateGauge());
                    Assert.Equal(1010, baro.GetReading(Unit.Units.mbar), 0);
                    page.Deinit();
                }
            }
        }

        [Fact]
        public void MA20PageEditsTheCalibrationOfItsInputs()
        {
            // The MA20 module is listed first, so it is the lower module and Modules[0] of the
            // unit.
            SimulatedChassis unit = new SimulatedChassis(3210, Module.ModuleTypes.MA20TCModule, Module.ModuleTypes.PressureModule);
            using (Simulator sim = new Simulator(unit, 3210))
            {
                ChassissytaZo chassis = sim.Connect();
                ModuleMA20 ma20 = (ModuleMA20)chassis.GetModule(ModulesytaZo.ModulePosition.Lower);
                using (ConfigMA20Form page = Page<ConfigMA20Form>(ma20))
                using (ConfigDialogs user = new ConfigDialogs())
                {
                    // An offset of 2 on the VDC input is refused. After OK on the message, the
                    // dialog reopens and takes a mA span of 1.01 with a VDC offset of 0.2.
                    user.Then<EditMA20CalData>(f => { Type(f, "_tbOffset_VDC", "2"); Control<Button>(f, "_btnOK").PerformClick(); })
                        .Answer(DialogResult.OK)
                        .Then<EditMA20CalData>(f =>
                        {
                            Type(f, "_tbUserspan_mA", "1.01");
                            Type(f, "_tbOffset_VDC", "0.2");
                            Control<Button>(f, "_btnOK").PerformClick();
                        });
                    Control<Button>(page, "_btnEditCalData").PerformClick();
                    user.AssertDone();

                    Assert.True(chassis.UpdateGauge());
                    Assert.Equal(1.01f, unit.Modules[0].Settings[Prop.mAUserspan]);
                    Assert.Equal(0.2f, unit.Modules[0].Settings[Prop.VDCOffset]);
                    // The mA offset was never edited and stays zero, so edits to one input do not
                    // spill into the other.
                    Assert.Equal(0f, unit.Modules[0].Settings[Prop.mAOffset]);
                    page.Deinit();
                }
            }
        }

        [Fact]
        public void SwitchTestCalibratesFromTheOpenAndClosedSwitchOnceChangesAreWritten()
        {
            SimulatedChassis unit = new SimulatedChassis(3210, Module.ModuleTypes.MA20TCModule, Module.ModuleTypes.PressureModule);
            // The switch reads 1.25 when open. The asserts below imply a reading of 0.02 when it
            // is closed.
            unit.Modules[0].SwitchOpenVoltage = 1.25;
            using (Simulator sim = new Simulator(unit, 3210))
            {
                ChassissytaZo chassis = sim.Connect();
                ModuleMA20 ma20 = (ModuleMA20)chassis.GetModule(ModulesytaZo.ModulePosition.Lower);
                using (ConfigMA20Form page = Page<ConfigMA20Form>(ma20))
                using (ConfigDialogs user = new ConfigDialogs(60000))
                {
                    Button calibrate = Control<Button>(page, "_btnSwitchCalibration");
                    // A pending change first: the switch is read with what the unit holds.
                    ma20.MessageStore = "Switch";
                    user.Answer(DialogResult.OK);
                    // With a change not yet written, the click only raises a message, which the
                    // queued Answer closes.
                    calibrate.PerformClick();
                    user.AssertDone();
                    // Writing the change leaves nothing pending, so the next click can start the
                    // calibration.
                    Assert.True(chassis.UpdateGauge());

                    // The run is started, the switch is closed once the status label turns bold,
                    // Finished is clicked once it is enabled, and the closing message is answered
                    // OK.
                    user.Click<SwitchTestCalibrationForm>("_btnStart")
                        .Then<SwitchTestCalibrationForm>(f => unit.Modules[0].SwitchClosed = true, f => Control<Label>(f, "_lblStatus").Font.Bold)
                        .Click<SwitchTestCalibrationForm>("_btnFinished", f => Control<Button>(f, "_btnFinished").Enabled)
                        .Answer(DialogResult.OK);
                    calibrate.PerformClick();
                    user.AssertDone();

                    // Offset -closed, span 1 / (open - closed).
                    Assert.Equal(-0.02, ma20.SwitchOffset, 3);
                    Assert.Equal(1 / 1.23, ma20.SwitchUserspan, 3);
                    // The new calibration is written before the reading is taken.
                    Assert.True(chassis.UpdateGauge());
                    unit.Modules[0].SwitchClosed = false;
                    double reading;
                    GarvoNia.Common.sytaZo.Units.Units quantity;
                    // With the switch open again, the reading is (1.25 - 0.02) / 1.23 = 1.0,
                    // checked to two places.
                    ma20.GetReading(out reading, out quantity);
                    Assert.Equal(1.0, reading, 2);
                    page.Deinit();
                }
            }
        }

        [Fact]
        public void ABrokenModuleShowsItsBrokenPage()
        {
            // A broken module sits in the lower position, and its page is built by the same Page
            // helper as the working ones.
            SimulatedChassis unit = new SimulatedChassis(3210, Module.ModuleTypes.BrokenModule, Module.ModuleTypes.PressureModule);
            using (Simulator sim = new Simulator(unit, 3210))
            {
                ModulesytaZo broken = sim.Connect().GetModule(ModulesytaZo.ModulePosition.Lower);
                Assert.Equal(Module.ModuleTypes.BrokenModule, broken.Type);
                using (ConfigBrokenModuleForm page = Page<ConfigBrokenModuleForm>(broken))
                {
                    Assert.Equal("Unknown", Control<Label>(page, "_lblModel").Text);
                    Assert.Equal("Corrupt", Control<Label>(page, "_lblFirmwareState").Text);
                    // The page is checked only for having a background image on panel3, not for
                    // which image.
                    Assert.NotNull(Control<Panel>(page, "panel3").BackgroundImage);
                    page.Deinit();
                }
            }
        }
    }
}
