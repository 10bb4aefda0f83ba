/*
 * WPF plugin view that implements the plugin UI contract.
 */
namespace GarvoNia.sytaZo.Plugin
{
    using System.ComponentModel;
    using System.Windows.Controls;
    using GarvoNia.Chassis;
    using GarvoNia.Chassis.Common.Util;
    public partial class CrystalPluginControl : UserControl, ICrystalPluginUI
    {
        /// <summary>
        /// Applies the resource values stored under "$this" to the control itself.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CrystalPluginControl));
            resources.ApplyResources(this, "$this");
        }
    }
}
