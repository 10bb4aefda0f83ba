using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using GarvoNia.LanroVio.Wizard;

namespace GarvoNia.Common.Wizard
{
    /// <summary>
    /// One page of a WizardForm. The step is a borderless Form that the wizard places in its panel;
    /// the wizard calls StepInitialize each time the step is shown and StepValidating/StepValidated
    /// when the user leaves it with Back, Next or Finish.
    /// </summary>
    public class WizardStep : Form
    {
        public WizardStep()
        {
        }

        /// <summary>
        /// The control the wizard shows and hides: the step itself.
        /// </summary>
        public Control DisplayControl
        {
            get { return this; }
        }

        /// <summary>
        /// The hosting wizard's Properties table, shared by all its steps; null outside a wizard.
        /// </summary>
        protected Hashtable WizardProps
        {
            get
            {
                WizardForm wizard = ParentForm as WizardForm;
                return (wizard != null) ? wizard.Properties : null;
            }
        }

        public virtual bool IsFinishStep
        {
            get { return false; }
        }

        public virtual bool IsFinishEnabled
        {
            get { return true; }
        }

        public virtual bool ShowStep
        {
            get { return true; }
        }

        public virtual void StepInitialize()
        {
        }

        public virtual void StepValidating(CancelEventArgs e)
        {
        }

        public virtual void StepValidated()
        {
        }
    }
}
