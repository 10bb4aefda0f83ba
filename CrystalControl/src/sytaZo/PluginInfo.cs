/*
 * Describes one plugin by its assembly path and class name, and lazily creates and caches both the
 * plugin instance and the Windows Forms UI it produces. The IPlugin getter loads the assembly and
 * creates the class on first use. Form then calls CreateUI on that instance and keeps the form
 * until it closes or is disposed. Both properties return null rather than throwing when loading or
 * UI creation fails.
 */
using GarvoNia.sytaZo.Plugin;
using System;
using System.Reflection;

namespace GarvoNia.sytaZo
{
    /// <summary>
    /// A small class to encapsulate the UI for a PLugin, plus pertinent 
    /// information about the source of the plugin.
    /// </summary>
    public class PluginInfo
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
				// Only an existing file is accepted; a missing file throws and leaves the previous
				// path in place.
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

		private IPlugin _objPlugin = null;
		public IPlugin IPlugin
		{
			get
            {
                if (string.Empty == AssemblyPath || string.Empty == ClassName) throw new InvalidOperationException();
				if (null == _objPlugin)
				{
					try
					{
						_objPlugin = (IPlugin)Assembly.LoadFrom(AssemblyPath).CreateInstance(ClassName);
					} 
					catch (System.IO.FileLoadException) {
                        // A failed load clears the path, so every later read of IPlugin throws
                        // InvalidOperationException until a valid path is assigned again.
                        _AssemblyPath = string.Empty;
                        _objPlugin = null;
                    } 
					catch (BadImageFormatException) { 
						_AssemblyPath = string.Empty;
						_objPlugin = null; 
					} 
					catch (System.Security.SecurityException) { 
						_AssemblyPath = string.Empty;
						_objPlugin = null; 
					} 
					catch (ArgumentException) { 
						_AssemblyPath = string.Empty;
						_objPlugin = null; 
					} 
					catch (System.IO.PathTooLongException) { 
						_AssemblyPath = string.Empty;
						_objPlugin = null; 
					}
				}
				return _objPlugin; 
			}
		} // IPlugin

        private CrystalPluginForm _frmPlugin = null;
        private void _frmPlugin_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            _frmPlugin = null;
        }
		public CrystalPluginForm Form
		{
			get
			{
                // A closed form is cleared by the FormClosed handler and a disposed one is caught
                // here, so in either case the next read builds a fresh form.
                if (null == _frmPlugin || _frmPlugin.IsDisposed) {
                    try
                    {
                        // If IPlugin returned null, CreateUI throws NullReferenceException and
                        // Form yields null.
                        _frmPlugin = IPlugin.CreateUI();
                        _frmPlugin.FormClosed += new System.Windows.Forms.FormClosedEventHandler(_frmPlugin_FormClosed);
                    }
                    catch (NullReferenceException) { _frmPlugin = null; }
                    catch (InvalidOperationException ex)
                    {
                        // Reached when IPlugin refuses because AssemblyPath or ClassName is empty;
                        // the error is traced and whatever _frmPlugin held is returned unchanged.
                        System.Diagnostics.Trace.TraceError(ex.Message);
                    }
                } // if
                return _frmPlugin; 
            }
		} // Form

    } // PluginInfo class
} // GarvoNia.sytaZo namespace
