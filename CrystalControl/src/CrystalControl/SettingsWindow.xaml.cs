/*
 * Copies the user settings into the window's controls when it loads. The two browse buttons may
 * then replace the export folder or the template path. OK writes every control back into
 * Settings.Default, saves the settings and closes the window with DialogResult true. The OK
 * handler casts Owner to MainWindow, so this window must be shown with a MainWindow as its owner.
 */
using System.IO;
using System.Windows;
using GarvoNia.CrystalControl.Properties;

namespace GarvoNia.CrystalControl
{
    /// <summary>
    /// Tools ▸ Settings: the update checks, the firmware list, the gauge's maximum baud rate and
    /// the export folder and Excel template. OK saves the settings; Cancel leaves them as they
    /// were.
    /// </summary>
    public partial class SettingsWindow : Window
    {
        /// <summary>
        /// These are the baud rates the combo box offers. A saved rate that is not among them is
        /// appended in Window_Loaded.
        /// </summary>
        private static readonly int[] _baudRates = { 9600, 19200, 38400, 57600, 115200, 230400, 460800, 921600 };

        public SettingsWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _ckAutoCheckForUpdates.IsChecked = Settings.Default.AutoCheckForUpdates;
            _ckAskToDownloadUpdates.IsChecked = Settings.Default.AskToDownloadUpdates;
            _ckAllowAllFirmwareUpdates.IsChecked = Settings.Default.AllowAllFirmwareUpdates;
            foreach (int rate in _baudRates)
                _cbMaxBaud.Items.Add(rate);
            // Items holds boxed ints, so Contains compares by value. A saved rate such as 14400 is
            // appended, so that selecting it below does not leave the box empty.
            if (!_cbMaxBaud.Items.Contains(Settings.Default.sytaZoMaxBaud))
                _cbMaxBaud.Items.Add(Settings.Default.sytaZoMaxBaud);
            _cbMaxBaud.SelectedItem = Settings.Default.sytaZoMaxBaud;
            _tbExportFolder.Text = Settings.Default.sytaZoExportFolder;
            _tbExcelTemplate.Text = Settings.Default.sytaZoExcelTemplate;
        }

        private void _btnExportFolder_Click(object sender, RoutedEventArgs e)
        {
            // The dialog starts at the current folder. The text changes only on OK, so Cancel
            // keeps the old path.
            using (System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog())
            {
                dlg.SelectedPath = _tbExportFolder.Text;
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    _tbExportFolder.Text = dlg.SelectedPath;
            }
        }

        private void _btnExcelTemplate_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "Excel templates (*.xlt)|*.xlt|All files (*.*)|*.*";
            // The dialog preselects the path only when that file exists. A blank or stale path
            // leaves the dialog's own start.
            if (File.Exists(_tbExcelTemplate.Text))
                dlg.FileName = _tbExcelTemplate.Text;
            // ShowDialog returns bool?, so a null result counts as cancel, the same as false.
            if (dlg.ShowDialog(this) == true)
                _tbExcelTemplate.Text = dlg.FileName;
        }

        private void _btnOK_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is bool?, and comparing with true turns an indeterminate check box into
            // false.
            Settings.Default.AutoCheckForUpdates = _ckAutoCheckForUpdates.IsChecked == true;
            Settings.Default.AskToDownloadUpdates = _ckAskToDownloadUpdates.IsChecked == true;
            // The firmware manager lists every version before the firmware panel, which listens
            // to the setting, rebuilds its lists.
            ((MainWindow)Owner).FirmwareManager.AllowAllFirmwareUpdates = _ckAllowAllFirmwareUpdates.IsChecked == true;
            Settings.Default.AllowAllFirmwareUpdates = _ckAllowAllFirmwareUpdates.IsChecked == true;
            // Window_Loaded always selected an item, so the cast to int has a value.
            Settings.Default.sytaZoMaxBaud = (int)_cbMaxBaud.SelectedItem;
            Settings.Default.sytaZoExportFolder = _tbExportFolder.Text;
            Settings.Default.sytaZoExcelTemplate = _tbExcelTemplate.Text;
            // Settings are saved before DialogResult closes the window, so the caller of
            // ShowDialog sees them already stored.
            Settings.Default.Save();
            DialogResult = true;
        }
    }
}
