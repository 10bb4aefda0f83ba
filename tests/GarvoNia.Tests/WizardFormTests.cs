/*
 * Drives a WizardForm with two recording steps and checks its layout, title, button states and
 * step order. Both steps append to one shared log, so the final assertion can check the order of
 * StepInitialize and StepValidating calls across Next, Back and Finish clicks.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using GarvoNia.Common.Wizard;
using GarvoNia.LanroVio.Wizard;
using Xunit;

namespace GarvoNia.Tests
{
    public class WizardFormTests
    {
        /// <summary>
        /// A minimal step that records each initialize and validate call under its own Text, and
        /// takes whether it is the finish step as a constructor flag.
        /// </summary>
        class Step : WizardStep
        {
            public readonly List<string> Log;
            readonly bool _finish;

            public Step(string name, bool finish, List<string> log)
            {
                Text = name;
                _finish = finish;
                Log = log;
            }

            public override bool IsFinishStep { get { return _finish; } }

            public override void StepInitialize()
            {
                Log.Add("init " + Text);
                // Stores a flag keyed by the step's name; the test later expects to read it
                // through wizard.Properties.
                WizardProps[Text] = true;
            }

            public override void StepValidating(CancelEventArgs e)
            {
                Log.Add("validating " + Text);
            }
        }

        static Button ButtonNamed(Form form, string name)
        {
            // Find with true searches nested controls too; taking the first match throws if the
            // name is absent.
            return (Button)form.Controls.Find(name, true)[0];
        }

        [Fact]
        public void StepsForwardBackAndFinishes()
        {
            List<string> log = new List<string>();
            using (WizardForm wizard = new WizardForm())
            {
                wizard.AddStep(new Step("First", false, log));
                wizard.AddStep(new Step("Second", true, log) { Size = new System.Drawing.Size(600, 400) });
                wizard.Show();
                // Pumps pending messages so the show-time layout and the first step's
                // initialization happen before the asserts.
                Application.DoEvents();
                // The form grows around the largest step and keeps the buttons below it.
                Control panel = wizard.Controls.Find("_panelStep", true)[0];
                Assert.Equal(400, panel.Height);
                // The expected gap between the step panel's bottom and the client area's bottom is
                // 351 - 300, which is 51 pixels.
                Assert.Equal(351 - 300, wizard.ClientSize.Height - panel.Bottom);
                Assert.Equal("First", wizard.Text);
                Assert.False(ButtonNamed(wizard, "_btnBack").Enabled);
                Assert.Equal("&Next >", ButtonNamed(wizard, "_btnNextFinish").Text);

                ButtonNamed(wizard, "_btnNextFinish").PerformClick();
                Assert.Equal("Second", wizard.Text);
                Assert.Equal("&Finish", ButtonNamed(wizard, "_btnNextFinish").Text);
                Assert.True(ButtonNamed(wizard, "_btnBack").Enabled);

                ButtonNamed(wizard, "_btnBack").PerformClick();
                Assert.Equal("First", wizard.Text);

                ButtonNamed(wizard, "_btnNextFinish").PerformClick();
                Assert.True((bool)wizard.Properties["Second"]);
                // Second is the finish step, so this click validates it and closes the form with
                // OK.
                ButtonNamed(wizard, "_btnNextFinish").PerformClick();
                Assert.Equal(DialogResult.OK, wizard.DialogResult);
                // Back logs "validating Second" then "init First", so leaving a step validates it
                // in either direction.
                Assert.Equal(new[] { "init First", "validating First", "init Second", "validating Second",
                    "init First", "validating First", "init Second", "validating Second" }, log);
            }
        }
    }
}
