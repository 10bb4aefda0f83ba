/*
 * A base form for module configuration pages. Init stores the firmware manager and Deinit drops
 * it. Static helpers build row captions and keep a checked list of units in step with the module's
 * enabled units. Range checks for userspan and user-offset text boxes show a message and keep
 * focus on bad input. A one-shot 2-second timer, once enabled, runs ValidateChildren on the UI
 * thread unless _bValidationEnabled is false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using GarvoNia.Chassis.Common.Util;
using GarvoNia.Common;
using GarvoNia.Common.Util;
using GarvoNia.Modules.sytaZoModules;
using GarvoNia.sytaZo.Plugin;
using GarvoNia.sytaZo.PluginConfig.Properties;
using System.Windows.Forms.Integration;
using System.Timers;

namespace GarvoNia.sytaZo.PluginConfig
{
    public class ConfigModuleForm : CrystalPluginForm, IConfigModuleInit
    {
        protected FirmwareManager _firmwareManager;

        protected DateTime kDateMinCal = new DateTime(2009, 1, 1);
      
        public ConfigModuleForm()
        {
            // With AutoReset off, each enabling of the timer yields at most one Elapsed event.
            _timerValidate.AutoReset = false;
            _timerValidate.Elapsed += new ElapsedEventHandler(_timerValidate_Elapsed);
        }


        #region IConfigModuleInit Members

        /// <summary>
        /// Always returns true; the module argument is not used here.
        /// </summary>
        virtual public bool Init(ModulesytaZo module, FirmwareManager firmwareManager)
        {
            _firmwareManager = firmwareManager;

            return true;
        }

        #endregion

        /// <summary>
        /// A fixed row caption of a module page.
        /// </summary>
        protected static Label Caption(string text)
        {
            Label label = new Label();
            label.Anchor = AnchorStyles.Left;
            label.AutoSize = true;
            label.Text = text;
            return label;
        }

        /// <summary>
        /// Lists the module's units, showing only their names, with the enabled ones checked.
        /// </summary>
        protected static void ShowEnabledUnits(CheckedListBox list, ModulesytaZo module)
        {
            list.Items.Clear();
            foreach (Unit unit in module.AvailableUnits)
            {
                // This changes the module's own Unit objects, so they show only their names
                // wherever else they are displayed.
                unit.StringMode = Unit.ToStringMode.UnitNameOnly;
                int index = list.Items.Add(unit);
                if (module.EnabledUnits.Contains(unit))
                {
                    // SetItemChecked raises ItemCheck. While the list is still being filled,
                    // Items.Count is below AvailableUnits.Count, so EnabledUnitsItemCheck does not
                    // write back a partial set.
                    list.SetItemChecked(index, true);
                }
            }
        }

        /// <summary>
        /// ItemCheck of an enabled-units list: at least one unit stays enabled, and the module's
        /// units are set from the list once ShowEnabledUnits has added them all. ItemCheck comes
        /// before the change is applied, so the changed item is judged by e.NewValue.
        /// </summary>
        protected static void EnabledUnitsItemCheck(CheckedListBox list, ModulesytaZo module, ItemCheckEventArgs e)
        {
            // Example: with one unit checked and the user unchecking it, NewValue is forced back
            // to Checked, so the unit stays checked.
            if (list.CheckedIndices.Count == 1 && e.NewValue == CheckState.Unchecked)
            {
                e.NewValue = CheckState.Checked;
            }
            // Only a fully filled list is written back. The last item checked by ShowEnabledUnits
            // also triggers the write-back, with the same set the module already had.
            if (list.Items.Count == module.AvailableUnits.Count)
            {
                List<Unit> units = new List<Unit>();
                for (int i = 0; i < list.Items.Count; i++)
                {
                    // GetItemChecked still reports the old state of the item being changed, so
                    // that item is judged by NewValue instead.
                    if ((i != e.Index && list.GetItemChecked(i))
                        || (i == e.Index && e.NewValue == CheckState.Checked))
                    {
                        units.Add((Unit)list.Items[i]);
                    }
                }
                module.EnabledUnits = units;
            }
        }

        public override void Deinit()
        {
            _firmwareManager = null;
        }

        #region Validation support methods

        /// <summary>
        /// When false, timed validation does nothing.
        /// </summary>
        protected bool _bValidationEnabled = true;
        protected System.Timers.Timer _timerValidate = new System.Timers.Timer(2000);

        private delegate void ValidateForm();
        private void _validateForm()
        {
            if (_bValidationEnabled)
            {
                // A System.Timers.Timer raises Elapsed on a thread-pool thread, so the call is
                // passed to the UI thread through Invoke and runs this method again there.
                if (InvokeRequired)
                {
                    ValidateForm vf = new ValidateForm(_validateForm);
                    Invoke(vf);
                }
                else
                {
                    ValidateChildren();
                }
            }
        }

        private void _timerValidate_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _validateForm();
        }

        protected void UserspanValidating(ref System.ComponentModel.CancelEventArgs e, TextBox tbUserspan)
        {
            UserspanValidating(ref e, tbUserspan, 0.95, 1.05);
        }

        protected void UserspanValidating(ref System.ComponentModel.CancelEventArgs e, TextBox tbUserspan, double minUserspan, double maxUserspan)
        {
            // Cancels any pending timed validation pass before this field is checked.
            _timerValidate.Enabled = false;
            // Cancel starts true and is cleared only after both the parse and the range test
            // succeed.
            e.Cancel = true;
            String msg = String.Empty;
            try
            {
                double d = Convert.ToDouble(tbUserspan.Text);

                // An out-of-range value is thrown as FormatException so it shares the message
                // path. With the default 0.95–1.05, the text "1.1" is rejected and the message
                // shows "1.1", "0.95" and "1.05".
                if (d < minUserspan || d > maxUserspan)
                    throw new FormatException();

                e.Cancel = false;
            }
            catch (FormatException)
            {
                msg = String.Format(Resources.InvalidUserspanFormat, tbUserspan.Text, minUserspan.ToString("F2"), maxUserspan.ToString("F2"));
            }
            catch (OverflowException)
            {
                // Reached for numbers beyond the range of a double.
                msg = String.Format(Resources.InvalidUserspanFormat, tbUserspan.Text, minUserspan.ToString("F2"), maxUserspan.ToString("F2"));
            }
            finally
            {
                // A message is shown only when a catch set it. Any other exception propagates with
                // Cancel still true and no message.
                if (String.Empty != msg)
                {
                    CrystalMessageBox.Show(msg);
                    tbUserspan.SelectAll();
                    tbUserspan.Focus();
                }
            }
        }
        
        protected void UserOffsetValidating(ref System.ComponentModel.CancelEventArgs e, TextBox tbUserOffset)
        {
            // The default offset range is -1.0 to 1.0.
            UserOffsetValidating(ref e, tbUserOffset, -1.0, 1.0);
        }

        protected void UserOffsetValidating(ref System.ComponentModel.CancelEventArgs e, TextBox tbUserOffset, double minUseroffset, double maxUseroffset)
        {
            _timerValidate.Enabled = false;
            e.Cancel = true;
            String msg = String.Empty;
            try
            {
                double d = Convert.ToDouble(tbUserOffset.Text);

                if (d < minUseroffset || d > maxUseroffset)
                    throw new FormatException();

                e.Cancel = false;
            }
            catch (FormatException)
            {
                // Reuses the userspan message resource with the offset bounds, so the message
                // shows, for example, "-1.00" and "1.00".
                msg = String.Format(Resources.InvalidUserspanFormat, tbUserOffset.Text, minUseroffset.ToString("F2"), maxUseroffset.ToString("F2"));
            }
            catch (OverflowException)
            {
                msg = String.Format(Resources.InvalidUserspanFormat, tbUserOffset.Text, minUseroffset.ToString("F2"), maxUseroffset.ToString("F2"));
            }
            finally
            {
                if (String.Empty != msg)
                {
                    CrystalMessageBox.Show(msg);
                    tbUserOffset.SelectAll();
                    tbUserOffset.Focus();
                }
            }
        }
        #endregion
    }
}
