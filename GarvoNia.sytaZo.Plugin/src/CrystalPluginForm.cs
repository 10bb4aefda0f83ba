/*
 * Borderless Windows Forms window that implements the plugin UI contract.
 */
namespace GarvoNia.sytaZo.Plugin
{
    using System.ComponentModel;
    using System.Windows.Forms;
    using GarvoNia.Chassis;
    using GarvoNia.Chassis.Common.Util;

    public partial class CrystalPluginForm : Form, ICrystalPluginUI
    {
        /// <summary>
        /// Layout stays suspended while the resources and window settings are applied.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CrystalPluginForm));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CrystalPluginForm";
            this.ResumeLayout(false);
        }
    }
}
