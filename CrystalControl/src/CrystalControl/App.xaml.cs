/*
 * Starts the application, first making sure only one windowed copy runs: copies with the same
 * process name and no window are ended, and if another copy has a window it is brought to the
 * front and this start is cancelled. It then creates the machine-wide data folder and, when the
 * saved settings ask for it, migrates user settings from the newest earlier version. After that it
 * attaches a trace listener that writes to a log file there, creates the firmware and software
 * folders and shows the main window. The three static paths stay null until this handler sets
 * them.
 */
using System.Windows.Threading;
using GarvoNia.Common.Util;

namespace GarvoNia.CrystalControl {
    using System;
    using System.IO;
    using System.Linq;
    using System.Configuration;
    using System.Diagnostics;
    using System.Windows;

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application {

        /// <summary>
        /// Set at startup to the common application data folder plus two subfolders, ending in a
        /// backslash so file names can be appended directly.
        /// </summary>
        internal static string AppDataPath;
        internal static string FirmwarePath;
        internal static string SoftwarePath;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            #region kill other process. Stop program from starting twice (because of update)______

            Process thisProc = Process.GetCurrentProcess();

            // Processes are matched only by process name, so every running copy of the same
            // executable name, including this one, is in the list.
            Process[] otherProcs =
                Process.GetProcessesByName(thisProc.ProcessName);

            bool continueStartup = true;

            try
            {
                if (otherProcs.Length > 1)
                {
                    for (int i = 0; i < otherProcs.Count(); i++)
                    {
                        // A same-named process without a live main window is killed and given up
                        // to 5000 ms to exit; errors from Kill or WaitForExit are ignored so
                        // startup goes on.
                        if ((otherProcs[i].Id != thisProc.Id) && !Common.Win32.IsWindow(otherProcs[i].MainWindowHandle))
                        {
                            try
                            {
                                otherProcs[i].Kill();
                                otherProcs[i].WaitForExit(5000);
                            }
                            catch { }
                        }

                    }
                    // The list is read again so the next check sees only processes that outlived
                    // the kill step.
                    otherProcs = Process.GetProcessesByName(thisProc.ProcessName);
                }
            }
            catch { }

            if (otherProcs.Length > 1)
            {
                for (int i = 0; i < otherProcs.Count(); i++)
                {
                    // One other copy that still has a window is enough to bring it forward and
                    // cancel this start.
                    if ((otherProcs[i].Id != thisProc.Id) && Common.Win32.IsWindow(otherProcs[i].MainWindowHandle))
                    {
                        Common.Win32.SetForegroundWindow(otherProcs[i].MainWindowHandle);
                        continueStartup = false;
                    }

                }
            }

            if (!continueStartup)
            {
                // The return is needed because Shutdown does not end this handler; without it the
                // rest of startup would still run.
                Current.Shutdown();
                return;
            }
            #endregion

            try {
                System.Windows.Forms.Application.EnableVisualStyles();

                AppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                    + "\\GarvoNia\\CrystalControl\\";
                if (!Directory.Exists(AppDataPath))
                    Directory.CreateDirectory(AppDataPath);

                try
                {
                    if (GarvoNia.CrystalControl.Properties.Settings.Default.CallUpgrade)
                    {
                        // This is need for app upgrade. This function copies the file of the latest user configuration file.
                        CopyNewestUserSettingsFile();

                        GarvoNia.CrystalControl.Properties.Settings.Default.Upgrade();
                        // Clearing and saving the flag after Upgrade keeps the migration from
                        // running again on later starts that read the same saved settings.
                        GarvoNia.CrystalControl.Properties.Settings.Default.CallUpgrade = false;
                        GarvoNia.CrystalControl.Properties.Settings.Default.Save();
                    }

                    // create log file
                    string logFilePath = AppDataPath + "CrystalControl.log";
                    // A missing log file is created empty and its writer closed at once, leaving
                    // the file free for the listener.
                    if (!File.Exists(logFilePath))
                        File.CreateText(logFilePath).Close();
                    CrystalTextWriterTraceListener logFile = new CrystalTextWriterTraceListener(logFilePath, "CrystalControlLogging");
                    logFile.TraceOutputOptions = TraceOptions.DateTime;
                    // AutoFlush sends each trace entry to the file immediately, so entries are not
                    // lost if the process ends abruptly.
                    Trace.AutoFlush = true;
                    Trace.Listeners.Add(logFile);
                    Trace.TraceError("CrystalControl - Start");
                }
                catch (Exception ex) { Trace.TraceError(ex.Message); }

                FirmwarePath = AppDataPath + "Firmware\\";
                if (!Directory.Exists(FirmwarePath))
                    Directory.CreateDirectory(FirmwarePath);
                SoftwarePath = AppDataPath + "Software\\";
                if (!Directory.Exists(SoftwarePath))
                    Directory.CreateDirectory(SoftwarePath);

                MainWindow mainWin = new MainWindow();
                mainWin.Show();
            }
            catch (Exception ex) {
                MessageBox.Show(ex.Message);
            }
        }

