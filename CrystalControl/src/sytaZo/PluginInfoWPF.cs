/*
 * Describes one WPF plugin by its assembly path and class name, lazily loading the plugin instance
 * by reflection and caching the UserControl it builds. The IPluginWPF getter creates the instance
 * on first read. Control calls its CreateUI with the application's default settings and keeps the
 * control until WPF reports it unloaded, after which the next read builds a new one. Failures in
 * loading or UI creation come back as null from these getters, but reading IPluginWPF with an
 * empty path or class name throws.
 */
using GarvoNia.sytaZo.Plugin;
using System;
using System.Reflection;
using System.Windows.Controls;

namespace GarvoNia.sytaZo
{
	/// <summary>
	/// Encapsulates the WPF UI for a plugin, plus information about the source
	/// for the UI control.
	/// </summary>
	public class PluginInfoWPF
	{
        private string _AssemblyPath = string.Empty;
        public string AssemblyPath
        {
            get
            {
                return _AssemblyPath;
            }
            set
            {
                if (!System.IO.File.Exists(value)) throw new System.IO.FileNotFoundException();
                _AssemblyPath = value;
            }
        } // AssemblyPath

		private string _ClassName = string.Empty;
		public string ClassName
		{
			get
			{
				return _ClassName;
			}
			set
			{
				_ClassName = value;
			}
		} // ClassName

		private IPluginWPF _objPlugin = null;
        public IPluginWPF IPluginWPF
		{
			get
			{
				if (string.Empty == AssemblyPath || string.Empty == ClassName) throw new InvalidOperationException();
				if (null == _objPlugin)
				{
					try
					{
						// Assembly.CreateInstance returns null for a class name it cannot find,
						// which leaves the cache empty so the next read tries again.
						_objPlugin = (IPluginWPF)Assembly.LoadFrom(AssemblyPath).CreateInstance(ClassName);
					}
					catch (System.IO.FileLoadException) {
                        // Clearing the path marks the entry as unusable: later reads throw
                        // InvalidOperationException instead of trying the load again.
                        _AssemblyPath = string.Empty;
                        _objPlugin = null;
                    }
					catch (BadImageFormatException)
					{
						_AssemblyPath = string.Empty;
						_objPlugin = null;
					}
					catch (System.Security.SecurityException)
					{
						_AssemblyPath = string.Empty;
						_objPlugin = null;
					}
					catch (ArgumentException)
					{
						_AssemblyPath = string.Empty;
						_objPlugin = null;
					}
					catch (System.IO.PathTooLongException)
					{
						_AssemblyPath = string.Empty;
						_objPlugin = null;
					}
				}
				return _objPlugin; 
			}
		} // IPluginWPF

		private UserControl _controlPlugin = null;
        public UserControl Control
		{
			get
			{
				if (null == _controlPlugin)
				{
                    try
                    {
                        _controlPlugin = IPluginWPF.CreateUI(GarvoNia.CrystalControl.Properties.Settings.Default);
                        _controlPlugin.Unloaded += new System.Windows.RoutedEventHandler(_controlPlugin_Unloaded);
                    }
                    catch (NullReferenceException) { _controlPlugin = null; }
					catch (System.InvalidOperationException ex)
					{
						// Raised by IPluginWPF for an entry with no path or class name; the
						// message is traced and null is returned.
						System.Diagnostics.Trace.TraceError(ex.Message);
					}
                } // if
				return _controlPlugin; 
			}
		} // Control

        /// <summary>
        /// Releases the cached control once it has been unloaded.
        /// </summary>
        void _controlPlugin_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            _controlPlugin = null;
        } // _controlPlugin_Unloaded

    } // PluginInfoWPF class
} // GarvoNia.sytaZo namespace
