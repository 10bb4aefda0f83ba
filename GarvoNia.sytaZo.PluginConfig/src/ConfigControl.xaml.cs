/*
 * Builds a configuration panel for a chassis by hosting WinForms configuration forms inside this
 * WPF control. Init creates a chassis form when the chassis is a ChassissytaZo, and one form per
 * module whose type it recognises. Each module form gets a WPF control copied from the platform
 * button and is placed in the front, rear or BARO panel by the module's position. Every control
 * carries its form in Tag, and checking a control swaps that form into the WindowsFormsHost.
 * Created forms are tracked so that Deinit can release them; Init empties that list on entry, so
 * forms from an earlier Init are released only if Deinit ran first.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using GarvoNia.Chassis;
using GarvoNia.Chassis.Common.Util;
using GarvoNia.Modules;
using GarvoNia.Modules.sytaZoModules;
using GarvoNia.sytaZo.Plugin;
using System.Windows.Forms.Integration;

namespace GarvoNia.sytaZo.PluginConfig
{
    /// <summary>
    /// Interaction logic for ConfigControl.xaml
    /// </summary>
    public partial class ConfigControl : System.Windows.Controls.UserControl, ICrystalPluginUI
    {
        /// <summary>
        /// Holds every form created by Init, whether or not its control reached a panel, so that
        /// Deinit can deinit, close and dispose each one.
        /// </summary>
        private List<CrystalPluginForm> _formsToDeinit = new List<CrystalPluginForm>();

        public ConfigControl()
        {
            InitializeComponent();
        }

        #region ICrystalPluginUI Members

        public bool Init(ChassisBase chassis, FirmwareManager firmwareManager)
        {
            // Build the Config Panel
            _formsToDeinit.Clear();
            // Binds the platform button to the chassis itself; module controls are later bound to
            // their modules the same way.
            _btnPlatform.DataContext = chassis;
            if (chassis is ChassissytaZo)
            {
                ConfigChassisNVForm f = new ConfigChassisNVForm();
                f.Init((ChassissytaZo)chassis, firmwareManager);
                // Removing the border and the top-level status lets the form be embedded as a
                // child control in the host instead of opening as its own window.
                f.FormBorderStyle = FormBorderStyle.None;
                f.TopLevel = false;
                // Stored in Tag so that checking the platform button later can bring this form
                // back into the host.
                _btnPlatform.Tag = f;
                // The chassis form is the first one shown; for any other chassis type the host
                // keeps whatever child it already had.
                _wfHost.Child = f;
                _formsToDeinit.Add(f);
            }
            // An empty module list empties the slot panels and relabels the header.
            if (chassis.Modules.Count == 0)
            {
                _lblModulesHeader.Content = "No Modules";
                _spUpper.Children.Clear();
                _spLower.Children.Clear();
                _spBARO.Children.Clear();
            }
            else
            {
                _lblModulesHeader.Content = "Modules";
                _spUpper.Children.Clear();
                _spLower.Children.Clear();
                _spBARO.Children.Clear();
                // iterate through chassis' configured modules
                foreach (ModulesytaZo module in chassis.Modules)
                {
                    // Module types not listed below leave form null, so that module gets no
                    // control and no tracked form.
                    ConfigModuleForm form = null;
                    switch (module.Type)
                    {
                        case ModuleBase.ModuleTypes.PressureModule:
                            form = new ConfigPressureForm();
                            break;
                        case ModuleBase.ModuleTypes.RTDModule:
                            form = new ConfigRTDForm();
                            break;
                        case ModuleBase.ModuleTypes.TCModule:
                        // Both thermocouple variants share one form type.
                        case ModuleBase.ModuleTypes.MA20TCModule:
                            form = new ConfigMA20Form();
                            break;
                        case ModuleBase.ModuleTypes.BARO:
                            form = new ConfigBAROForm();
                            break;
                        case ModuleBase.ModuleTypes.BrokenModule:
                            form = new ConfigBrokenModuleForm();
                            break;
                    }
                    if (form != null)
                    {
                        // Tracked before Init runs, so Deinit still reaches the form if its setup
                        // fails partway.
                        _formsToDeinit.Add(form);
                        form.Init(module, firmwareManager);
                        form.TopLevel = false;
                        System.Windows.Controls.Control c;
                        // Creating an instance of the platform button's runtime type and copying
                        // its Style gives each module control the same look as the platform
                        // button.
                        c = Activator.CreateInstance(_btnPlatform.GetType()) as System.Windows.Controls.Control;
                        c.DataContext = module;
                        c.Style = _btnPlatform.Style;
                        c.Tag = form;
                        // A position not handled here leaves the control out of every panel,
                        // although its form stays tracked.
                        switch (module.Position)
                        {
                            case ModulesytaZo.ModulePosition.Front:
                                _spUpper.Children.Add(c);
                                break;
                            case ModulesytaZo.ModulePosition.Rear:
                                _spLower.Children.Add(c);
                                break;
                            case ModulesytaZo.ModulePosition.Unknown:
                            // Modules with an unknown position are shown in the BARO panel with
                            // the BARO module.
                            case ModulesytaZo.ModulePosition.BARO_Module:
                                _spBARO.Children.Add(c);
                                break;
                        }
                    }
                }
            }
            return true;
        }

        public void Deinit()
        {
            // iterate through all of our forms, and deinit, close, dispose
            foreach (CrystalPluginForm f in _formsToDeinit)
            {
                // Each failure is swallowed, so a form that throws does not stop the remaining
                // forms from being released.
                try
                {
                    f.Deinit();
                    f.Close();
                    f.Dispose();
                }
                catch
                { }
            }
            _formsToDeinit.Clear();
        }

        public void AvailableFirmwareChanged()
        {
        }

        public void ApplicationSettingsChanged()
        {
        }

        #endregion

        #region UI Code
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion
        #region User Code
        private void _btnConfig_Checked(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Control c = sender as System.Windows.Controls.Control;
            // Buttons without a form in Tag, such as the chassis button on a non-sytaZo chassis,
            // leave the hosted form unchanged.
            if ((c != null) && (c.Tag != null) && (c.Tag is System.Windows.Forms.Form))
            {
                // The type check above guarantees this cast succeeds; the previously hosted form
                // is only replaced and is not disposed here.
                _wfHost.Child = c.Tag as System.Windows.Forms.Form;
            }
        }
        #endregion
    }
}
