/*
 * Runs a dialog that starts or stops recording on an sytaZo chassis. It can collect a run tag and,
 * when the chassis screen is locked, a four-digit password. The constructor opens the lock panel
 * when the screen is locked and the run tag panel otherwise. The button handlers move between the
 * two panels, using _isRunTagEntered and _isPasswordEntered so that a value already collected is
 * not asked for again. Each handler ends by calling the chassis, storing its answer in Reply and
 * closing, so callers read Reply and IsRecordingStarted once the dialog has closed.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using GarvoNia.Chassis;
using GarvoNia.sytaZo.DataViewerPlugin.Properties;
using GarvoNia.Common.Util.WPF;
using GarvoNia.Common.Util;
using System.ComponentModel;

namespace GarvoNia.sytaZo.DataViewerPlugin
{
    /// <summary>
    /// Interaction logic for RecordDialog.xaml
    /// </summary>
    public partial class RecordDialog : Window
    {
        ChassissytaZo _chassis;
        /// <summary>
        /// Set only after CheckLockScreen accepts the password, so a later Record click on the run
        /// tag panel skips the lock panel.
        /// </summary>
        bool _isPasswordEntered = false;
        /// <summary>
        /// Set once Record is pressed on the run tag panel. From then on the lock panel offers
        /// Record instead of Next.
        /// </summary>
        bool _isRunTagEntered = false;
        string _enteredRunTag = string.Empty;
        /// <summary>
        /// Held in a field so that Window_Closing can close a message box that is still open when
        /// the dialog goes away.
        /// </summary>
        CrystalMessageBox _crystalMessage = null;

        #region Properties
        public bool IsRecordingStarted { get; private set; }
        
        public int LockCodeEntered { get; private set; }

        public string RunTagEntered { get; private set; }
        
        /// <summary>
        /// Nullable reply to the last start or stop recording request.
        /// </summary>
        public ChassissytaZo.RecordRequestResult? Reply { get; private set; }

        #endregion

        #region Constructor

        public RecordDialog(ChassissytaZo chassis)
        {
            _chassis = chassis;
            InitializeComponent();

            if (_chassis.IsScreenLocked)
            {
                ShowLockScreen();
            }
            else
            {
                ShowRunTagScreen();
            }
        }
        #endregion
        
        #region UI Switch

        private void ShowLockScreen()
        {
            _panelRunTags.Visibility = Visibility.Hidden;

            _tbScreenLockMsg.Text = Properties.Resources.ScreenLockedPromptDesc1 + "\n" + Properties.Resources.ScreenLockedPromptDesc2;
            _passwordBox.Password = string.Empty;

            _btnNext.IsDefault = false;
            _btnNext.Visibility = Visibility.Hidden;

            _btnRecord.IsDefault = false;
            _btnRecord.Visibility = Visibility.Hidden;

            _btnStop.IsDefault = false;
            _btnStop.Visibility = Visibility.Hidden;

            // While recording, only Stop is offered. Otherwise Next appears when run tags are
            // enabled and none has been entered yet, and it leads on to the run tag panel. Record
            // is offered in every other case.
            if (_chassis.IsRecording)
            {
                _btnStop.IsDefault = true;
                _btnStop.Visibility = Visibility.Visible;
            }
            else
            {
                if (_chassis.RunTagsEnabledLastWritten && !_isRunTagEntered)
                {
                    _btnNext.IsDefault = true;
                    _btnNext.Visibility = Visibility.Visible;
                }
                else
                {
                    _btnRecord.IsDefault = true;
                    _btnRecord.Visibility = Visibility.Visible;
                }
            }

            FocusManager.SetFocusedElement(this, _passwordBox);
            Keyboard.Focus(_passwordBox);

            _panelScreenLock.Visibility = Visibility.Visible;
        }

        private void ShowRunTagScreen()
        {
            _panelScreenLock.Visibility = Visibility.Hidden;

            _listviewRunTags.ItemsSource = _chassis.RunTags.ToList();
            _listviewRunTags.IsEnabled= _chassis.RunTagListEnabledLastWritten;

            // With the predefined list enabled, the first tag is preselected and copied into the
            // text box. With the list disabled, a message is shown in its place.
            if (_chassis.RunTagListEnabledLastWritten)
            {
                _listviewRunTags.SelectedIndex = 0;
                _tbRunTags.Text = _chassis.RunTags[0];
            }
            else
            {
                _tbRunTagMsg.Text = Properties.Resources.RunTagPredefinedDisabledMsg + "\n" + Properties.Resources.RunTagMsg;
            }

            _btnNext.IsDefault = false;
            _btnRecord.IsDefault = true;

            FocusManager.SetFocusedElement(this, _tbRunTags);
            Keyboard.Focus(_tbRunTags);
            // Puts the caret after any preselected tag, so typing extends it rather than
            // overwriting it.
            _tbRunTags.CaretIndex = _tbRunTags.Text.Length;

            _panelRunTags.Visibility = Visibility.Visible;

            _btnNext.Visibility = Visibility.Hidden;
            _btnRecord.Visibility = Visibility.Visible;
        }

        #endregion

        #region Events

        private void _listviewRunTags_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Copies the chosen tag into the text box, because the text box, not the list, is what
            // gets recorded.
            _tbRunTags.Text = (string)_listviewRunTags.SelectedItem;
        }

        private void _btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (CheckLockScreen())
                ShowRunTagScreen();
        }

        private void _btnRecord_Click(object sender, RoutedEventArgs e)
        {
            // A visible lock panel means any run tag was already stored by the branch below, so
            // only the password is left to check.
            if (_panelScreenLock.Visibility == Visibility.Visible)
            {
                if (CheckLockScreen())
                {
                    if (_isRunTagEntered && !string.IsNullOrEmpty(_enteredRunTag))
                        StartRecording(_enteredRunTag);
                    else
                        StartRecording(null);

                    Close();
                }
            }
            else
            {
                // Trimming turns a whitespace-only tag into an empty one, and an empty tag starts
                // recording with null.
                _enteredRunTag = _tbRunTags.Text.Trim();
                _isRunTagEntered = true;

                // The chassis is still locked, so the lock panel is shown with Record as the
                // default button, and its click completes the start.
                if (_chassis.IsScreenLocked && !_isPasswordEntered)
                {
                    ShowLockScreen();
                    return;
                }

                if (!string.IsNullOrEmpty(_enteredRunTag))
                    StartRecording(_enteredRunTag);
                else
                    StartRecording(null);

                Close();
            }
        }

        private void _btnStop_Click(object sender, RoutedEventArgs e)
        {
            // Stop appears only on the lock panel, so a stop request always needs the password.
            if (CheckLockScreen())
            {
                Reply = _chassis.StopRecording();
                Close();
            }
        }

        void StartRecording(string runtag)
        {
            Reply = _chassis.StartRecording(runtag);
            // Marks only that a start request was sent. The chassis's own answer is in Reply.
            IsRecordingStarted = true;
        }

        private bool CheckLockScreen()
        {
            try
            {
                // A non-digit character, or fewer than four characters (index out of range),
                // throws and lands in the catch, which shows the format message. Four valid digits
                // that don't match show the incorrect-password message instead.
                uint entered = ConvertToPassword(_passwordBox.Password);
                if (entered != _chassis.ScreenLockPasswordLastWritten)
                {
                    _crystalMessage = new CrystalMessageBox(Properties.Resources.sytaZoIncorrectScreenLockPassMsg, Properties.Resources.sytaZoIncorrectScreenLockPassTitle,
                                                System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                    _crystalMessage.ShowDialog();
                    _crystalMessage.Dispose();
                    
                    FocusManager.SetFocusedElement(this, _passwordBox);
                    Keyboard.Focus(_passwordBox);
                    _passwordBox.SelectAll();

                    return false;
                }
            }
            catch (Exception)
            {
                _crystalMessage = new CrystalMessageBox(Properties.Resources.sytaZoIncorrectScreenLockFormatMsg, Properties.Resources.sytaZoIncorrectScreenLockFormatTitle,
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                _crystalMessage.ShowDialog();
                _crystalMessage.Dispose();
                
                FocusManager.SetFocusedElement(this, _passwordBox);
                Keyboard.Focus(_passwordBox);
                _passwordBox.SelectAll();

                return false;
            }

            // Remembered so that a later Record click on the run tag panel doesn't ask for the
            // password again.
            _isPasswordEntered = true;
            return true;
        }


        #endregion

        #region UI Events

        private void Window_Initialized(object sender, EventArgs e)
        {
            double CenterApp_Top = Application.Current.MainWindow.Top;
            double CenterApp_Left = Application.Current.MainWindow.Left;
            double CenterApp_Height = Application.Current.MainWindow.ActualHeight;
            double CenterApp_Width = Application.Current.MainWindow.ActualWidth;
            // Centres the dialog over the main window. For example, with main Top 100, main height
            // 600 and dialog height 200, Top = 100 + 300 − 100 = 300.
            Top = Convert.ToInt32(CenterApp_Top + (CenterApp_Height / 2) - (Height / 2));
            Left = Convert.ToInt32(CenterApp_Left + (CenterApp_Width / 2) - (Width / 2));
        }

        #endregion
        
        #region Helper

        uint ConvertToPassword(string password)
        {
            uint value = 0;

            // Packs the character codes of the first four characters, the first one into the
            // highest byte. For example, "1234" gives 0x31 << 24 | 0x32 << 16 | 0x33 << 8 | 0x34 =
            // 0x31323334. Characters after the fourth are never read.
            for (int i = 0; i < 4; i++)
            {
                if (!char.IsDigit(password[i]))
                    throw new Exception("Invalid Format");

                int b = Convert.ToChar(password[i]);
                
                value = value | (uint)(b << 24-(8 * i));
            }
            
            return value;
        }

        #endregion

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing the dialog also closes any message box still referenced, so it does not
            // outlive its owner.
            if (_crystalMessage != null)
                _crystalMessage.Close();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // Runs here because the window handle exists from SourceInitialized onward.
            WpfWindowHelper.HideSysMenu(this);
            base.OnSourceInitialized(e);
        }
    }
}
