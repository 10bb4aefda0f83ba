/*
 * Finds plugin classes in the DLLs of a folder and keeps them as a list of PluginInfoWPF entries.
 * Folder starts as the entry assembly's directory. Load, called directly or through LoadAsync on a
 * BackgroundWorker, scans it again for public, non-abstract exported types that implement the
 * named interface. Plugins hands out a copy of the list, and because Load holds the list's lock
 * for the whole scan, a read during loading waits for the scan to finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.ComponentModel;

namespace GarvoNia.sytaZo
{
    /// <summary>
    /// A class to encapsulate the behavior and data for the plugins associated with the Crystal program.
    /// </summary>
    public class PluginManager
    {
        private List<PluginInfoWPF> _plugins = new List<PluginInfoWPF>();
        private string _strFolder = string.Empty;

        private BackgroundWorker _LoadPluginsWorker = new BackgroundWorker();

        public PluginManager()
        {
            _strFolder = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            _LoadPluginsWorker.DoWork += new DoWorkEventHandler(LoadPluginsWorker_DoWork);
        } // PluginManager

        public void LoadAsync(string strInterface)
        {
            // The interface name reaches DoWork as the worker argument; starting while an earlier
            // run is still busy throws InvalidOperationException from BackgroundWorker.
            _LoadPluginsWorker.RunWorkerAsync(strInterface);
        } // LoadAsync

        /// <summary>
        /// This DoWork routine is invoked for the _LoadPluginsWorker Background worker.
        /// The second parameter should pass in a string.
        /// </summary>
        private void LoadPluginsWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            string strInterface = e.Argument as string;
            // A null or non-string argument makes the background run do nothing.
            if (null != strInterface) Load(strInterface);
        }

        public void Load(string strInterface)
        {
            // The worker lock lets only one load run at a time, whether started directly or from
            // the background thread.
            lock (_LoadPluginsWorker)
            {
                lock (_plugins)
                {
                    // Earlier results are discarded, so the list reflects only the latest scan.
                    _plugins.Clear();
                    string[] strFiles = Directory.GetFileSystemEntries(Folder, "*.dll");
                    foreach (string strFile in strFiles)
                    {
                        try
                        {
                            // A DLL that cannot be examined adds nothing, and the scan moves on to
                            // the next file.
                            _plugins.AddRange(LoadPlugins(strFile, strInterface));
                        }
                        catch (ArgumentNullException) { }
                        catch (Exception) { }
                    } // foreach
                } // lock _plugins
            } // lock _LoadPluginsWorker
        } // Load

        private IEnumerable<PluginInfoWPF> LoadPlugins(string strDLL, string strInterface)
        {
            List<PluginInfoWPF> plugins = new List<PluginInfoWPF>();
            try
            {
                Type[] types = Assembly.LoadFile(strDLL).GetExportedTypes();
                // GetInterface looks the interface up by name and returns null when the type does
                // not implement it.
                IEnumerable<Type> validTypes =
                    from t in types
                    where t.IsPublic &&
                            ((t.Attributes & TypeAttributes.Abstract) != TypeAttributes.Abstract) &&
                            null != t.GetInterface(strInterface)
                    select t;
                foreach (Type type in validTypes)
                {
                    PluginInfoWPF plugin = new PluginInfoWPF();
                    // For example, a DLL exporting two matching classes yields two entries with
                    // this same path and different class names; a native DLL raises
                    // BadImageFormatException and yields none.
                    plugin.AssemblyPath = type.Assembly.Location;
                    plugin.ClassName = type.FullName;
                    plugins.Add(plugin);
                } // foreach
            } // try
            catch (ArgumentNullException) { }
            catch (System.IO.FileLoadException) { }
            catch (System.IO.FileNotFoundException) { }
            catch (BadImageFormatException) { }
            catch (Exception) { }
            return plugins;
        } // LoadPlugins

        public string Folder
        {
            get
            {
                return _strFolder;
            }
            set
            {
                if (!Directory.Exists(value)) throw new DirectoryNotFoundException();
                _strFolder = value;
            }
        } // Folder

        public PluginInfoWPF[] Plugins
        {
            get
            {
                PluginInfoWPF[] ret = null;
                lock (_plugins)
                {
                    ret = new PluginInfoWPF[_plugins.Count];
                    // Copying under the lock gives callers a snapshot they can enumerate while a
                    // later Load clears and refills the list.
                    _plugins.CopyTo(ret);
                } // lock _plugins
                return ret;
            } // get
        } // Plugins

    } // PluginManager class
} // GarvoNia.sytaZo namespace
