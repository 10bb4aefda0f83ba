/*
 * Edits the settings used to sign PDFs with a .pfx certificate: the key file path, reason,
 * location and contact, plus an optional time server URL and user. Window_Loaded copies these
 * values from the supplied ApplicationSettingsBase into bindable properties. Window_Closing writes
 * them back and saves, unless the dialog was cancelled. The two passwords are never written to the
 * settings; they are read from the password boxes on an accepted close and exposed only through
 * read-only properties, so callers read them after ShowDialog returns. The key path is shown in a
 * label, shortened with shell path compaction to fit the label's width.
 */
using System;
using System.Configuration;
using System.Text;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Threading;
using System.Windows.Media;
using System.Runtime.InteropServices;

namespace GarvoNia.sytaZo.DataViewerPlugin
{
    /// <summary>
    /// Interaction logic for PDFSettingsDialog.xaml
    /// </summary>
    public partial class PDFSettingsDialog : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Settings store passed in by the caller; it is read on load, then written and saved on an
        /// accepted close.
        /// </summary>
        private ApplicationSettingsBase _settings;
        /// <summary>
        /// Full path of the chosen .pfx file; only load and the browse button change it, so it
        /// raises no change notification.
        /// </summary>
        private string _PDFKey;
        private string _PDFReason;
        private string _PDFLocation;
        private string _PDFContact;
        private bool _TimeServerEnabled;
        private string _TimeServerURL;
        private string _TimeServerUser;
        /// <summary>
        /// Both password fields stay null until the dialog closes with DialogResult true or unset.
        /// </summary>
        private string _PDFPassword;
        private string _TimeServerPassword;

        /// <summary>
        /// Shortens a path with an ellipsis so it fits in cchMax characters, counting the
        /// terminating null, and writes the result into pszOut.
        /// </summary>
        [DllImport("shlwapi.dll")]
        static extern bool PathCompactPathEx([Out] StringBuilder pszOut, string szPath, int cchMax, int dwFlags); 

        public string PDFKey
        {
            get { return _PDFKey; }
        }

        public string PDFReason
        {
            get { return _PDFReason; }
            // Each setter raises PropertyChanged only when the value actually differs, so
            // assigning the same value does not refresh bindings.
            set
            {
                if (_PDFReason != value)
                {
                    _PDFReason = value;
                    OnPropertyChanged("PDFReason");
                }
            }
        }

        public string PDFLocation
        {
            get { return _PDFLocation; }
            set
            {
                if (_PDFLocation != value)
                {
                    _PDFLocation = value;
                    OnPropertyChanged("PDFLocation");
                }
            }
        }

        public string PDFContact
        {
            get { return _PDFContact; }
            set
            {
                if (_PDFContact != value)
                {
                    _PDFContact = value;
                    OnPropertyChanged("PDFContact");
                }
            }
        }

        public bool TimeServerEnabled
        {
            get { return _TimeServerEnabled; }
            set
            {
                if (_TimeServerEnabled != value)
                {
                    _TimeServerEnabled = value;
                    OnPropertyChanged("TimeServerEnabled");
                }
            }
        }

        public string TimeServerURL
        {
            get { return _TimeServerURL; }
            set
            {
                if (_TimeServerURL != value)
                {
                    _TimeServerURL = value;
                    OnPropertyChanged("TimeServerURL");
                }
            }
        }

        public string TimeServerUser
        {
            get { return _TimeServerUser; }
            set
            {
                if (_TimeServerUser != value)
                {
                    _TimeServerUser = value;
                    OnPropertyChanged("TimeServerUser");
                }
            }
        }

        /// <summary>
        /// Filled only on an accepted close in Window_Closing.
        /// </summary>
        public string PDFPassword
        {
            get { return _PDFPassword; }
        }

        public string TimeServerPassword
        {
            get { return _TimeServerPassword; }
        }

        /// <summary>
        /// Screen rectangle of the calling window, used to centre the dialog on it; null leaves
        /// placement to CenterOwner.
        /// </summary>
        private System.Drawing.Rectangle? _parentSize = null;
        public PDFSettingsDialog(ApplicationSettingsBase settings, System.Drawing.Rectangle? parentsize)
        {
            InitializeComponent();
            _settings = settings;
            _parentSize = parentsize;
            // Setting the data context to the window itself lets the XAML bind to the properties
            // declared here.
            this.DataContext = this;
        }

        private void _btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void _btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            if (_parentSize != null)
            {
                WindowStartupLocation = WindowStartupLocation.Manual;
                // Rectangle values are integers, so the parent's half-size uses integer division;
                // for a parent at Top 100 with Height 600 and a dialog 300 high, Top = 100 + 300 -
                // 150 = 250.
                Top = Convert.ToInt32(_parentSize.Value.Top + (_parentSize.Value.Height / 2)) - Height / 2;
                Left = Convert.ToInt32(_parentSize.Value.Left + (_parentSize.Value.Width / 2)) - Width / 2;

            }

