/*
 * Drives the WinForms chassis page and its dialogs through their named controls against a
 * simulated chassis. It then checks what UpdateGauge writes to the simulator. Dialogs that open
 * modally are handled by steps queued on a ConfigDialogs before the click that opens them. The
 * page covers the message store and logging interval, the admin password (set, refused, removed
 * and unlocked with a code), the screen list and run tags.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GarvoNia.Chassis;
using GarvoNia.Common;
using GarvoNia.Chassis.Common.Util;
using GarvoNia.Common.Util;
using GarvoNia.sytaZo.PluginConfig;
using GarvoNia.sytaZo.PluginConfig.Config.sytaZo;
using Xunit;

namespace GarvoNia.Tests
{
    /// <summary>
    /// The chassis page of the configuration plug-in and the dialogs it opens, driven as a user
    /// would on a chassis connected to the simulator.
    /// </summary>
    public class ConfigChassisTests
    {
        /// <summary>
        /// Shorthand for ConfigDialogs.Control, which finds a child control by name.
        /// </summary>
        static T Control<T>(Control parent, string name) where T : Control
        {
            return ConfigDialogs.Control<T>(parent, name);
        }

        /// <summary>
        /// The page as ConfigControl builds it for the chassis, shown.
        /// </summary>
        static ConfigChassisNVForm Page(ChassissytaZo chassis)
        {
            // Init must accept the chassis. Show and DoEvents let the form be created and its
            // queued messages handled before tests read or set its controls.
            ConfigChassisNVForm page = new ConfigChassisNVForm();
            Assert.True(page.Init(chassis, new FirmwareManager()));
            page.Show();
            Application.DoEvents();
            return page;
        }

        /// <summary>
        /// Builds a step for the ChangePassword dialog. It fills the old code unless that is null,
        /// as when no admin code is set yet. It types the new code into both the new and the
        /// confirm boxes, then clicks the named button.
        /// </summary>
        static Action<ChangePassword> Enter(string oldCode, string newCode, string button)
        {
            return f =>
            {
                if (oldCode != null)
                    Control<TextBox>(f, "_tbOldPassword").Text = oldCode;
                Control<TextBox>(f, "_tbNewPassword").Text = newCode;
                Control<TextBox>(f, "_tbConfirmNewPassword").Text = newCode;
                Control<Button>(f, button).PerformClick();
            };
        }

        [Fact]
        public void ChassisPageShowsTheUnitAndWritesMessageStoreAndLoggingInterval()
        {
            using (Simulator sim = new Simulator())
            {
                ChassissytaZo chassis = sim.Connect();
                using (ConfigChassisNVForm page = Page(chassis))
                {
                    Assert.Equal("840001", Control<Label>(page, "_lblSerialNumber").Text);
                    Assert.Equal(chassis.FirmwareVersion, Control<Label>(page, "_lblFirmwareVersion").Text);
                    // The simulator's one-second interval is shown as "1 second".
                    Assert.Equal("1 second", Control<Label>(page, "_lblLoggingInterval").Text);
                    Assert.False(chassis.HasChanges);

                    // The trailing space is trimmed before the value reaches the unit, giving
                    // "Bench 4".
                    Control<TextBox>(page, "_tbMessageStore").Text = "Bench 4 ";
                    TrackBar interval = Control<TrackBar>(page, "_trackLoggingInterval");
                    interval.Value = interval.Maximum;
                    // "01:30" is read as minutes and seconds, which gives the 90 s checked after
                    // the write.
                    Control<MaskedTextBox>(page, "_tbLoggingInterval").Text = "01:30";
                    // Validation pushes the edited controls into the chassis, so HasChanges turns
                    // true.
                    Assert.True(page.ValidateChildren());
                    Assert.True(chassis.HasChanges);

                    Assert.True(chassis.UpdateGauge());
                    Assert.Equal("Bench 4", sim.Chassis.Settings[Prop.MessageStore]);
                    Assert.Equal(TimeSpan.FromSeconds(90), sim.Chassis.Settings[Prop.LoggingInterval]);
                    page.Deinit();
                }
            }
        }

        [Fact]
        public void AdminPasswordIsSetRefusedWithAWrongOldCodeAndRemoved()
        {
            using (Simulator sim = new Simulator())
            {
                ChassissytaZo chassis = sim.Connect();
                using (ConfigChassisNVForm page = Page(chassis))
                using (ConfigDialogs user = new ConfigDialogs())
                {
                    Button change = Control<Button>(page, "_btnChangeAdminPassword");
                    // With no code set, no old code is asked for. "1234" becomes 0x31323334, and
                    // the button then offers to change the code rather than set it.
                    user.Then(Enter(null, "1234", "_btnOK")).Answer(DialogResult.OK);
                    change.PerformClick();
                    Assert.Equal(0x31323334u, chassis.AdminPassword);
                    Assert.Equal("Change Password…", change.Text);

                    // The wrong old code "9999" brings a message that is answered OK. The dialog
                    // is then cancelled, so the code stays unchanged.
                    user.Then(Enter("9999", "5678", "_btnOK")).Answer(DialogResult.OK)
                        .Click<ChangePassword>("_btnCancel");
                    change.PerformClick();
                    Assert.Equal(0x31323334u, chassis.AdminPassword);

                    // Removing needs the right old code. It clears the code to 0 and turns the
                    // button back to setting a password.
                    user.Then(Enter("1234", "", "_btnRemovePassword")).Answer(DialogResult.OK);
                    change.PerformClick();
                    user.AssertDone();
                    Assert.Equal(0u, chassis.AdminPassword);
                    Assert.Equal("Set Password…", change.Text);
                    page.Deinit();
                }
            }
        }

        [Fact]
        public void AnAdminCodeWithNoCurrentCodeIsAskedForAndTheNewCodeSaved()
        {
            // The dialog starts with the current admin code, 0x31323334 ("1234").
            using (ChangePassword dialog = new ChangePassword("840001", 0x31323334u, 0))
            using (ConfigDialogs user = new ConfigDialogs(10000))
            {
                // The confirmation; a refusal has no caption.
                user.Then(Enter("1234", "5678", "_btnOK"))
                    .Then<CrystalMessageBox>(f => f.DialogResult = DialogResult.OK, f => f.Text == "CrystalControl");
                Assert.Equal(DialogResult.OK, dialog.ShowDialog());
                user.AssertDone();
                Assert.Equal(0x35363738u, dialog.Password);
            }
        }

        [Fact]
        public void ClearingTheScreenListDropsItsSelection()
        {
            using (sytaZoScreenListView list = new sytaZoScreenListView())
            {
                sytaZoScreenListItem item = new sytaZoScreenListItem();
                list.Add(item);
                // Entering an item selects it.
                typeof(Control).GetMethod("OnEnter", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(item, new object[] { EventArgs.Empty });
                Assert.Same(item, list.SelectedItem);
                list.Clear();
                Assert.Null(list.SelectedItem);
            }
        }

        [Fact]
        public void ForgotPasswordAcceptsTheUnlockCodeForTheSerialAndRefusesAnother()
        {
            using (Simulator sim = new Simulator())
            {
                ChassissytaZo chassis = sim.Connect();
                chassis.AdminPassword = 0x31323334u;
                Assert.True(chassis.UpdateGauge());
                string code;
                using (GenerateUnlockCode generator = new GenerateUnlockCode())
                {
                    Control<TextBox>(generator, "_tbSerialNumber").Text = chassis.SerialNumber;
                    code = Control<TextBox>(generator, "_tbUnlockCode").Text;
                }
                // The next four-digit code, with 9999 wrapping to 0000. For example, an unlock
                // code of "0427" gives "0428".
                string wrong = ((int.Parse(code) + 1) % 10000).ToString("D4");

                using (ConfigChassisNVForm page = Page(chassis))
                using (ConfigDialogs user = new ConfigDialogs())
                {
                    // The first attempt uses the wrong unlock code, and its message is answered
                    // OK. The second attempt uses the right code, and after UpdateGauge the unit's
                    // admin code is 0.
                    user.Click<ChangePassword>("_btnForgotPassword")
                        .Then<ForgotPassword>(f => { Control<TextBox>(f, "_tbUnlockCode").Text = wrong; Control<Button>(f, "_btnOK").PerformClick(); })
                        .Answer(DialogResult.OK)
                        .Click<ChangePassword>("_btnForgotPassword")
                        .Then<ForgotPassword>(f => { Control<TextBox>(f, "_tbUnlockCode").Text = code; Control<Button>(f, "_btnOK").PerformClick(); })
                        .Answer(DialogResult.OK);
                    Control<Button>(page, "_btnChangeAdminPassword").PerformClick();
                    user.AssertDone();
                    Assert.True(chassis.UpdateGauge());
                    Assert.Equal(0u, sim.Chassis.Settings[Prop.AdminPassword]);
                    page.Deinit();
                }
            }
        }

        [Fact]
        public void ChosenScreensTheirOrderAndRunTagsReachTheChassis()
        {
            using (Simulator sim = new Simulator())
            {
                ChassissytaZo chassis = sim.Connect();
                using (ConfigChassisNVForm page = Page(chassis))
                using (ConfigDialogs user = new ConfigDialogs())
                {
                    Label enabled = Control<Label>(page, "_lblScreenEnabled");
                    // All six screens start enabled.
                    Assert.Equal("6 of 6 screens enabled", enabled.Text);
                    bool[] home = new bool[2];
                    user.Then<ConfigScreensForm>(f =>
                    {
                        var items = Control<sytaZoScreenListView>(f, "_listScreens").Items;
                        // Unchecking the home screen (as a click does) makes the next checked one home.
                        Control<CheckBox>(items[0], "_ckCheck").CheckState = CheckState.Unchecked;
                        home[0] = items[0].HomeScreen;
                        home[1] = items[1].HomeScreen;
                        // Focusing item 5 and pressing Up moves it above item 4. The order becomes
                        // 0,1,2,3,5,4, and the enabled list drops screen 0, giving 1,2,3,5,4.
                        Control<CheckBox>(items[5], "_ckCheck").Focus();
                        Control<Button>(f, "_btnUp").PerformClick();
                        Control<Button>(f, "_btnOK").PerformClick();
                    });
                    Control<Button>(page, "_btnEditAvailableScreens").PerformClick();
                    Assert.Equal(new[] { false, true }, home);
                    Assert.Equal("5 of 6 screens enabled", enabled.Text);

                    Control<CheckBox>(page, "_ckEnableRunTags").Checked = true;
                    Control<CheckBox>(page, "_ckPredefinedRunTags").Checked = true;
                    string shown = null;
                    user.Then<EditRunTags>(f =>
                    {
                        // The second predefined tag shows "Test B" from the unit. Only the third
                        // tag is edited, to "Test C".
                        shown = Control<TextBox>(f, "_tbRunTag2").Text;
                        Control<TextBox>(f, "_tbRunTag3").Text = "Test C";
                        Control<Button>(f, "_btnOK").PerformClick();
                    });
                    Control<Button>(page, "_btnEditPredefinedRunTags").PerformClick();
                    user.AssertDone();
                    Assert.Equal("Test B", shown);

                    Assert.True(chassis.UpdateGauge());
                    Assert.Equal(new[] { 1, 2, 3, 5, 4 }, sim.Chassis.Settings[Prop.ScreensEnabled]);
                    Assert.Equal(new[] { 0, 1, 2, 3, 5, 4 }, sim.Chassis.Settings[Prop.ScreenOrder]);
                    Assert.Equal(new[] { "Test A", "Test B", "Test C" }, ((string[])sim.Chassis.Settings[Prop.RunTagList]).Take(3));
                    // The run tag list is sent as enabled, as it was checked on the page.
                    Assert.Equal(true, sim.Chassis.Settings[Prop.RunTagListEnabled]);
                    page.Deinit();
                }
            }
        }
    }
}
