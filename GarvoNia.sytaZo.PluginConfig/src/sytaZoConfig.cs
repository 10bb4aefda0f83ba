using System;
using System.Configuration;
using System.Windows;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Controls;

using GarvoNia.Chassis;
using GarvoNia.sytaZo.Plugin;
using GarvoNia.sytaZo.PluginConfig.Properties;

namespace GarvoNia.sytaZo.PluginConfig
{
    /// <summary>
    /// The Config plugin allows users to configure the sytaZo chassis, <see cref="GarvoNia.Chassis.ChassissytaZo" />.
    /// </summary>
    public class sytaZoConfig : IPluginWPF
    {
        // Class Variables
        private ChassisBase _chassis;
        private UserControl _control;

        /// <summary>
        /// Gets or sets the chassis connection to use.
        /// </summary>
        /// <value>The chassis connection to use.</value>
        public ChassisBase Chassis
        {
            get { return _chassis; }
            // The value is stored as given, with no compatibility or null check.
            set { _chassis = value; }
        }

        /// <summary>
        /// Gets the display name of this plugin.
        /// </summary>
        /// <value>The display name of this plugin.</value>
        public string Name
        {
            get { return Resources.ConfigPluginName; }
        }

        /// <summary>
        /// Gets the description of this plugin.
        /// </summary>
        /// <value>The description of this plugin.</value>
        public string Description
        {
            get { return Resources.ConfigPluginDescription; }
        }

        /// <summary>
        /// Determines whether this plugin is compatible with the specified chassis.
        /// </summary>
        /// <param name="chassis">The chassis to use.</param>
        /// <returns><c>true</c> if it is compatible with the specified chassis; otherwise <c>false</c>.</returns>
        public bool IsCompatible(ChassisBase chassis)
        {
            bool result = false;

            // The as-cast gives null both for a null chassis and for any other chassis type, so
            // both return false, while subclasses of ChassissytaZo are accepted.
            if (chassis as ChassissytaZo != null)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Creates the user interface.
        /// </summary>
        /// <param name="settings">The settings to use to initialize the plugin.</param>
        /// <returns>The main user interface as a .NET Control</returns>
        public UserControl CreateUI(ApplicationSettingsBase settings)
        {
            // The panel is built on the first call only and the same instance is returned
            // afterwards, so settings passed to later calls have no effect.
            if (_control == null)
            {
                _control = new ConfigControl();
            }

            return _control;
        }

        /// <summary>
        /// Gets the main image of this Plugin
        /// </summary>
        /// <value>The image for this plugin.</value>
        public ImageSource ImageSource
        {
            get
            {
                // Every read of this property builds a new bitmap and a new BitmapSource rather
                // than caching one.
                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(Resources.CC_GUI_configure))
                {
                    IntPtr hBitmap = bitmap.GetHbitmap();
                    // IntPtr.Zero means no palette, and Int32Rect.Empty converts the whole bitmap
                    // rather than a sub-rectangle. The BitmapSource holds its own copy, so the
                    // GDI bitmap is deleted afterwards.
                    try
                    {
                        return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                    }
                    finally
                    {
                        GarvoNia.Common.Win32.DeleteObject(hBitmap);
                    }
                }
            }
        }
    }
}
