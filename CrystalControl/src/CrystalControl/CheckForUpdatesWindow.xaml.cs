/*
 * Drives a dialog that checks for software and firmware updates, lists what was found, downloads
 * it and can hand over to a downloaded Crystal Control installer. The work itself is done by a
 * BackgroundUpdateCheck built from the firmware manager. The window fills that object's name list,
 * starts the check, and reacts to its check-complete, progress and download-complete events, each
 * of which may arrive off the UI thread and is then re-run through the Dispatcher. Routed commands
 * for download, close and ignore read the object's in-progress flags and update lists to decide
 * when they are enabled. Chassis should be set before the check starts so that its modules are
 * included.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using GarvoNia.Chassis.Common.Util;
using GarvoNia.Chassis;
using GarvoNia.Chassis.Common;
using System.IO;
using GarvoNia.CrystalControl.Properties;
using GarvoNia.Common.Util;
using System.Windows.Threading;

namespace GarvoNia.CrystalControl
{
    /// <summary>
    /// Interaction logic for CheckForUpdatesWindow.xaml
    /// </summary>
    public partial class CheckForUpdatesWindow : Window
    {
        /// <summary>
        /// Maps a list box index, as returned by Items.Add, to the UpdateInfo shown in that row; it
        /// is rebuilt from empty on every completed check.
        /// </summary>
        Hashtable _htUpdateList = new Hashtable();
        BackgroundUpdateCheck _backgroundUpdateCheck;
        FirmwareManager _firmwareManager;
        ChassisBase _chassis = null;
        /// <summary>
        /// Set once a check has finished, so a window loaded after the check is filled from the
        /// existing results instead of checking again.
        /// </summary>
        bool _checkForUpdatesComplete = false;

        /// <summary>
        /// Lets the installer prompt in the download-complete handler appear at most once for this
        /// window.
        /// </summary>
        bool _bAskToLaunchInstaller = true;

        /// <summary>
        /// Ticks once a second while the check runs to add dots to the status text; it is stopped
        /// when the results are shown.
        /// </summary>
        DispatcherTimer _timer = new DispatcherTimer();

        /// <summary>
        /// Subscribes three handlers here, and Window_Unloaded removes the same three; after
        /// unloading, this window's update check is gone.
        /// </summary>
        public CheckForUpdatesWindow(FirmwareManager firmwareManager)
        {
            InitializeComponent();

            _firmwareManager = firmwareManager;

            _backgroundUpdateCheck = new BackgroundUpdateCheck(this._firmwareManager);
            _backgroundUpdateCheck.DownloadComplete += new EventHandler<EventArgs>(_backgroundUpdateCheck_DownloadComplete);
            _backgroundUpdateCheck.DownloadProgress += new BackgroundUpdateCheck.DownloadUpdatesProgressHandler(_backgroundUpdateCheck_DownloadProgress);
            _backgroundUpdateCheck.UpdatesCheckComplete += new BackgroundUpdateCheck.UpdatesCheckCompleteHandler(_backgroundUpdateCheck_UpdatesCheckComplete);
        }

        /// <summary>
        /// Read by CheckForUpdatesAsync to choose which names to check; it is not read again while
        /// a check is already running.
        /// </summary>
        public ChassisBase Chassis
        {
            get { return _chassis; }
            set { _chassis = value; }
        }

        public void CheckForUpdatesAsync()
        {
            // A call while a check runs does nothing, so repeated calls never start a second check
            // or disturb its name list.
            if (!_backgroundUpdateCheck.CheckForUpdatesInProgress)
            {
                _backgroundUpdateCheck.Clear();

                // "CC" is always requested; the other names are added only when the chassis is a
                // ChassissytaZo.
                _backgroundUpdateCheck.Add("CC");

                if (_chassis != null && _chassis is ChassissytaZo)
                {
                    _backgroundUpdateCheck.Add("NV");

                    // There is one Add per matching module, so two modules of one kind add the
                    // same name twice; modules with any other ProductID are not checked.
                    foreach (var module in _chassis.Modules)
                    {
                        switch (module.ProductID)
                        {
                            case ProductIDs.PM:
                                _backgroundUpdateCheck.Add("PM");
                                break;
                            case ProductIDs.RTD100:
                                _backgroundUpdateCheck.Add("RTD100");
                                break;
                            case ProductIDs.MA20:
                                _backgroundUpdateCheck.Add("MA20");
                                break;
                            case ProductIDs.BARO:
                                _backgroundUpdateCheck.Add("BARO");
                                break;
                        }
                    }
                }

                _backgroundUpdateCheck.CheckForUpdatesAsync();
            }
        }

        /// <summary>
        /// Read from the lists as they stand, so the value only reflects a finished check after
        /// CheckForUpdatesComplete has been raised.
        /// </summary>
        public bool UpdatesAvailable
        {
            get
            {
                return
                    (_backgroundUpdateCheck.FirmwareUpdateList.Count > 0) ||
                    (_backgroundUpdateCheck.SoftwareUpdateList.Count > 0);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _image.Image = Properties.Resources.CC_GUI_CheckUpdate_ANIMATE_240G;
            _tbStatus.Text = Properties.Resources.CheckingForUpdates;
            _pbDownload.Value = 0;
            _timer.Tick += _timer_Tick;
            _timer.Interval = TimeSpan.FromSeconds(1);
            _timer.Start();

            // If the check already completed while the window was not visible, the completion
            // handler is run directly so the results are shown without a new check.
            if (!_checkForUpdatesComplete)
            {
                CheckForUpdatesAsync();
            }
            else
            {
                _backgroundUpdateCheck_UpdatesCheckComplete(_backgroundUpdateCheck);
            }
        }

        /// <summary>
        /// Adds one dot per second; for example, after three ticks the status reads the checking
        /// text followed by " . . .".
        /// </summary>
        void _timer_Tick(object sender, EventArgs e)
        {
            if (_backgroundUpdateCheck != null && _backgroundUpdateCheck.CheckForUpdatesInProgress)
            {
                _tbStatus.Text += " .";
            }
        }

        public event EventHandler CheckForUpdatesComplete;

        /// <summary>
        /// Runs on completion and from Window_Loaded. UI changes happen only when the window is
        /// Visible; otherwise only the cleared table, the flag and the event take effect, and the
        /// results are drawn later from Window_Loaded.
        /// </summary>
        private void _backgroundUpdateCheck_UpdatesCheckComplete(BackgroundUpdateCheck sender)
        {
            if (_backgroundUpdateCheck == null)
            {
                return;
            }

            _htUpdateList.Clear();

            _checkForUpdatesComplete = true;

            if (CheckForUpdatesComplete != null)
            {
                CheckForUpdatesComplete(this, null);
            }

            // The check completes on its own thread; the window is read and filled on the UI thread.
            if (!this.Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    _backgroundUpdateCheck_UpdatesCheckComplete(sender);
                }));
                return;
            }

            if (this.Visibility == Visibility.Visible)
            {
                // Makes WPF re-query the CanExecute handlers, which depend on
                // CheckForUpdatesInProgress, so Close and Download enable now rather than on the
                // next input.
                CommandManager.InvalidateRequerySuggested();
                _timer.Stop();

                _pbDownload.Value = _pbDownload.Maximum;

                _image.Image = System.Drawing.SystemIcons.Information.ToBitmap();

                // A failed connection ends here with Close on the main button; the ignore button
                // is left as it was.
                if (!_backgroundUpdateCheck.CanConnect())
                {
                    _tbStatus.Text = Properties.Resources.CannotConnectToUpdateServer;

                    _btnDownload.Command = ApplicationCommands.Close;
                    _btnDownload.Content = ApplicationCommands.Close.Text;
                    return;
                }

                // With no updates, the main button becomes Close and the ignore button is hidden,
                // which also disables IgnoreUpdates through its CanExecute.
                if (_backgroundUpdateCheck.SoftwareUpdateList.Count == 0 &&
                    _backgroundUpdateCheck.FirmwareUpdateList.Count == 0)
                {
                    _tbStatus.Text = Properties.Resources.NoUpdatesAvailable;
                    _btnDownload.Command = ApplicationCommands.Close;
                    _btnDownload.Content = ApplicationCommands.Close.Text;
                    _btnIgnoreUpdates.Visibility = Visibility.Hidden;
                    return;
                }


                _tbStatus.Text = Properties.Resources.UpdatesAvailable;
                _lbUpdatesAvailable.Items.Clear();

                _rtbReleaseNotes.Document = new FlowDocument();
                // Spans the whole new document, so each Crystal Control Load below replaces the
                // notes rather than adding to them; firmware notes are appended afterwards.
                TextRange textRange = new TextRange(
                    _rtbReleaseNotes.Document.ContentStart,
                    _rtbReleaseNotes.Document.ContentEnd);


                foreach (BackgroundUpdateCheck.UpdateInfo update in _backgroundUpdateCheck.SoftwareUpdateList)
                {
                    // Only Crystal Control entries from the software list get a row and release
                    // notes.
                    if (update.productID == ProductIDs.CrystalControl)
                    {
                        // Items.Add returns the row index, for example 0 for the first entry after
                        // Clear, which becomes the key linking the row to its UpdateInfo.
                        int index = _lbUpdatesAvailable.Items.Add(string.Format("Crystal Control - {0}", update.ReleaseName));
                        _htUpdateList.Add(index, update);

                        MemoryStream ms = new MemoryStream(ASCIIEncoding.Default.GetBytes(update.ReleaseNotesRTF));
                        textRange.Load(ms, DataFormats.Rtf);
                    }
                }

                foreach (BackgroundUpdateCheck.UpdateInfo update in _backgroundUpdateCheck.FirmwareUpdateList)
                {
                    string updateName = string.Empty;

                    // Product IDs without a case keep an empty name and are skipped, so they get
                    // neither a row nor release notes.
                    switch (update.productID)
                    {
                        case ProductIDs.sytaZo:
                            updateName = string.Format("sytaZo Chassis Firmware - {0}", update.ReleaseName);
                            break;
                        case ProductIDs.PM:
                            updateName = string.Format("Pressure Module Firmware - {0}", update.ReleaseName);
                            break;
                        case ProductIDs.RTD100:
                            updateName = string.Format("RTD100 Module Firmware - {0}", update.ReleaseName);
                            break;
                        case ProductIDs.MA20:
                            updateName = string.Format("MA20 Module Firmware - {0}", update.ReleaseName);
                            break;
                        case ProductIDs.BARO:
                            updateName = string.Format("BARO Module Firmware - {0}", update.ReleaseName);
                            break;
                    }

                    if (updateName.Length > 0)
                    {
                        int index = _lbUpdatesAvailable.Items.Add(updateName);
                        _htUpdateList.Add(index, update);

                        // The notes are rich text, loaded at the end of those already shown.
                        if (update.ReleaseNotesRTF.Length > 0)
                        {
                            MemoryStream ms = new MemoryStream(ASCIIEncoding.Default.GetBytes(update.ReleaseNotesRTF));
                            new TextRange(_rtbReleaseNotes.Document.ContentEnd, _rtbReleaseNotes.Document.ContentEnd).Load(ms, DataFormats.Rtf);
                        }
                    }
                }

                _lbUpdatesAvailable.SelectedIndex = 0;

                // When the user has chosen not to be asked, the download starts right away through
                // the same routed command the button uses.
                if (!Settings.Default.AskToDownloadUpdates)
                {
                    CrystalControlCommands.DownloadUpdates.Execute(null, this);
                }
            }
        }

        /// <summary>
        /// Copies the reported value straight onto the progress bar, after marshalling to the UI
        /// thread when called from the background check.
        /// </summary>
        void _backgroundUpdateCheck_DownloadProgress(MultipartProgress progress)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        _backgroundUpdateCheck_DownloadProgress(progress);
                    }));

                return;
            }

            _pbDownload.Value = progress.Value;
        }

        /// <summary>
        /// Removing a newly built delegate works because delegates to the same method and target
        /// compare equal. The work is then cancelled and the field nulled, which is why every
        /// handler and CanExecute tests it for null.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_backgroundUpdateCheck != null)
            {
                _backgroundUpdateCheck.DownloadComplete -= new EventHandler<EventArgs>(_backgroundUpdateCheck_DownloadComplete);
                _backgroundUpdateCheck.DownloadProgress -= new BackgroundUpdateCheck.DownloadUpdatesProgressHandler(_backgroundUpdateCheck_DownloadProgress);
                _backgroundUpdateCheck.UpdatesCheckComplete -= new BackgroundUpdateCheck.UpdatesCheckCompleteHandler(_backgroundUpdateCheck_UpdatesCheckComplete);

                _backgroundUpdateCheck.CancelDownload();
                _backgroundUpdateCheck.Cancel();
                _backgroundUpdateCheck = null;
            }
        }

        private void _backgroundUpdateCheck_DownloadComplete(object sender, EventArgs e)
        {
            // Called before marshalling, so when the event arrives off the UI thread this runs on
            // that thread and again on the UI thread.
            CommandManager.InvalidateRequerySuggested();

            if (!this.Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        _backgroundUpdateCheck_DownloadComplete(sender, e);
                    }));
                return;
            }

            _btnDownload.Command = ApplicationCommands.Close;
            _btnDownload.Content = ApplicationCommands.Close.Text;
            _tbStatus.Text = Properties.Resources.DownloadComplete;

            // Appends the firmware notice whenever any firmware update was listed.
            if (_backgroundUpdateCheck.FirmwareUpdateList.Count > 0)
            {
                this._tbStatus.Text += "  " + Properties.Resources.DownloadCompleteFirmwareUpdate;
            }

            _pbDownload.Visibility = Visibility.Hidden;
            _pbDownload.Value = _pbDownload.Minimum;

            // The installer offer needs the first software entry to be Crystal Control with a
            // downloaded local file, and it is shown once per window.
            if (_backgroundUpdateCheck.SoftwareUpdateList.Count > 0 &&
                _backgroundUpdateCheck.SoftwareUpdateList[0].productID == ProductIDs.CrystalControl &&
                _backgroundUpdateCheck.SoftwareUpdateList[0].LocalFileName != null &&
                _bAskToLaunchInstaller)
            {
                _bAskToLaunchInstaller = false;

                System.Windows.Forms.DialogResult result = CrystalMessageBox.Show(Properties.Resources.UpdateCCNowQuestion, Properties.Resources.UpdateAvailable,
                    System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);

                if (result == System.Windows.Forms.DialogResult.Yes)
                {
                    // On Yes, the application is shut down and the downloaded file is started; any
                    // exception is swallowed, and the finally block tries the shutdown again while
                    // an application object still exists.
                    System.Diagnostics.ProcessStartInfo procStartInfo = new System.Diagnostics.ProcessStartInfo(_backgroundUpdateCheck.SoftwareUpdateList[0].LocalFileName);
                    procStartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;

                    try
                    {
                        System.Windows.Application.Current.Shutdown();
                        System.Diagnostics.Process.Start(procStartInfo);
                    }
                    catch { }
                    finally
                    {
                        if (System.Windows.Application.Current != null)
                        {
                            try
                            {
                                System.Windows.Application.Current.Shutdown();
                            }
                            catch { }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Setting DialogResult closes a window shown with ShowDialog and returns false to its
        /// caller.
        /// </summary>
        private void Close_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Close_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Close stays disabled while the check runs and after the window has unloaded.
            e.CanExecute = _backgroundUpdateCheck != null && !_backgroundUpdateCheck.CheckForUpdatesInProgress;
        }

        private void DownloadUpdates_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Hiding the ignore button also disables IgnoreUpdates, so updates cannot be declined
            // once downloading has begun.
            this._btnIgnoreUpdates.Visibility = Visibility.Hidden;
            _tbStatus.Text = Properties.Resources.DownloadingUpdates;
            _pbDownload.Value = _pbDownload.Minimum;
            _backgroundUpdateCheck.DownloadAllAsync();
        }

        private void DownloadUpdates_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only when nothing is running and the last check found at least one update of
            // either kind.
            e.CanExecute =
                _backgroundUpdateCheck != null &&
                !_backgroundUpdateCheck.DownloadInProgress &&
                !_backgroundUpdateCheck.CheckForUpdatesInProgress &&
                (_backgroundUpdateCheck.SoftwareUpdateList.Count > 0 ||
                _backgroundUpdateCheck.FirmwareUpdateList.Count > 0);
        }

        private void IgnoreUpdates_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The setting may be null before anything has been declined, so the collection is
            // created on first use.
            if (Settings.Default.UpdatesDeclined == null)
            {
                Settings.Default.UpdatesDeclined = new System.Collections.Specialized.StringCollection();
            }

            // Records the release names of every update found, including ones that got no row,
            // then closes the dialog.
            foreach (BackgroundUpdateCheck.UpdateInfo update in _backgroundUpdateCheck.SoftwareUpdateList)
            {
                Settings.Default.UpdatesDeclined.Add(update.ReleaseName);
            }

            foreach (BackgroundUpdateCheck.UpdateInfo update in _backgroundUpdateCheck.FirmwareUpdateList)
            {
                Settings.Default.UpdatesDeclined.Add(update.ReleaseName);
            }

            this.DialogResult = false;
        }

        private void IgnoreUpdates_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Tied to the ignore button's visibility, which is hidden when no updates were found
            // or a download has started.
            e.CanExecute = _backgroundUpdateCheck != null &&
                this._btnIgnoreUpdates.Visibility == Visibility.Visible &&
                !_backgroundUpdateCheck.CheckForUpdatesInProgress;
        }

        
        /// <summary>
        /// HideSysMenu is called here, once the native window has been created and before the base
        /// handling runs.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            GarvoNia.Common.Util.WPF.WpfWindowHelper.HideSysMenu(this);
            base.OnSourceInitialized(e);
        }

        private enum UpdateAction
        {
            Download = 0,
            Close = 1
        }
    }
}