            // Each named setting must exist and hold the cast type, or the lookup or cast fails
            // here. The key is assigned to the field because PDFKey has no setter.
            _PDFKey = (string)_settings.PropertyValues["PDFKey"].PropertyValue;
            PDFReason = (string)_settings.PropertyValues["PDFReason"].PropertyValue;
            PDFLocation = (string)_settings.PropertyValues["PDFLocation"].PropertyValue;
            PDFContact = (string)_settings.PropertyValues["PDFContact"].PropertyValue;
            TimeServerEnabled = (bool)_settings.PropertyValues["PDFTimeServerEnabled"].PropertyValue;
            TimeServerURL = (string)_settings.PropertyValues["PDFTimeServerURL"].PropertyValue;
            TimeServerUser = (string)_settings.PropertyValues["PDFTimeServerUser"].PropertyValue;

            // An empty path shows <None> instead of a compacted empty string.
            if (_PDFKey == string.Empty)
            {
                SetLabelFileName(_lblPDFKey, "<None>");
            }
            else
            {
                SetLabelFileName(_lblPDFKey, _PDFKey);
            }
            // The text boxes are also filled directly from the fields, in addition to any
            // bindings.
            _tbContact.Text = _PDFContact;
            _tbReason.Text = _PDFReason;
            _tbLocation.Text = _PDFLocation;

            // Focus starts in the key password box, since the password is never prefilled.
            _pbPDFPassword.Focus();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // DialogResult is null when the window is closed without OK or Cancel, for example
            // from the title bar, and that case saves like OK; only Cancel, which sets false,
            // skips saving.
            if (DialogResult ?? true)
            {
                _settings.PropertyValues["PDFKey"].PropertyValue = _PDFKey;
                _settings.PropertyValues["PDFReason"].PropertyValue = _PDFReason;
                _settings.PropertyValues["PDFLocation"].PropertyValue = _PDFLocation;
                _settings.PropertyValues["PDFContact"].PropertyValue = _PDFContact;
                _settings.PropertyValues["PDFTimeServerEnabled"].PropertyValue = TimeServerEnabled;
                _settings.PropertyValues["PDFTimeServerURL"].PropertyValue = TimeServerURL;
                _settings.PropertyValues["PDFTimeServerUser"].PropertyValue = TimeServerUser;
                _settings.Save();

                // Passwords are copied out only after the settings are saved, and they are never
                // put into the settings.
                _TimeServerPassword = _pbTimeserverPassword.Password;

                _PDFPassword = _pbPDFPassword.Password;
            }


        }

        private void _btnBrowsePDFKey_Click(object sender, RoutedEventArgs e)
        {
            // Configure open file dialog box 
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            // Browsing starts in the current key's folder, or in the Personal folder when no key
            // is set or the key's folder no longer exists.
            if (_PDFKey == string.Empty)
            {
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            else
            {
                dlg.InitialDirectory = Path.GetDirectoryName(_PDFKey);
            }
            if (!Directory.Exists(dlg.InitialDirectory))
            {
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            dlg.CheckFileExists = true;
            dlg.CheckPathExists = true;
            dlg.DefaultExt = "*.pfx"; // Default file extension
            dlg.Multiselect = false;
            dlg.RestoreDirectory = true;
            dlg.Filter = "Certificate(*.pfx)|*.pfx";
            dlg.FilterIndex = 0;

            // Show open file dialog box 
            bool? result = dlg.ShowDialog();

            // Process open file dialog box results 
            if (result ?? true)
            {
                // A null result is treated like true; the new path replaces the key in memory and
                // is saved only if the dialog is later accepted.
                _PDFKey = dlg.FileName;
                SetLabelFileName(_lblPDFKey, _PDFKey);
            }
        }

        private void SetLabelFileName(Label label, string filename)
        {
            // Measures the full path in the label's own font, so its drawn width can be compared
            // with the label's ActualWidth.
            FormattedText ft = new FormattedText(filename, Thread.CurrentThread.CurrentCulture, label.FlowDirection, new Typeface(label.FontFamily, label.FontStyle, label.FontWeight, label.FontStretch), label.FontSize, label.Foreground);
            StringBuilder sb = new StringBuilder(filename);

            // The character budget starts at the full path length; if the path already fits, the
            // loop is skipped and the full path is shown.
            int len = sb.ToString().Length;
            while (ft.Width > label.ActualWidth && len > 0)
            {
                // Scale the character budget by how far the text overflows. For 80 characters
                // drawn 300 wide in a 200-wide label, len becomes 80 / 1.5 = 53, and the loop
                // repeats until the compacted path fits or the budget reaches 0, where a label
                // too narrow for any compacted path keeps the last one.
                len = (int)(len / (ft.Width/label.ActualWidth));
                // Each pass compacts from the original filename, not from the previous shortened
                // text, and overwrites sb with the result.
                PathCompactPathEx(sb, filename, len, 0);
                ft = new FormattedText(sb.ToString(), Thread.CurrentThread.CurrentCulture, label.FlowDirection, new Typeface(label.FontFamily, label.FontStyle, label.FontWeight, label.FontStretch), label.FontSize, label.Foreground);
            }


            // Shows either the full path or the last compacted form.
            label.Content = sb.ToString();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the named property, but only when a handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propname)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propname));
            }
        }

        /// <summary>
        /// Hands activation on to the application's main window each time this dialog is activated;
        /// any exception thrown by that call is ignored.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            try
            {
                Application.Current.MainWindow.Activate();
            }
            catch { }
        }
    }
}
