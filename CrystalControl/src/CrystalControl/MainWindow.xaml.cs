/*
 * Runs the main WPF window that finds gauge chassis, connects one, and switches the central panel
 * between the gauge picker, the compatible plugin editors and a firmware update control. The
 * constructor restores the saved window placement, starts plugin loading and the firmware scan,
 * creates the chassis manager and begins a background scan. After that, routed command handlers
 * move the window between the AppMode states and show or hide the toolbar buttons to match. The
 * connected chassis is held in _chassis, which is null while none is connected; most CanExecute
 * handlers read it, so code that changes it calls CommandManager.InvalidateRequerySuggested.
 * Chassis and scan events are re-dispatched to the UI thread before they touch controls.
 */
namespace GarvoNia.CrystalControl
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Automation.Provider;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Threading;

    using GarvoNia.Chassis;
    using GarvoNia.Chassis.Common;
    using GarvoNia.Chassis.Common.Util;
    using GarvoNia.Common;
    using GarvoNia.Common.Util;
    using GarvoNia.sytaZo;
    using GarvoNia.sytaZo.Plugin;

    using Forms = System.Windows.Forms;

    /// <summary>
    /// MainWindow class.
    /// </summary>
    public partial class MainWindow : Window, Forms.IWin32Window
    {
        #region Constants

        /// <summary>
        /// The IDM_ABOUT constant.
        /// </summary>
        private const int IDM_ABOUT = 1000;

        /// <summary>
        /// The IDM_GEN_UNLOCK_CODE constant.
        /// </summary>
        private const int IDM_GEN_UNLOCK_CODE = 1001;

        /// <summary>
        /// The WM_SYSCOMMAND constant.
        /// </summary>
        private const uint WM_SYSCOMMAND = 0x112;

        /// <summary>
        /// The WM_INITMENUPOPUP constant.
        /// </summary>
        private const uint WM_INITMENUPOPUP = 0x117;

        /// <summary>
        /// The MF_SEPARATOR constant.
        /// </summary>
        private const uint MF_SEPARATOR = 0x800;

        /// <summary>
        /// The MF_BYCOMMAND constant.
        /// </summary>
        private const uint MF_BYCOMMAND = 0x0;

        /// <summary>
        /// The MF_BYPOSITION constant.
        /// </summary>
        private const uint MF_BYPOSITION = 0x400;

        /// <summary>
        /// The MF_STRING constant.
        /// </summary>
        private const uint MF_STRING = 0x0;

        /// <summary>
        /// The MF_ENABLED constant.
        /// </summary>
        private const uint MF_ENABLED = 0x0;

        /// <summary>
        /// The MF_DISABLED constant.
        /// </summary>
        private const uint MF_DISABLED = 0x2;
        #endregion Constants

        #region Fields

        /// <summary>
        /// The _chassis field.
        /// </summary>
        private GarvoNia.Chassis.ChassisBase _chassis;

        /// <summary>
        /// The chassis manager field.
        /// </summary>
        internal global::GarvoNia.Chassis.Common.ChassisManager _chassisManager;

        /// <summary>
        /// The app mode field.
        /// </summary>
        private AppMode _appMode = AppMode.Initializing;

        /// <summary>
        /// The firmware manager field.
        /// </summary>
        internal global::GarvoNia.Chassis.Common.Util.FirmwareManager FirmwareManager;

        /// <summary>
        /// The plugin manager field.
        /// </summary>
        private PluginManager _pluginManager = new PluginManager();

        /// <summary>
        /// The _select gauges field.
        /// </summary>
        private SelectGauges _selectGauges;

        /// <summary>
        /// The _save window settings timer field.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _saveWindowSettingsTimer;
        
        /// <summary>
        /// The _check for updates timer field.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _checkForUpdatesTimer;

        /// <summary>
        /// The _check for updates executing field.
        /// </summary>
        private bool _checkForUpdatesExecuting = false;

        /// <summary>
        /// The _auto check for updates complete field.
        /// </summary>
        private bool _autoCheckForUpdatesComplete = false;

        /// <summary>
        /// The _check for updates window field.
        /// </summary>
        private CheckForUpdatesWindow _checkForUpdatesWindow = null;

        #endregion Fields

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class.
        /// </summary>
        public MainWindow()
        {
            // Loads the XAML first, so the named elements and the MinWidth and MinHeight values
            // used by the steps below exist.
            this.InitializeComponent();

            // Zero out the unfinished setting for updates declined.
            Properties.Settings.Default.UpdatesDeclined = new System.Collections.Specialized.StringCollection();

            // Set up timers
            _saveWindowSettingsTimer = new DispatcherTimer();
            // The save timer works as a debounce: the location and size handlers stop and restart
            // it on every change, so settings are written once the window has stayed still for 500
            // ms.
            _saveWindowSettingsTimer.Interval = TimeSpan.FromMilliseconds(500);
            _saveWindowSettingsTimer.Tick += new EventHandler(_saveWindowSettingsTimer_Tick);
            _checkForUpdatesTimer = new DispatcherTimer();
            // The update timer waits 15 seconds after a connection before the automatic update
            // check runs; its Tick handler stops the timer, so each Start gives at most one check.
            _checkForUpdatesTimer.Interval = TimeSpan.FromSeconds(15);
            _checkForUpdatesTimer.Tick += new EventHandler(_checkForUpdatesTimer_Tick);
            // Keeps the update timer in step with the AutoCheckForUpdates setting when that
            // setting changes while the window is open.
            Properties.Settings.Default.PropertyChanged += new PropertyChangedEventHandler(ApplicationSettings_PropertyChanged);

            // A stored width of 0 is taken to mean that no size was ever saved, so the minimum
            // size is written to the settings and applied to the window.
            if (Properties.Settings.Default.Size.Width == 0)
            {
                Properties.Settings.Default.Size = new System.Windows.Size(this.MinWidth, this.MinHeight);
                this.Width = this.MinWidth;
                this.Height = this.MinHeight;
            }

            // Check both the top left corner and the
            // bottom right corner before setting the window start location manually.
            if (Properties.Settings.Default.Location.X == -1)
            {
                // The app has not been run before.
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                // On first run the window is centred at its minimum size, and no saved bounds are
                // read.
                this.Width = this.MinWidth;
                this.Height = this.MinHeight;
            }
            else
            {
                // The startup location is manual, but the saved bounds are applied only if both
                // the top-left and the bottom-right corner fall inside a screen's working area;
                // otherwise this code does not set Top, Left, Width or Height.
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                bool topLeftValid = false;

                // A saved X or Y of exactly 0 skips the screen test, so topLeftValid stays false.
                // For example, a window saved at (0, 120) is not restored to that spot.
                if (Properties.Settings.Default.Location.X != 0 && Properties.Settings.Default.Location.Y != 0)
                {
                    var topLeft = new Point(Properties.Settings.Default.Location.X, Properties.Settings.Default.Location.Y);
                    // Forms.Screen works in integer screen coordinates, so the WPF double values
                    // are truncated before Contains is called.
                    foreach (Forms.Screen screen in Forms.Screen.AllScreens)
                    {
                        if (screen.WorkingArea.Contains((int)topLeft.X, (int)topLeft.Y))
                        {
                            topLeftValid = true;
                            break;
                        }
                    }
                }

                // The two corners may lie on different screens; each one only has to be inside
                // some working area.
                bool bottomRightValid = false;

                if (topLeftValid)
                {
                    // The bottom-right corner is the saved location plus the saved size. For
                    // example, location (100, 80) with size 800 x 600 gives (900, 680), and that
                    // point must lie in a working area.
                    var bottomRight = new Point(
                        Properties.Settings.Default.Location.X + Properties.Settings.Default.Size.Width,
                        Properties.Settings.Default.Location.Y + Properties.Settings.Default.Size.Height);

                    foreach (Forms.Screen screen in Forms.Screen.AllScreens)
                    {
                        if (screen.WorkingArea.Contains((int)bottomRight.X, (int)bottomRight.Y))
                        {
                            bottomRightValid = true;
                            break;
                        }
                    }

                    // All four bounds are restored together, so a window is never placed at its
                    // saved spot with a size that runs off screen.
                    if (bottomRightValid)
                    {
                        this.Top = Properties.Settings.Default.Location.Y;
                        this.Left = Properties.Settings.Default.Location.X;
                        this.Width = Properties.Settings.Default.Size.Width;
                        this.Height = Properties.Settings.Default.Size.Height;
                    }
                }
            }

            // Replaces the instance created by the field initializer, so the field initializer's
            // instance is never configured.
            this._pluginManager = new PluginManager();
            // Plugins are searched for in the folder that holds the running assembly.
            this._pluginManager.Folder = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // Loading is started asynchronously and is keyed by the plugin interface name passed
            // as a string.
            this._pluginManager.LoadAsync("GarvoNia.sytaZo.Plugin.IPluginWPF");
            this.FirmwareManager = new FirmwareManager();
            // AllowAllFirmwareUpdates is copied from the settings once here; this class does not
            // copy it again when the setting changes.
            this.FirmwareManager.AllowAllFirmwareUpdates = Properties.Settings.Default.AllowAllFirmwareUpdates;
            // The application's firmware folder is registered before StartScan, so the scan
            // includes it.
            this.FirmwareManager.Add(App.FirmwarePath);
            this.FirmwareManager.StartScan();

            // If this is the first time using the program use the default folder locations.
            if (!File.Exists(Properties.Settings.Default.sytaZoExcelTemplate))
            {
                // A capacity of 260 characters (MAX_PATH) is the buffer size that SHGetFolderPath
                // writes into.
                StringBuilder pszPath = new StringBuilder(260);
                // CSIDL_COMMON_DOCUMENTS is the shared documents folder for all users, not the
                // current user's Documents folder.
                Win32.SHGetFolderPath(IntPtr.Zero, Win32.SHGetFolder.CSIDL_COMMON_DOCUMENTS, IntPtr.Zero, 0, pszPath);

                // Check for new path
                string filename = pszPath.ToString() + "\\GarvoNia\\CrystalControl\\Templates\\sytaZoDataView.xlt";
                // The template under the CrystalControl\Templates folder is preferred. If it is
                // absent, the older path is stored without an existence check, so if that file is
                // also missing the whole lookup repeats on the next start.
                if (File.Exists(filename))
                {
                    Properties.Settings.Default.sytaZoExcelTemplate = filename;
                }
                else
                {
                    // Check for old path
                    Properties.Settings.Default.sytaZoExcelTemplate = pszPath.ToString() + "\\GarvoNia\\Templates\\sytaZoDataView.xlt";
                }

                // Writes the chosen template path to the user settings, so the lookup is skipped
                // on later starts once the file exists.
                Properties.Settings.Default.Save();
            }

            // Falls back first to Documents\GarvoNia\Data, then to Documents itself if that folder
            // is also absent.
            if (!Directory.Exists(Properties.Settings.Default.sytaZoExportFolder))
            {
                // SpecialFolder.Personal is the current user's Documents folder; the GarvoNia\Data
                // subfolder is tried first.
                Properties.Settings.Default.sytaZoExportFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\GarvoNia\\Data";
                if (!Directory.Exists(Properties.Settings.Default.sytaZoExportFolder))
                {
                    Properties.Settings.Default.sytaZoExportFolder = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                }

                // The fallback folder is saved so that later runs pass the Directory.Exists test
                // without repeating these steps.
                Properties.Settings.Default.Save();
            }

            // If creating or wiring the chassis manager throws, only the exception message is
            // traced and construction carries on.
            try
            {
                this._chassisManager = new ChassisManager();
                // The scan filter holds only the ChassissytaZo type, so scans report chassis of
                // that type.
                this._chassisManager.ScanFilter.Add(typeof(ChassissytaZo));
                // The scan and chassis handlers check the dispatcher themselves, because the
                // manager may raise these events from its scanning thread.
                this._chassisManager.ScanEvent += new ChassisManager.ScanStatusEventHandler(_chassisManager_ScanEvent);
                this._chassisManager.ChassisEvent += new ChassisManager.ChassisEventHandler(_chassisManager_ChassisEvent);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.Message);
            }

            // The gauge picker shares the chassis manager and raises ConnectChassisEvent when the
            // user picks a chassis; that event is the entry point to connecting.
            this._selectGauges = new SelectGauges(this._chassisManager);
            this._selectGauges.ConnectChassisEvent += new EventHandler<SelectGauges.ChassisConnectedEventArgs>(this.selectGauges_ConnectChassisEvent);
            // _chassis is still null here, so SwitchPluginPanel also looks for plugin buttons to
            // remove before it shows the picker.
            this.SwitchPluginPanel(this._selectGauges, null);
            // The mode leaves Initializing before the scan starts, so any scan or chassis event
            // that follows sees SelectGauges.
            this._appMode = AppMode.SelectGauges;
            // Begins the first background scan for gauges as the window opens.
            this._chassisManager.StartBackgroundScan();
        }

        /// <summary>
        /// GetSystemMenu method.
        /// </summary>
        /// <param name="hWnd">The hWnd parameter.</param>
        /// <param name="bRevert">The bRevert parameter.</param>
        /// <returns>System return value.</returns>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        /// <summary>
        /// InsertMenu method.
        /// </summary>
        /// <param name="hmenu">The hmenu parameter.</param>
        /// <param name="position">The position parameter.</param>
        /// <param name="flags">The flags parameter.</param>
        /// <param name="item_id">The item_id parameter.</param>
        /// <param name="item_text">The item_text parameter.</param>
        /// <returns>System return value.</returns>
        [System.Runtime.InteropServices.DllImport("user32", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        private static extern bool InsertMenu(
            IntPtr hmenu,
            int position,
            uint flags,
            uint item_id,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)] string item_text);

        /// <summary>
        /// Window modes: Initializing until the constructor finishes; SelectGauges while the picker
        /// is shown; ConfigChassis while plugin editors work on a connected chassis; FirmwareUpdate
        /// while the firmware panel is shown. Command availability and the update timer depend on
        /// this value.
        /// </summary>
        private enum AppMode
        {
            SelectGauges,
            ConfigChassis,
            FirmwareUpdate,
            Initializing
        }

        /// <summary>
        /// Gets Handle.
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                // Implements Forms.IWin32Window, so this WPF window can own WinForms dialogs. A
                // new helper is built on each call, and the value is IntPtr.Zero until the native
                // window has been created.
                return new WindowInteropHelper(this).Handle;
            }
        }

        private void ApplicationSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the AutoCheckForUpdates property is handled; other settings changes are ignored
            // here.
            switch (e.PropertyName)
            {
                case "AutoCheckForUpdates":
                    // The timer runs only while the setting is on and a chassis is being
                    // configured, the same rule that CommandSettings_Executed applies.
                    _checkForUpdatesTimer.IsEnabled =
                        Properties.Settings.Default.AutoCheckForUpdates &&
                        _appMode == AppMode.ConfigChassis;

                    break;
            }
        }

        private void _checkForUpdatesTimer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first, so the update check below runs at most once for each
            // Start.
            this._checkForUpdatesTimer.Stop();

            // _autoCheckForUpdatesComplete becomes true once any update check runs with a chassis
            // connected, and this class never sets it back to false. So after one such check,
            // later ticks do nothing for the rest of the run.
            if (!this._autoCheckForUpdatesComplete &&
                Properties.Settings.Default.AutoCheckForUpdates &&
                _appMode == AppMode.ConfigChassis &&
                CrystalControlCommands.CheckForUpdates.CanExecute(null, this))
            {
                // A non-null parameter (true) selects the background path in
                // CommandCheckForUpdates_Executed; there a dialog appears only if updates are
                // found.
                CrystalControlCommands.CheckForUpdates.Execute(true, this);
            }
        }

        private void _saveWindowSettingsTimer_Tick(object sender, EventArgs e)
        {
            // Saves Left and Top as the location and Width and Height as the size, the same values
            // the constructor reads and checks against the screens on the next start.
            Properties.Settings.Default.Location = new System.Windows.Point(this.Left, this.Top);
            Properties.Settings.Default.Size = new System.Windows.Size(this.Width, this.Height);
            Properties.Settings.Default.Save();

            // Stopping after the save makes the timer one-shot, so a burst of moves or resizes
            // leads to a single write.
            this._saveWindowSettingsTimer.Stop();
        }

        /// <summary>
        /// selectGauges_ConnectChassisEvent method.
        /// </summary>
        /// <param name="sender">The sender parameter.</param>
        /// <param name="e">The e parameter.</param>
        private void selectGauges_ConnectChassisEvent(object sender, SelectGauges.ChassisConnectedEventArgs e)
        {
            try
            {
                // The state is copied into a local variable so that the firmware version check can
                // force it to Bootstrap without changing the chassis.
                ChassisBase.ChassisState state = e.Chassis.State;

                // Any 4.x firmware with a minor version below 3 is refused for editing. The {1:D2}
                // format pads the minor number, so major 4 and minor 2 are shown as 4.02 in the
                // message before the chassis is sent down the firmware update path.
                if (e.Chassis.FirmwareVersionMajor == 4 && e.Chassis.FirmwareVersionMinor < 3)
                {
                    CrystalMessageBox.Show(string.Format("CrystalControl is not compatible with R08000{0}.{1:D2}.\n\nPlease update the chassis to the latest firmware", e.Chassis.FirmwareVersionMajor, e.Chassis.FirmwareVersionMinor), "CrystalControl", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    state = ChassisBase.ChassisState.Bootstrap;
                }

                switch (state)
                {
                    // A connected chassis goes through the ConnectChassis command, with the
                    // chassis as the parameter.
                    case ChassisBase.ChassisState.Connected:
                        CrystalControlCommands.ConnectChassis.Execute(e.Chassis, this);
                        break;
                    case ChassisBase.ChassisState.Bootstrap:
                        // For a chassis in Bootstrap state, _chassis is set directly and only
                        // ConnectionChanged is subscribed. The FirmwareUpdate command that follows
                        // requires a non-null _chassis.
                        this._chassis = e.Chassis;
                        this._chassis.ConnectionChanged += new ConnectionChangedEventHandler(this._chassis_ConnectionChanged);
                        CrystalControlCommands.FirmwareUpdate.Execute(e.Chassis, this);
                        break;
                    // A chassis already in use is ignored, and the picker stays shown.
                    case ChassisBase.ChassisState.InUse:
                        break;
                }
            }
            catch (NullReferenceException)
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// ConnectToChassis method.
        /// </summary>
        /// <param name="chassisBase">The chassisBase parameter.</param>
        private void ConnectToChassis(ChassisBase chassisBase)
        {
            // The exact-type test matches only ChassissytaZo itself, not types derived from it.
            if (chassisBase.GetType() == typeof(ChassissytaZo))
            {
                ((ChassissytaZo)chassisBase).MaxBaud = Properties.Settings.Default.sytaZoMaxBaud;
            }

            // If we are connecting to a different chassis then disconnect the old chassis and detach UI
            if (this._chassis != null && !this._chassis.Equals(chassisBase))
            {
                // The old chassis is unsubscribed before Disconnect, so the Disconnected
                // notification it raises does not re-enter _chassis_ConnectionChanged and reset
                // the UI.
                this._chassis.PropertyChanged -= new PropertyChangedEventHandler(this._chassis_PropertyChanged);
                this._chassis.ConnectionChanged -= new ConnectionChangedEventHandler(this._chassis_ConnectionChanged);
                this._chassis.Disconnect();
                this._chassis = null;
            }

            if (this._chassis == null)
            {
                this._chassis = chassisBase;
                // Commands whose CanExecute reads _chassis, such as Connect and Disconnect, are
                // re-queried as soon as the field changes.
                CommandManager.InvalidateRequerySuggested();

                // This is need to make sure the class is initialized in the background thread before assigning the command handlers.
                this._btnFindGauges.Dispatcher.Invoke(new System.Action(() => { Thread.Sleep(1); }), System.Windows.Threading.DispatcherPriority.Send);
                // Handlers are attached after the dispatcher round trip above and before Connect,
                // so the Connected notification reaches this window.
                this._chassis.PropertyChanged += new PropertyChangedEventHandler(_chassis_PropertyChanged);
                this._chassis.ConnectionChanged += new ConnectionChangedEventHandler(this._chassis_ConnectionChanged);
            }

            // On a failed connect, the subscriptions and the field are undone, commands are
            // re-queried, and a new background scan starts so the chassis can be found again.
            if (!this._chassis.Connect(true, true))
            {
                this._chassis.PropertyChanged -= new PropertyChangedEventHandler(this._chassis_PropertyChanged);
                this._chassis.ConnectionChanged -= new ConnectionChangedEventHandler(this._chassis_ConnectionChanged);
                this._chassis = null;
                CommandManager.InvalidateRequerySuggested();
                this._chassisManager.StartBackgroundScan();
            }
            else
            {
                // The Update Gauge button is bound to the connected chassis, so its bindings
                // reflect that chassis's properties.
                this._btnUpdateGauge.DataContext = this._chassis;

                // Sync chassis date/time before allowing user to modify gauge
                _chassis.SyncTime();

                if (this._chassis.GetType() == typeof(ChassissytaZo))
                {
                    ((ChassissytaZo)this._chassis).MonitorChassis = true;
                }

                // Each plugin that reports itself compatible is initialised with the chassis and
                // the firmware manager. It then gets a new button of the same runtime type and
                // style as the _cltPlugin template element, with its PluginInfoWPF in Tag for
                // _pluginChecked and SwitchPluginPanel to read.
                foreach (PluginInfoWPF plugin in this._pluginManager.Plugins)
                {
                    if (plugin.IPluginWPF.IsCompatible(this._chassis))
                    {
                        try
                        {
                            // If the plugin control does not implement ICrystalPluginUI, ui is
                            // null and the Init call throws NullReferenceException; the catch
                            // skips that plugin and no button is added for it.
                            ICrystalPluginUI ui = plugin.Control as ICrystalPluginUI;
                            ui.Init(this._chassis, this.FirmwareManager);

                            Control button = Activator.CreateInstance(this._cltPlugin.GetType()) as Control;
                            button.DataContext = plugin.IPluginWPF;
                            button.Style = this._cltPlugin.Style;
                            button.Tag = plugin;
                            button.Visibility = Visibility.Visible;
                            this._spPlugins.Children.Add(button);
                        }
                        catch (NullReferenceException)
                        {
                        }
                    }
                }

                // Set the focus to the sytaZo plugin
                if (this._spPlugins.Children.Count > 1)
                {
                    // The child at index 1 is selected through its UI Automation SelectionItem
                    // pattern, which selects it as a user click would, so its checked handling
                    // shows that plugin's panel.
                    AutomationPeer peer = UIElementAutomationPeer.CreatePeerForElement(this._spPlugins.Children[1]);
                    ISelectionItemProvider provider = peer.GetPattern(PatternInterface.SelectionItem) as ISelectionItemProvider;
                    provider.Select();
                }
            }
        }

        private void _chassis_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any chassis property change can alter HasChanges or State, which the Update,
            // Disconnect and Return commands test, so all command states are re-queried.
            CommandManager.InvalidateRequerySuggested();
        }
        
        /// <summary>
        /// _pluginChecked method.
        /// </summary>
        /// <param name="sender">The sender parameter.</param>
        /// <param name="e">The e parameter.</param>
        private void _pluginChecked(object sender, RoutedEventArgs e)
        {
            // Only buttons whose Tag holds a PluginInfoWPF switch the panel; other senders, and
            // buttons without a tag, are ignored.
            Control radioButton = sender as Control;

            if (radioButton != null && radioButton.Tag != null && radioButton.Tag is PluginInfoWPF)
            {
                PluginInfoWPF pluginInfo = radioButton.Tag as PluginInfoWPF;
                this.SwitchPluginPanel(pluginInfo.Control, null);
            }
        }

        /// <summary>
        /// _chassis_ConnectionChanged method.
        /// </summary>
        /// <param name="e">The e parameter.</param>
        private void _chassis_ConnectionChanged(ConnectionChangedEventArgs e)
        {
            // ConnectionChanged may be raised off the UI thread. Invoke is synchronous, so the
            // raising thread waits until the UI has handled the change.
            if (!this.Dispatcher.CheckAccess())
            {
                // CrossThread exception; 
                this.Dispatcher.Invoke(
                    DispatcherPriority.Normal,
                    new Action(
                    () =>
                    {
                        this._chassis_ConnectionChanged(e);
                    }));

                return;
            }

            CommandManager.InvalidateRequerySuggested();

            switch (e.Property)
            {
                // On connect, the 15-second timer is started only if automatic checks are enabled;
                // the Tick handler tests the mode and the setting again before it checks.
                case ConnectionState.Connected:
                    if (Properties.Settings.Default.AutoCheckForUpdates)
                    {
                        _checkForUpdatesTimer.Start();
                    }

                    break;
                case ConnectionState.Disconnected:
                    // On disconnect, the pending update check is cancelled, the toolbar returns to
                    // its find-gauges layout, the chassis is released with the picker shown, and a
                    // rescan is started.
                    this._checkForUpdatesTimer.Stop();
                    this._btnDisconnect.Visibility = Visibility.Hidden;
                    this._btnFindGauges.Visibility = Visibility.Visible;
                    this._btnFindGauges.Focus();
                    this._btnReturn.Visibility = Visibility.Hidden;
                    this._btnUpdateGauge.Visibility = Visibility.Hidden;
                    this._appMode = AppMode.SelectGauges;
                    this.DisconnectChassis(this._selectGauges);
                    CrystalControlCommands.FindGauges.Execute(null, this);
                    break;
            }
        }

        /// <summary>
        /// _chassis_PropertyChanged method.
        /// </summary>
        /// <param name="e">The e parameter.</param>
        private void _chassis_PropertyChanged(LANMEREX_PropChangedEventArgs e)
        {
            // The method is not being used.
        }

        /// <summary>
        /// _chassisManager_ChassisEvent method.
        /// </summary>
        /// <param name="sender">The sender parameter.</param>
        /// <param name="e">The e parameter.</param>
        private void _chassisManager_ChassisEvent(object sender, ChassisManager.ChassisEventArgs e)
        {
            // Chassis events come from the scan thread; the buttons are changed on the UI thread.
            if (!this.Dispatcher.CheckAccess())
            {
                // BeginInvoke queues the call without blocking the scan thread, unlike the
                // synchronous Invoke used for connection changes.
                this.Dispatcher.BeginInvoke(new ChassisManager.ChassisEventHandler(this._chassisManager_ChassisEvent), new object[] { sender, e });
                return;
            }

            switch (e.Event)
            {
                case ChassisManager.ChassisEventArgs.ChassisEvent.EventOut:
                    // Only EventOut events for the currently connected chassis are handled; events
                    // for other chassis, or while no chassis is connected, change nothing.
                    if (this._chassis != null && e.Chassis.Equals(this._chassis))
                    {
                        this._btnDisconnect.Visibility = Visibility.Hidden;
                        this._btnReturn.Visibility = Visibility.Hidden;
                        this._btnUpdateGauge.Visibility = Visibility.Hidden;
                        this._btnFindGauges.Visibility = Visibility.Visible;
                        this._btnFindGauges.Focus();

                        // When the chassis was in use (mid firmware update) the user is warned
                        // that the update was interrupted, and a connected chassis is released
                        // silently. Any other state resets the buttons but keeps _chassis and the
                        // current mode.
                        switch (this._chassis.State)
                        {
                            case ChassisBase.ChassisState.InUse:
                                this._appMode = AppMode.SelectGauges;
                                this.DisconnectChassis(this._selectGauges);
                                CrystalMessageBox.Show(Properties.Resources.FirmwareUpdateInterrupted, Properties.Resources.WarningTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                                break;
                            case ChassisBase.ChassisState.Connected:
                                this._appMode = AppMode.SelectGauges;
                                this.DisconnectChassis(this._selectGauges);
                                break;
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// _chassisManager_ScanEvent method.
        /// </summary>
        /// <param name="sender">The sender parameter.</param>
        /// <param name="e">The e parameter.</param>
        private void _chassisManager_ScanEvent(object sender, ChassisManager.ScanStatusEventArgs e)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                // CrossThread exception; 
                this.Dispatcher.BeginInvoke(new ChassisManagerScanEvent(this._chassisManager_ScanEvent), new object[] { sender, e });
                return;
            }

            // Both Initialized and Complete re-query commands, so that Find Gauges, whose
            // CanExecute tests IsScanning, is disabled while a scan runs and enabled when it ends.
            switch (e.Status)
            {
                case ChassisManager.ScanStatus.Initialized:
                    CommandManager.InvalidateRequerySuggested();
                    break;
                case ChassisManager.ScanStatus.Complete:
                    CommandManager.InvalidateRequerySuggested();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// _toolsMenu_StateChanged method.
        /// </summary>
        /// <param name="sender">The sender parameter.</param>
        /// <param name="e">The e parameter.</param>
        private void _toolsMenu_StateChanged(object sender, RoutedEventArgs e)
        {
            // Keeps the toggle state of the tools button equal to whether its context menu is
            // open.
            this._btnTools.IsChecked = this._btnTools.ContextMenu.IsOpen;
        }

        /// <summary>
        /// Window_Closing method.
        /// </summary>
        /// <param name="sender">The sender parameter.</param>
        /// <param name="e">The e parameter.</param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (this._chassis != null)
                {
                    // While the chassis is in use, the close is cancelled with no prompt, so a
                    // firmware write cannot be cut off by closing the window.
                    if (this._chassis.State == ChassisBase.ChassisState.InUse)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // When firmware changes are pending, the user chooses: Yes writes the gauge
                    // and keeps the window open while the write runs in the background; No
                    // disconnects and lets the window close; Cancel keeps the window open. In
                    // Bootstrap state the prompt uses the corrupt-firmware warning text.
                    if (this._chassis.HasFirmwareUpdateChanges())
                    {
                        Forms.DialogResult ret = Forms.DialogResult.No;
                        if (this._chassis.State == ChassisBase.ChassisState.Bootstrap)
                        {
                            ret = CrystalMessageBox.Show(Properties.Resources.FirmwareCorruptCloseWarning, Properties.Resources.WarningTitle, System.Windows.Forms.MessageBoxButtons.YesNoCancel, System.Windows.Forms.MessageBoxIcon.Question);
                        }
                        else
                        {
                            ret = CrystalMessageBox.Show(Properties.Resources.GaugeChangesCloseWarning, Properties.Resources.WarningTitle, System.Windows.Forms.MessageBoxButtons.YesNoCancel, System.Windows.Forms.MessageBoxIcon.Question);
                        }

                        if (Forms.DialogResult.Yes == ret)
                        {
                            CrystalControlCommands.UpdateGauge.Execute(null, this);
                            e.Cancel = true;
                        }
                        else
                        {
                            if (Forms.DialogResult.No == ret)
                            {
                                CrystalControlCommands.DisconnectChassis.Execute(null, this);
                            }
                            else
                            {
                                if (Forms.DialogResult.Cancel == ret)
                                {
                                    e.Cancel = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no firmware changes pending, closing takes the same path as
                        // Disconnect: a false result (cancelled, or changes still unsaved) keeps
                        // the window open, and a null result is treated as success.
                        var ret = this.DisconnectChassisWithUI(Properties.Resources.GaugeChangesCloseWarning);
                        if (!(ret ?? true))
                        {
                            e.Cancel = true;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// DisconnectChassis method.
        /// </summary>
        /// <param name="newControl">The newControl parameter.</param>
        private void DisconnectChassis(UserControl newControl)
        {
            // Does nothing when no chassis is connected, so repeated calls are harmless.
            if (this._chassis != null)
            {
                // The field is cleared before Disconnect, so command checks and SwitchPluginPanel
                // below see no connected chassis while the old one shuts down.
                GarvoNia.Chassis.ChassisBase chassis = this._chassis;
                this._chassis = null;
                CommandManager.InvalidateRequerySuggested();
                // Handlers are removed before Disconnect, so the chassis's own disconnect
                // notification does not run _chassis_ConnectionChanged a second time.
                chassis.PropertyChanged -= new PropertyChangedEventHandler(this._chassis_PropertyChanged);
                chassis.ConnectionChanged -= new ConnectionChangedEventHandler(this._chassis_ConnectionChanged);
                // Cancels any pending automatic update check, which applies only to a connected
                // chassis.
                this._checkForUpdatesTimer.Stop();

                if (chassis.GetType() == typeof(ChassissytaZo))
                {
                    ((ChassissytaZo)chassis).MonitorChassis = false;
                }

                // Disconnect runs after monitoring is turned off.
                chassis.Disconnect();

                // When newControl is null, the chassis is released but the central panel and the
                // plugin buttons are left as they are.
                if (newControl != null)
                {
                    this.SwitchPluginPanel(newControl, chassis);
                }
            }
        }

        /// <summary>
        /// DisconnectChassisWithUI method.
        /// </summary>
        /// <param name="strWarning">The strWarning parameter.</param>
        /// <returns>System return value.</returns>
        private bool? DisconnectChassisWithUI(string strWarning)
        {
            // Returns true only when the chassis was disconnected. It returns false when there is
            // no chassis, when the user cancels, or when changes remain after an update.
            var result = false;
            if (this._chassis != null)
            {
                Forms.DialogResult ret = Forms.DialogResult.No;

                // When firmware changes are pending, no prompt is shown: ret stays No, so the No
                // branch below disconnects and discards them.
                if (this._chassis.HasFirmwareUpdateChanges())
                {
                    result = false;
                }
                else if (this._chassis.HasChanges)
                {
                    // A prompt appears only for unsaved settings. With no changes, ret stays No,
                    // and the chassis is disconnected without asking.
                    ret = CrystalMessageBox.Show(strWarning, Properties.Resources.WarningTitle, System.Windows.Forms.MessageBoxButtons.YesNoCancel, System.Windows.Forms.MessageBoxIcon.Question);
                }

                if (Forms.DialogResult.Yes == ret)
                {
                    // Yes writes the settings at once (see CommandUpdateGauge_Executed), so
                    // HasChanges can be tested straight after.
                    CrystalControlCommands.UpdateGauge.Execute(this, this);
                }
                else
                {
                    result = false;
                }

                // The chassis is disconnected either after a successful write (Yes and no changes
                // left) or on No. Cancel, or a write that leaves changes, keeps it connected.
                // After disconnecting, the picker is shown and a rescan starts.
                if ((Forms.DialogResult.Yes == ret && !this._chassis.HasChanges) || (Forms.DialogResult.No == ret))
                {
                    this._appMode = AppMode.SelectGauges;
                    this.DisconnectChassis(this._selectGauges);
                    CrystalControlCommands.FindGauges.Execute(null, this);
                    result = true;
                }
                else
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// SwitchPluginPanel method.
        /// </summary>
        /// <param name="control">The control parameter.</param>
        /// <param name="chassis">The chassis parameter.</param>
        private void SwitchPluginPanel(UserControl control, ChassisBase chassis)
        {
            // Plugin buttons are torn down only when no chassis is connected. Each one's
            // ICrystalPluginUI is Deinit'ed and the button removed; untagged children stay in the
            // panel.
            if (this._chassis == null)
            {
                // ToList takes a copy of the children, so removing them inside the loop does not
                // change the collection being iterated.
                var children = this._spPlugins.Children.OfType<Control>().Where(a => a.Tag != null).ToList();
                foreach (Control plugin in children)
                {
                    if (plugin.Tag is PluginInfoWPF && ((PluginInfoWPF)plugin.Tag).Control is ICrystalPluginUI)
                    {
                        ((ICrystalPluginUI)((PluginInfoWPF)plugin.Tag).Control).Deinit();
                    }

                    this._spPlugins.Children.Remove(plugin);
                }
            }

            // The central panel holds exactly one control at a time.
            this._pluginPanel.Children.Clear();
            this._pluginPanel.Children.Add(control);
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// _btnTools_Checked method.
        /// </summary>
        /// <param name="sender">The sender parameter.</param>
        /// <param name="e">The e parameter.</param>
        private void _btnTools_Checked(object sender, RoutedEventArgs e)
        {
            // A null IsChecked counts as checked. The menu is opened below the button only if it
            // is not already open, so the open and check handlers do not loop.
            if (this._btnTools.IsChecked ?? true)
            {
                if (!this._btnTools.ContextMenu.IsOpen)
                {
                    this._btnTools.ContextMenu.Placement = PlacementMode.Bottom;
                    this._btnTools.ContextMenu.PlacementTarget = this._btnTools;
                    this._btnTools.ContextMenu.IsOpen = true;
                }
            }
            else
            {
                // Unchecking the button closes the menu; ToolsMenu_Closed then writes back the
                // same unchecked state.
                this._btnTools.ContextMenu.IsOpen = false;
            }
        }

        /// <summary>
        /// ToolsMenu_Opened method.
        /// </summary>
        /// <param name="sender">The sender parameter.</param>
        /// <param name="e">The e parameter.</param>
        private void ToolsMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Syncs the button's check state when the menu opens by a means other than the button.
            this._btnTools.IsChecked = this._btnTools.ContextMenu.IsOpen;
        }

        /// <summary>
        /// ToolsMenu_Closed method.
        /// </summary>
        /// <param name="sender">The sender parameter.</param>
        /// <param name="e">The e parameter.</param>
        private void ToolsMenu_Closed(object sender, RoutedEventArgs e)
        {
            // Clears the check when the menu closes because focus moved away or an item was
            // picked.
            this._btnTools.IsChecked = this._btnTools.ContextMenu.IsOpen;
        }

        /// <summary>
        /// CommandSettings_Executed method.
        /// </summary>
        /// <param name="sender">The sender parameter.</param>
        /// <param name="e">The e parameter.</param>
        private void CommandSettings_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The timer is paused while the modal settings dialog is open, so no update check
            // fires over it.
            this._checkForUpdatesTimer.IsEnabled = false;

            SettingsWindow dlg = new SettingsWindow();
            dlg.Owner = this;
            dlg.ShowDialog();

            // Re-enabled by the same rule as ApplicationSettings_PropertyChanged, which restarts
            // the full 15-second wait.
            this._checkForUpdatesTimer.IsEnabled = Properties.Settings.Default.AutoCheckForUpdates && _appMode == AppMode.ConfigChassis;
        }

        /// <summary>
        /// CommandFirmwareUpdate_Executed method.
        /// </summary>
        /// <param name="sender">The sender parameter.</param>
        /// <param name="e">The e parameter.</param>
        private void CommandFirmwareUpdate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (null == this._chassis)
            {
                // Without a chassis, a message is shown, formatted with the names of the Select
                // Gauge and Firmware Update commands.
                CrystalMessageBox.Show(string.Format(GarvoNia.CrystalControl.Properties.Resources.ConnectBeforeSelectingFormat, GarvoNia.CrystalControl.Properties.Resources.CmdSelectGauge, GarvoNia.CrystalControl.Properties.Resources.CmdFirmwareUpdate));
                return;
            }

            // Does nothing if the firmware panel is already shown.
            if (AppMode.FirmwareUpdate != this._appMode)
            {
                // A chassis in Bootstrap state goes straight to the firmware panel with no prompt.
                // Return is hidden, so the only ways out are Update or Disconnect.
                if (this._chassis.State == ChassisBase.ChassisState.Bootstrap)
                {
                    this._btnDisconnect.Visibility = Visibility.Visible;
                    this._btnReturn.Visibility = Visibility.Hidden;
                    this._btnUpdateGauge.Visibility = Visibility.Visible;
                    this._btnUpdateGauge.Focus();
                    this._btnFindGauges.Visibility = Visibility.Hidden;
                    this.SwitchPluginPanel(new sytaZoFirmwareUpdateControl((ChassissytaZo)this._chassis), this._chassis);

                    if (this._chassis is ChassissytaZo)
                    {
                        ((ChassissytaZo)this._chassis).MonitorChassis = false;
                    }

                    this._appMode = AppMode.FirmwareUpdate;
                }
                else if (this._chassis.State != ChassisBase.ChassisState.InUse)
                {
                    Forms.DialogResult ret = Forms.DialogResult.No;
                    // The prompt appears only with unsaved edits. With none, ret stays No and
                    // ClearChanges is a no-op.
                    if (this._chassis.HasChanges) 
                    {
                        ret = CrystalMessageBox.Show(Properties.Resources.GaugeChangesFirmwareWarning, Properties.Resources.WarningTitle, System.Windows.Forms.MessageBoxButtons.YesNoCancel, System.Windows.Forms.MessageBoxIcon.Question);
                    }

                    // Yes writes the settings, and No discards them with ClearChanges. Cancel
                    // leaves HasChanges true, so the check below keeps the current panel.
                    if (Forms.DialogResult.Yes == ret)
                    {
                        CrystalControlCommands.UpdateGauge.Execute(null, this);
                    }
                    else if (Forms.DialogResult.No == ret)
                    {
                        this._chassis.ClearChanges();
                    }

                    // Firmware mode is entered only for a ChassissytaZo chassis with no unsaved
                    // settings left; the tagged plugin buttons are then hidden so the user cannot
                    // switch panels during the update.
                    if (!this._chassis.HasChanges && this._chassis is ChassissytaZo)
                    {
                        foreach (UIElement element in this._spPlugins.Children)
                        {
                            if (element is Control && ((Control)element).Tag != null)
                            {
                                element.Visibility = Visibility.Hidden;
                            }
                        }

                        // In firmware mode from a working chassis, Return is shown in place of
                        // Disconnect, so the user can go back to configuring.
                        this._btnDisconnect.Visibility = Visibility.Hidden;
                        this._btnReturn.Visibility = Visibility.Visible;
                        this._btnReturn.Focus();

                        this.SwitchPluginPanel(new sytaZoFirmwareUpdateControl((ChassissytaZo)this._chassis), this._chassis);

                        if (this._chassis is ChassissytaZo)
                        {
                            ((ChassissytaZo)this._chassis).MonitorChassis = false;
                        }

                        this._appMode = AppMode.FirmwareUpdate;
                    }
                }
            }
        }

        /// <summary>
        /// CommandCheckForUpdates_CanExecute method.
        /// </summary>
        /// <param name="sender">The sender parameter.</param>
        /// <param name="e">The e parameter.</param>
        private void CommandCheckForUpdates_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The flag blocks a second check while one is running, whether it is shown as a dialog
            // or running in the background.
            e.CanExecute = !this._checkForUpdatesExecuting;
        }

        /// <summary>
        /// CommandCheckForUpdates_Executed method.
        /// </summary>
        /// <param name="sender">The sender parameter.</param>
        /// <param name="e">The e parameter.</param>
        private void CommandCheckForUpdates_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this._checkForUpdatesExecuting = true;

            if (this._chassis != null)
            {
                // The automatic check counts as done only when a chassis is connected; a manual
                // check with no chassis still lets the automatic one run after a later connection.
                this._autoCheckForUpdatesComplete = true;
            }

            try
            {
                // Cancels any pending automatic check, so a manual and an automatic check never
                // overlap.
                this._checkForUpdatesTimer.Stop();
                this._checkForUpdatesWindow = new CheckForUpdatesWindow(this.FirmwareManager);
                this._checkForUpdatesWindow.Chassis = this._chassis;
                this._checkForUpdatesWindow.Owner = this;

                // A null parameter means a user-started check: the declined-updates list is
                // cleared and the window is shown modally. The flags are reset once the dialog
                // closes.
                if (e.Parameter == null)
                {
                    if (Properties.Settings.Default.UpdatesDeclined != null)
                    {
                        Properties.Settings.Default.UpdatesDeclined.Clear();
                    }

                    this._checkForUpdatesWindow.ShowDialog();
                    this._checkForUpdatesWindow = null;
                    this._checkForUpdatesExecuting = false;
                }
                else
                {
                    // A non-null parameter, such as the true passed by the timer, runs the check
                    // in the background; the completion handler shows the window only if updates
                    // are available.
                    this._checkForUpdatesWindow.CheckForUpdatesComplete += new EventHandler(this.checkForUpdatesWindow_CheckForUpdatesComplete);
                    this._checkForUpdatesWindow.CheckForUpdatesAsync();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// checkForUpdatesWindow_CheckForUpdatesComplete method.
        /// </summary>
        /// <param name="sender">The sender parameter.</param>
        /// <param name="e">The e parameter.</param>
        private void checkForUpdatesWindow_CheckForUpdatesComplete(object sender, EventArgs e)
        {
            // Completion may be raised off the UI thread; the handler re-enters itself through a
            // synchronous Invoke before it shows any dialog.
            if (!this.Dispatcher.CheckAccess())
            {
                // CrossThread exception;
                this.Dispatcher.Invoke(
                    DispatcherPriority.Normal,
                    new Action(
                    () =>
                    {
                        this.checkForUpdatesWindow_CheckForUpdatesComplete(sender, e);
                    }));

                return;
            }

            try
            {

                CheckForUpdatesWindow checkForUpdatesWindow = sender as CheckForUpdatesWindow;
                if (checkForUpdatesWindow != null)
                {
                    // Detaches from the finished window, so it holds no reference to this handler.
                    checkForUpdatesWindow.CheckForUpdatesComplete -= new EventHandler(this.checkForUpdatesWindow_CheckForUpdatesComplete);

                    if (checkForUpdatesWindow.UpdatesAvailable)
                    {
                        checkForUpdatesWindow.ShowDialog();
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // Runs whatever happens above, so the next check is allowed again and the finished
                // window is released.
                this._checkForUpdatesExecuting = false;
                this._checkForUpdatesWindow = null;
            }
        }

        /// <summary>
        /// CommandBackToCrystalControl_CanExecute method.
        /// </summary>
        /// <param name="sender">The sender parameter.</param>
        /// <param name="e">The e parameter.</param>
        private void CommandBackToCrystalControl_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Return is offered only from the firmware panel, with a chassis that is not busy
            // writing.
            e.CanExecute = this._appMode == AppMode.FirmwareUpdate && this._chassis != null && this._chassis.State != ChassisBase.ChassisState.InUse;
        }

        /// <summary>
        /// CommandBackToCrystalControl_Executed method.
        /// </summary>
        /// <param name="sender">The sender parameter.</param>
        /// <param name="e">The e parameter.</param>
        private void CommandBackToCrystalControl_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this._appMode = AppMode.ConfigChassis;
            this._btnDisconnect.Visibility = Visibility.Visible;
            this._btnReturn.Visibility = Visibility.Hidden;
            this._btnUpdateGauge.Visibility = Visibility.Visible;
            this._btnUpdateGauge.Focus();

            UserControl control = null;
            // Tagged plugin radio buttons are shown again. The plugin to return to is the last one
            // whose IsChecked is true or null.
            foreach (UIElement element in this._spPlugins.Children)
            {
                if (element is RadioButton && ((RadioButton)element).Tag != null)
                {
                    element.Visibility = Visibility.Visible;
                    if (((RadioButton)element).IsChecked ?? true)
                    {
                        control = ((PluginInfoWPF)((RadioButton)element).Tag).Control;
                    }
                }
            }

            if (control != null)
            {
                // Pending firmware choices are cleared before returning, so HasChanges no longer
                // reports them to the Update command.
                this._chassis.ClearChanges();
                _appMode = AppMode.ConfigChassis;
                // Started regardless of the setting; the Tick handler checks AutoCheckForUpdates
                // before running a check.
                _checkForUpdatesTimer.Start();
                this.SwitchPluginPanel(control, this._chassis);

                if (this._chassis is ChassissytaZo)
                {
                    ((ChassissytaZo)this._chassis).MonitorChassis = true;
                }
            }
            else
            {
                // With no plugin selected, the chassis is released and the picker is shown in
                // place of the editor.
                this._appMode = AppMode.SelectGauges;
                this.DisconnectChassis(this._selectGauges);
            }

            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// CommandFindGauges_CanExecute method.
        /// </summary>
        /// <param name="sender">The sender parameter.</param>
        /// <param name="e">The e parameter.</param>
        private void CommandFindGauges_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Both alternatives need a manager that is not scanning, so the result is true exactly
            // when such a manager exists, whether or not a chassis is connected.
            e.CanExecute = (this._chassisManager != null && !this._chassisManager.IsScanning) || (this._chassisManager != null && !this._chassisManager.IsScanning && this._chassis == null);
        }

        /// <summary>
        /// CommandFindGauges_Executed method.
        /// </summary>
        /// <param name="sender">The sender parameter.</param>
        /// <param name="e">The e parameter.</param>
        private void CommandFindGauges_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Starts a new background scan; the scan handler re-queries commands as the scan
            // begins and ends.
            this._chassisManager.StartBackgroundScan();
        }

        /// <summary>
        /// CommandDisconnect_CanExecute method.
        /// </summary>
        /// <param name="sender">The sender parameter.</param>
        /// <param name="e">The e parameter.</param>
        private void CommandDisconnect_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The && parts bind first: disconnecting is allowed while configuring any chassis, or
            // in firmware mode when the chassis is in Bootstrap or Connected state but not in use.
            e.CanExecute = this._chassis != null && this._appMode == AppMode.ConfigChassis || (this._chassis != null && (this._chassis.State == ChassisBase.ChassisState.Bootstrap || this._chassis.State == ChassisBase.ChassisState.Connected) && this._appMode == AppMode.FirmwareUpdate);
        }

        /// <summary>
        /// CommandDisconnect_Executed method.
        /// </summary>
        /// <param name="sender">The sender parameter.</param>
        /// <param name="e">The e parameter.</param>
        private void CommandDisconnect_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var ret = this.DisconnectChassisWithUI(Properties.Resources.GaugeChangesDisconnectWarning);
            // A null result is treated as success. When the chassis was released, the toolbar goes
            // back to showing only Find Gauges, which takes the focus.
            if (ret ?? true)
            {
                this._btnDisconnect.Visibility = Visibility.Hidden;
                this._btnFindGauges.Visibility = Visibility.Visible;
                this._btnFindGauges.Focus();
                this._btnReturn.Visibility = Visibility.Hidden;
                this._btnUpdateGauge.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// CommandConnect_CanExecute method.
        /// </summary>
        /// <param name="sender">The sender parameter.</param>
        /// <param name="e">The e parameter.</param>
        private void CommandConnect_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Connecting is offered only while no chassis is held in _chassis.
            e.CanExecute = this._chassis == null;
        }

        /// <summary>
        /// CommandConnect_Executed method.
        /// </summary>
        /// <param name="sender">The sender parameter.</param>
        /// <param name="e">The e parameter.</param>
        private void CommandConnect_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // A parameter that is not a ChassisBase throws InvalidCastException here, and the
                // outer catch traces its message.
                this._chassis = (ChassisBase)e.Parameter;
                // Handlers are attached before Connect, so the Connected notification can start
                // the update timer.
                this._chassis.PropertyChanged += new PropertyChangedEventHandler(this._chassis_PropertyChanged);
                this._chassis.ConnectionChanged += new ConnectionChangedEventHandler(this._chassis_ConnectionChanged);

                if (this._chassis.GetType() == typeof(ChassissytaZo))
                {
                    ((ChassissytaZo)this._chassis).MaxBaud = Properties.Settings.Default.sytaZoMaxBaud;
                }

                // The connected-mode toolbar is shown before Connect is tried; a failed attempt
                // restores it through the disconnect command.
                this._btnDisconnect.Visibility = Visibility.Visible;
                this._btnFindGauges.Visibility = Visibility.Hidden;
                this._btnReturn.Visibility = Visibility.Hidden;
                this._btnUpdateGauge.Visibility = Visibility.Visible;
                if (this._chassis.Connect(true, true))
                {
                    // The mode is set before the plugins are built, so commands re-queried during
                    // plugin Init see ConfigChassis.
                    this._appMode = AppMode.ConfigChassis;

                    // Sync chassis date/time before allowing user to modify gauge
                    _chassis.SyncTime();

                    if (this._chassis.GetType() == typeof(ChassissytaZo))
                    {
                        ((ChassissytaZo)this._chassis).MonitorChassis = true;
                    }

                    // Builds one button per compatible plugin in the same way as ConnectToChassis;
                    // plugins whose control lacks ICrystalPluginUI are skipped through the caught
                    // NullReferenceException.
                    foreach (PluginInfoWPF plugin in this._pluginManager.Plugins)
                    {
                        if (plugin.IPluginWPF.IsCompatible(this._chassis))
                        {
                            try
                            {
                                ICrystalPluginUI ui = plugin.Control as ICrystalPluginUI;
                                ui.Init(this._chassis, this.FirmwareManager);

                                Control button = Activator.CreateInstance(this._cltPlugin.GetType()) as Control;
                                button.DataContext = plugin.IPluginWPF;
                                button.Style = this._cltPlugin.Style;
                                button.Tag = plugin;
                                button.Visibility = Visibility.Visible;
                                this._spPlugins.Children.Add(button);
                            }
                            catch (NullReferenceException)
                            {
                            }
                        }
                    }

                    // Set the focus to the sytaZo plugin
                    if (this._spPlugins.Children.Count > 1)
                    {
                        // Selects the child at index 1 through UI Automation and then gives it
                        // keyboard focus.
                        AutomationPeer peer = UIElementAutomationPeer.CreatePeerForElement(this._spPlugins.Children[1]);
                        ISelectionItemProvider provider = peer.GetPattern(PatternInterface.SelectionItem) as ISelectionItemProvider;
                        provider.Select();
                        this._spPlugins.Children[1].Focus();
                    }
                }
                else
                {
                    // A failed connect goes through the disconnect command, which restores the
                    // buttons and rescans; the command runs only in the configuring mode.
                    this._appMode = AppMode.ConfigChassis;
                    CrystalControlCommands.DisconnectChassis.Execute(this._chassis, this);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// CommandUpdateGauge_CanExecute method.
        /// </summary>
        /// <param name="sender">The sender parameter.</param>
        /// <param name="e">The e parameter.</param>
        private void CommandUpdateGauge_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Update is offered only with unsaved changes on a chassis that is Connected or in
            // Bootstrap, never while it is in use.
            e.CanExecute = this._chassis != null && this._chassis.HasChanges && (this._chassis.State == ChassisBase.ChassisState.Connected || this._chassis.State == ChassisBase.ChassisState.Bootstrap);
        }

        /// <summary>
        /// CommandUpdateGauge_Executed method. Writes the pending changes to the gauge. Settings
        /// are written before this returns, so callers can test HasChanges at once; queued
        /// firmware is written in the background, and the firmware panel shows its progress.
        /// </summary>
        /// <param name="sender">The sender parameter.</param>
        /// <param name="e">The e parameter.</param>
        private void CommandUpdateGauge_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The chassis is captured in a local variable, so the background task keeps writing to
            // it even if _chassis is cleared in the meantime.
            ChassisBase chassis = this._chassis;
            if (chassis == null)
            {
                return;
            }

            if (chassis.HasFirmwareUpdateChanges())
            {
                // A firmware write runs on a thread-pool task, so this method returns before the
                // write finishes.
                System.Threading.Tasks.Task.Factory.StartNew(() => chassis.UpdateGauge());
            }
            else
            {
                // Settings are written on the UI thread under a wait cursor; finally restores the
                // normal cursor even if the write throws.
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    chassis.UpdateGauge();
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
            }

            // HasChanges has changed after a settings write, so command states are re-queried.
            CommandManager.InvalidateRequerySuggested();
        }

        private void CommandAboutBox_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The About dialog is modal and owned by this window.
            About dlg = new About();
            dlg.Owner = this;
            dlg.ShowDialog();
        }

        private void CommandGenUnlockCode_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always false, so Window_Loaded never appends the unlock-code item to the system
            // menu.
            e.CanExecute = false;
        }

        private void CommandGenUnlockCode_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Window_LocationChanged method.
        /// </summary>
        /// <param name="sender">The sender parameter.</param>
        /// <param name="e">The e parameter.</param>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // Stop and Start restart the 500 ms interval. For example, a three-second drag ends in
            // a single save 500 ms after the last move.
            this._saveWindowSettingsTimer.Stop();
            this._saveWindowSettingsTimer.Start();
        }

        /// <summary>
        /// Window_SizeChanged method.
        /// </summary>
        /// <param name="sender">The sender parameter.</param>
        /// <param name="e">The e parameter.</param>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Resizing shares the move debounce, so a drag that both moves and resizes is saved
            // once.
            this._saveWindowSettingsTimer.Stop();
            this._saveWindowSettingsTimer.Start();
        }

        /// <summary>
        /// Window_Closed method.
        /// </summary>
        /// <param name="sender">The sender parameter.</param>
        /// <param name="e">The e parameter.</param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Closing this window ends the application, even if other windows are open.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Window_Loaded method.
        /// </summary>
        /// <param name="sender">The sender parameter.</param>
        /// <param name="e">The e parameter.</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The native handle exists once Loaded fires, so the system menu can be changed here.
            WindowInteropHelper wih = new WindowInteropHelper(this);
            MainWindow.GetSystemMenu(wih.Handle, false);
            // With bRevert false, GetSystemMenu returns the window's own copy of the system menu,
            // which can be changed without affecting other windows.
            IntPtr system_menu_handle = Win32.GetSystemMenu(wih.Handle, false);
            // A separator is appended, then the About item with command id IDM_ABOUT, labelled
            // with the text of the AboutBox command.
            Win32.AppendMenu(system_menu_handle, MF_SEPARATOR, 0, string.Empty);
            Win32.AppendMenu(system_menu_handle, MF_STRING, IDM_ABOUT, CrystalControlCommands.AboutBox.Text);

            if (CrystalControlCommands.GenUnlockCode.CanExecute(null, this))
            {
                Win32.AppendMenu(system_menu_handle, MF_STRING, IDM_GEN_UNLOCK_CODE, CrystalControlCommands.GenUnlockCode.Text);
            }

            // The hook passes this window's messages to WndProc, which handles the two appended
            // menu ids.
            HwndSource src = HwndSource.FromHwnd(wih.Handle);
            src.AddHook(new HwndSourceHook(WndProc));

            // The adorner draws the drop-down arrow on the tools button in the button's adorner
            // layer.
            DropDownButtonAdorner adorner = new DropDownButtonAdorner(this._btnTools);
            var layer = AdornerLayer.GetAdornerLayer(this._btnTools);
            layer.Add(adorner);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // wParam is compared with the whole item id. The matching command runs, and handled
            // stays false, so the message is also passed on to default processing.
            if (msg == WM_SYSCOMMAND && wParam.ToInt32() == IDM_ABOUT)
            {
                CrystalControlCommands.AboutBox.Execute(null, this);
            }
            else if (msg == WM_SYSCOMMAND && wParam.ToInt32() == IDM_GEN_UNLOCK_CODE)
            {
                CrystalControlCommands.GenUnlockCode.Execute(null, this);
            }

            // Returning zero with handled left false lets WPF keep processing every message.
            return IntPtr.Zero;
        }

        /// <summary>
        /// DropDownButtonAdorner class.
        /// </summary>
        private class DropDownButtonAdorner : Adorner
        {
            /// <summary>
            /// The _down arrow field.
            /// </summary>
            private static readonly Geometry _downArrow = Geometry.Parse("M 0,0 L 10,0 L 5,5 Z");

            /// <summary>
            /// Initializes a new instance of the <see cref="DropDownButtonAdorner"/> class.
            /// </summary>
            /// <param name="element">The element parameter.</param>
            public DropDownButtonAdorner(UIElement element)
                : base(element)
            {
            }

            /// <summary>
            /// OnRender method.
            /// </summary>
            /// <param name="drawingContext">The drawingContext parameter.</param>
            protected override void OnRender(DrawingContext drawingContext)
            {
                // Nothing is drawn under the base rendering; the arrow is drawn on top of the
                // adorned element.
                base.OnRender(drawingContext);

                Size renderSize = this.AdornedElement.RenderSize;
                // Buttons narrower than 20 units get no arrow, since the 10-unit arrow with its
                // 5-unit right margin would crowd the content.
                if (renderSize.Width < 20)
                {
                    return;
                }

                // The origin moves to 15 units from the right edge and is centred vertically for
                // the 5-unit-tall arrow. For example, on an 80 x 30 button the triangle spans x 65
                // to 75 and y 12.5 to 17.5.
                drawingContext.PushTransform(
                    new TranslateTransform(
                        this.AdornedElement.RenderSize.Width - 15,
                        (this.AdornedElement.RenderSize.Height - 5) / 2));
                drawingContext.DrawGeometry(Brushes.Black, null, DropDownButtonAdorner._downArrow);
                // Pop undoes the translation, so later drawing in this context is not offset.
                drawingContext.Pop();
            }
        }

        /// <summary>
        /// ChassisManagerScanEvent delegate.
        /// </summary>
        /// <param name="sender">The sender parameter.</param>
        /// <param name="e">The e parameter.</param>
        private delegate void ChassisManagerScanEvent(object sender, ChassisManager.ScanStatusEventArgs e);
    }
}
