/*
 * Two plugin contracts, each exposing a name, description, image, chassis compatibility check and
 * UI factory: one builds a WinForms form, the other a WPF control.
 */
namespace GarvoNia.sytaZo.Plugin
{
    using GarvoNia.Chassis;
    using System.Drawing;
    using System.Windows.Media;
    using System.Configuration;
    using System.Windows.Controls;

    public interface IPlugin
    {
        string Name { get; }

        string Description { get; }

        bool IsCompatible(ChassisBase chassis);

        /// <summary>
        /// Returns the borderless WinForms view.
        /// </summary>
        CrystalPluginForm CreateUI();

        System.Drawing.Image Image { get; }

        ChassisBase Chassis { get; set; }
    }

    public interface IPluginWPF
    {
        string Name { get; }

        string Description { get; }

        bool IsCompatible(ChassisBase chassis);

        /// <summary>
        /// Takes the application settings, unlike the parameterless WinForms factory.
        /// </summary>
        UserControl CreateUI(ApplicationSettingsBase settings);

        ImageSource ImageSource { get; }

        ChassisBase Chassis { get; set; }
    }
}