        // This function copies the file of the latest user configuration file to CrystalControl.
        private static void CopyNewestUserSettingsFile()
        {
            // Every failure in this method is swallowed, so startup continues and Upgrade runs
            // with whatever files exist.
            try
            {
                var myConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);

                // The user config path ends in an exe folder, then a version folder, then
                // user.config, so the last directory segment is the running version and two levels
                // up holds the exe folders.
                string currentConfigPath = Path.GetDirectoryName(myConfig.FilePath);
                string currentVersion = currentConfigPath.Split(Path.DirectorySeparatorChar).Last();

                currentConfigPath += "\\..";
                currentConfigPath = Path.GetFullPath(currentConfigPath);

                // List all folders under this path.  We do this because we may not know the specific version number.
                string configRootPath = Path.GetFullPath(currentConfigPath + "\\..");
                var versionFolders = Directory.EnumerateDirectories(configRootPath, "CrystalControl.*exe*").ToList();

                // Both stay null when no earlier version folder is found, and then nothing is
                // copied.
                string previousVersion = null;
                string previousVersionPath = null;

                versionFolders.ForEach(hf =>
                {
                    var versions = Directory.EnumerateDirectories(hf).ToList();

                    versions.ForEach(vf =>
                    {
                        try
                        {
                            string configVersion = vf.Split(Path.DirectorySeparatorChar).Last();
                            
                            // A folder is taken only if it is not the current version and its
                            // version is higher than the one taken so far. Versions compare by
                            // number, so "10.0" is above "9.0"; a name that is no version throws
                            // and is skipped.
                            if (String.CompareOrdinal(currentVersion, configVersion) != 0
                                && new Version(configVersion) > new Version(previousVersion ?? "0.0"))
                            {
                                previousVersion = configVersion;
                                previousVersionPath = vf;
                            }
                        }
                        catch (Exception ex){}
                    });
                });

                // Rewrite the previous config file to the current config file
                if (!String.IsNullOrWhiteSpace(previousVersionPath))
                {
                    var srcConfigFilePath = previousVersionPath + "\\user.config";
                    // The copy goes under the current exe folder in a folder named after the
                    // chosen earlier version, where the settings Upgrade call looks for an older
                    // user.config.
                    var destConfigFilePath = currentConfigPath + "\\" + previousVersion + "\\user.config";

                    try
                    {
                        // target user config file does not (but usually will) exist 
                        if (srcConfigFilePath != destConfigFilePath)
                            Directory.CreateDirectory(Path.GetDirectoryName(destConfigFilePath));

                        // All lines are read into memory before the destination is opened, so if
                        // both paths are the same, the truncation by CreateText cannot lose the
                        // contents.
                        var srcConfigFileContents = File.ReadLines(srcConfigFilePath).ToList();

                        // This is needed for the application namespace change; otherwise, the user settings won't be upgraded.  
                        using (System.IO.StreamWriter streamDest = File.CreateText(destConfigFilePath))
                            srcConfigFileContents.ForEach(line =>
                            {
                                // Each line has the earlier settings class name replaced with the
                                // current one; all other text is copied unchanged.
                                streamDest.WriteLine(line.Replace("GarvoNia.sytaZo.Properties.Settings", "GarvoNia.CrystalControl.Properties.Settings"));
                            });
                    }
                    catch (Exception ex){}
                }
            }
            catch (Exception ex) {}
        }
    }
}
