/*
 * Exposes the data viewer as a WPF plugin. The host reads its name, description and icon from
 * resources and asks IsCompatible whether a chassis can run it. It then calls CreateUI to get the
 * plugin's control. The Chassis property stores whatever it is given, with no checks.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Configuration;
using System.Windows.Controls;
using GarvoNia.sytaZo.Plugin;
using GarvoNia.Chassis;
using GarvoNia.sytaZo.DataViewerPlugin.Properties;
using System.Windows.Media.Imaging;

namespace GarvoNia.sytaZo.DataViewerPlugin
{
    public class DataViewer : IPluginWPF
    {
        #region Variables

        ChassisBase _chassis;
        UserControl _control;

        #endregion

        #region Properties

        public ChassisBase Chassis
        {
            get { return _chassis; }
            set { _chassis = value; }
        }

        public string Name
        {
            get { return Resources.DataViewerPluginName; }
        }

        public string Description
        {
            get { return Resources.DataViewerPluginDescription; }
        }        

        public bool IsCompatible(ChassisBase chassis)
        {
            var compatible = false;
            // Only an sytaZo chassis can host this plugin; any other chassis type, or null,
            // returns false.
            if (chassis is ChassissytaZo)
                compatible = true;
            return compatible;
        }

        /// <summary>
        /// Builds the control on the first call only. Later calls return that same instance and
        /// ignore their settings argument, so settings passed after the first call have no effect.
        /// </summary>
        public UserControl CreateUI(ApplicationSettingsBase settings)
        {
            if(_control==null)
                _control = new DataViewerControl(settings);
            return _control;
        }

        public System.Windows.Media.ImageSource ImageSource
        {
            get 
            { 
                //Convert Bitmap to ImageSource object
                using (System.Drawing.Bitmap bit = new System.Drawing.Bitmap(Resources.CC_GUI_dataviewer))
                {
                    // GetHbitmap allocates a GDI handle that garbage collection never frees, so
                    // the finally block must release it even if the conversion throws. Each read
                    // of this property creates a fresh BitmapSource and a fresh handle.
                    IntPtr hBitmap = bit.GetHbitmap();
                    try
                    {
                        return Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    }
                    finally
                    {
                        // The BitmapSource holds its own copy of the pixels.
                        GarvoNia.Common.Win32.DeleteObject(hBitmap);
                    }
                }
            }
        }

        #endregion
    }
}
