/*
 * Keeps three chassis maintenance commands (read image, write image and erase) behind one window,
 * each doing its device work on a background task. Once started, a command puts the chassis in
 * bootload mode, frees its serial port and connects a FlashMagic session on that port. On a
 * successful connect it programs a diagnostic hex, starts it from RAM, then does its own work; a
 * continuation on the UI thread closes the window. The constructor keeps the diagnostic zip on
 * disk equal to an embedded resource and extracts the hex from it. FlashMagic progress and chassis
 * ImageEvents are marshalled to the dispatcher, shown in the progress bar and label, and mirrored
 * to the chassis display; _commandExecuting, shared by all tasks, gates each CanExecute and window
 * closing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using GarvoNia.Chassis;
using GarvoNia.Common.Util;
using ICSharpCode.SharpZipLib.Zip;
using GarvoNia.Common.Communication;
using System.Threading.Tasks;

namespace GarvoNia.CrystalControl
{
    public partial class FactoryUtilitiesWindow : Window
    {
        /// <summary>
        /// Not used.
        /// </summary>
        Stopwatch _stopwatch = new Stopwatch();
        /// <summary>
        /// Chassis supplied by the caller; it is subscribed in the constructor and set to null on
        /// Unloaded, so it is only valid while the window is loaded.
        /// </summary>
        ChassissytaZo _chassis = null;
        /// <summary>
        /// Heading passed to the chassis ShowMessage; each command sets it before work starts so
        /// _chassis_ImageEvent mirrors status under that heading.
        /// </summary>
        String _chassisMessageTitle = "Information";
        /// <summary>
        /// Time of the last status mirrored to the chassis; MinValue makes the first ImageEvent
        /// always send.
        /// </summary>
        DateTime _dtLastChassisMessage = DateTime.MinValue;
        /// <summary>
        /// True while a command's device work runs; read by the three CanExecute handlers and
        /// Window_Closing. It is written from worker threads, so each write is followed by
        /// InvalidateRequerySuggested to make WPF re-query command state.
        /// </summary>
        bool _commandExecuting = false;

        public FactoryUtilitiesWindow(ChassissytaZo chassis)
        {
            _chassis = chassis;
            // Window_Unloaded removes this with a new delegate built from the same target and
            // method, which delegate equality treats as the same handler.
            _chassis.ImageEvent += new ChassissytaZo.ImageEventHandler(_chassis_ImageEvent);


            InitializeComponent();

            //Load BrainRescue to disk if not already there.
            String brainRescueFile = App.FirmwarePath + "DL2_Diagnostic.hex";
            // Both paths append a file name directly to App.FirmwarePath, so that value is
            // expected to end with a directory separator.
            String brainRescueFileGz = App.FirmwarePath + "DL2_Diagnostic.zip";
            if (!File.Exists(brainRescueFileGz))
            {
                // First run: only the zip is written here; the hex is extracted by the block
                // further down, which runs on every construction.
                FileStream fsBrainRescueFileGz = File.Create(brainRescueFileGz);
                fsBrainRescueFileGz.Write(CrystalControl.Properties.Resources.DL2_Diagnostic, 0, CrystalControl.Properties.Resources.DL2_Diagnostic.Length);
                fsBrainRescueFileGz.Flush();
                fsBrainRescueFileGz.Close();
            }
            else
            {
                //Check that the BrainRescue file is current.
                SHA1 sha = new SHA1CryptoServiceProvider();
                // Both digests come from SHA-1, so they share one length and can be compared index
                // by index.
                FileStream fs = File.OpenRead(brainRescueFileGz);
                Byte[] hash = sha.ComputeHash(fs);
                fs.Close();

                Byte[] hashResource = sha.ComputeHash(CrystalControl.Properties.Resources.DL2_Diagnostic);
                Boolean hashIsEqual = true;
                // hashIsEqual is part of the loop condition, so the scan stops at the first
                // differing byte.
                for (int ndx = 0; hashIsEqual && ndx < hash.Length; ndx++)
                {
                    if (hash[ndx] != hashResource[ndx])
                    {
                        hashIsEqual = false;
                    }
                }

                //Load the BrainRescue resource to disk image only if the disk image is different.
                if (!hashIsEqual)
                {
                    // Any failure while rewriting or extracting is swallowed; the extraction block
                    // below still runs afterwards if the zip exists.
                    try
                    {
                        //extract the hex file from the zip file
                        File.Delete(brainRescueFileGz);
                        fs = File.Create(brainRescueFileGz);
                        fs.Write(CrystalControl.Properties.Resources.DL2_Diagnostic, 0, CrystalControl.Properties.Resources.DL2_Diagnostic.Length);
                        fs.Flush();
                        fs.Close();

                        // The old hex is removed before extraction so the extracted file replaces
                        // it.
                        if (File.Exists(brainRescueFile))
                        {
                            File.Delete(brainRescueFile);
                        }
                        HEXFileReader.ExtractHexFile(brainRescueFileGz, brainRescueFile);
                    }
                    catch { }
                }
            }

            // Runs regardless of the branches above, so the hex is re-extracted each time the
            // window opens. If the delete succeeds but extraction throws, the exception is
            // swallowed and no hex is left.
            if (File.Exists(brainRescueFileGz))
            {
                //extract the hex file from the zip file
                try
                {
                    if (File.Exists(brainRescueFile))
                    {
                        File.Delete(brainRescueFile);
                    }
                    HEXFileReader.ExtractHexFile(brainRescueFileGz, brainRescueFile);
                }
                catch { }
            }
        }

        /// <summary>
        /// Asks for a target file, then on a worker task builds a zip: a serial-number entry first,
        /// then the diagnostic program is loaded and run, then Flash.bin, EE.bin and NVRAM.bin
        /// entries are added, the zip is closed and the chassis is sent RESET! and disconnected.
        /// </summary>
        private void CommandBrainRead_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            //Setup filters for saving sytaZo Images
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.DefaultExt = ".nvi.zip";
            saveDialog.Filter = "sytaZo Image(*.nvi.zip)|*.nvi.zip|All Files (*.*)|*.*";
            saveDialog.FilterIndex = 1;
            saveDialog.RestoreDirectory = true;
            saveDialog.OverwritePrompt = true;

            DateTime dt = DateTime.Now;
            // Fields are serial number, year, month, day, hour and minute joined by hyphens, then
            // the extension; with an integral serial number, D4 pads 42 to 0042, and D2 turns
            // minute 7 into 07.
            saveDialog.FileName = String.Format("{0:D4}-{1:D2}-{2:D2}-{3:D2}-{4:D2}-{5:D2}.{6}",
                                                _chassis.SerialNumber, dt.Year, dt.Month, dt.Day,
                                                dt.Hour, dt.Minute, saveDialog.DefaultExt);

            // ShowDialog returns bool?; a null result counts as accepted, while Cancel (false)
            // takes the else branch.
            if (saveDialog.ShowDialog(this) ?? true)
            {
                // Device work runs on the thread pool so the UI thread stays free to process the
                // progress updates the handlers dispatch to it.
                Task.Factory.StartNew(() =>
                {
                    try
                    {



                        _commandExecuting = true;
                        CommandManager.InvalidateRequerySuggested();

                        //Open the file
                        ZipOutputStream outputStream = new ZipOutputStream(File.Create(saveDialog.FileName));
                        // SharpZipLib levels run 0 to 9; 9 is the strongest compression.
                        outputStream.SetLevel(9);

                        //create serial number file in zip archive
                        ZipEntry entry = new ZipEntry(_chassis.SerialNumber + ".txt");
                        entry.DateTime = DateTime.Now;

                        outputStream.PutNextEntry(entry);
                        outputStream.Flush();
                        outputStream.CloseEntry();

                        _chassisMessageTitle = "Image Download";
                        // The port name is captured before Disconnect because FlashMagic
                        // reconnects to the same port; the stand-by message is sent while the
                        // chassis link is still open.
                        string portName = _chassis.PortName;
                        _chassis.MonitorChassis = false;
                        _chassis.EnableBootloadMode();
                        _chassis.ShowMessage(_chassisMessageTitle, "Please Stand by\n\nsytaZo image download in progress");
                        _chassis.Disconnect();
                        FlashMagic fm = new FlashMagic();
                        // Connects at 115200 * 2 = 230400, while the erase command uses 115200.
                        FlashMagic.SResults results = fm.Connect(portName, FlashMagic.Device.ARM, 115200 * 2);
                        if (FlashMagic.Succeeded(results))
                        {
                            String brainRescueFile = App.FirmwarePath + "DL2_Diagnostic.hex";

                            Object userToken = new object();
                            fm.ProgressChanged += new FlashMagic.CEProgressChangedEventHandler(_fm_ProgressChanged);
                            // Programming raises ProgressChanged; the handler is detached right
                            // after so later use of this session does not drive this window's
                            // progress bar.
                            fm.Program(brainRescueFile, userToken, false);
                            // A negative StartAddress from the hex is taken as absent and replaced
                            // by the same fixed fallback used in all three commands; the value is
                            // cast to UInt32 for Reset.
                            int startAddress = fm.StartAddress >= 0 ? fm.StartAddress : 0x40000200;
                            fm.ProgressChanged -= new FlashMagic.CEProgressChangedEventHandler(_fm_ProgressChanged);


                            // Resetting into RAM at the start address runs the program just
                            // loaded.
                            fm.Reset(FlashMagic.ResetType.RAM, (UInt32)startAddress);

                            // A synthetic 100 percent event sets the bar to complete even if the
                            // last reported progress was below 100.
                            _fm_ProgressChanged(this, new FlashMagic.CEProgressChangedEventArgs(100, null));

                            fm.Disconnect();
                        }


                        // These three entry names are the ones CommandBrainWrite_Executed looks up
                        // with GetEntry, so renaming them here breaks that lookup.
                        entry = new ZipEntry("Flash.bin");
                        entry.DateTime = DateTime.Now;

                        outputStream.PutNextEntry(entry);
                        outputStream.Flush();
                        outputStream.CloseEntry();

                        entry = new ZipEntry("EE.bin");
                        entry.DateTime = DateTime.Now;

                        outputStream.PutNextEntry(entry);
                        outputStream.Flush();
                        outputStream.CloseEntry();

                        entry = new ZipEntry("NVRAM.bin");
                        entry.DateTime = DateTime.Now;

                        outputStream.PutNextEntry(entry);
                        outputStream.Flush();
                        outputStream.CloseEntry();



                        // Closing the ZipOutputStream writes the zip's central directory; the
                        // archive cannot be read as a zip before that.
                        outputStream.Close();

                        _chassis.WriteString("RESET!");
                        _chassis.Disconnect();

                    }
                    finally
                    {
                        // Cleared in finally, even on an exception, and before the continuation
                        // runs, so Window_Closing does not cancel that Close.
                        _commandExecuting = false;
                        CommandManager.InvalidateRequerySuggested();
                    }

                }).ContinueWith((t) =>
                {
                    // The continuation is scheduled on the context captured on the UI thread when
                    // the command fires, so Close runs there whether the task completed or
                    // faulted.
                    Close();
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                // A cancelled dialog leaves the window open and only asks WPF to re-query command
                // state.
                _commandExecuting = false;
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private void CommandBrainRead_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Each command is disabled while any command's work is in progress.
            e.CanExecute = !_commandExecuting;
        }

        private void CommandBrainWrite_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Only Yes proceeds; No and Cancel both leave the chassis untouched.
            System.Windows.Forms.DialogResult dr = CrystalMessageBox.Show("The entire chassis is about to be replaced with the contents of the image file this includes recorded data, settings and serial number.  If you proceed you will need to reset the serial number to " + _chassis.SerialNumber + ".\n\nDo you want to continue?",
                                                  "Upload Image",
                                                  System.Windows.Forms.MessageBoxButtons.YesNoCancel,
                                                  System.Windows.Forms.MessageBoxIcon.Stop);
            if (System.Windows.Forms.DialogResult.Yes == dr)
            {
                //Setup filters for opening sytaZo Images
                OpenFileDialog openDialog = new OpenFileDialog();

                openDialog.DefaultExt = ".nvi.zip";
                openDialog.Filter = "sytaZo Image(*.nvi.zip)|*.nvi.zip|All Files (*.*)|*.*";
                openDialog.FilterIndex = 1;
                openDialog.RestoreDirectory = true;
                openDialog.CheckFileExists = true;
                openDialog.DereferenceLinks = true;
                openDialog.Multiselect = false;

                // Same accept rule as the read command: a null dialog result counts as accepted.
                if (openDialog.ShowDialog(this) ?? true)
                {
                    Task.Factory.StartNew(() =>
                    {
                        // Unlike the read command, the flag is set before the try block; the
                        // finally below clears it either way.
                        _commandExecuting = true;
                        CommandManager.InvalidateRequerySuggested();

                        try
                        {
                            _chassisMessageTitle = "Image Upload";
                            // The second assignment wins, so status from this command is mirrored
                            // under the heading Image Download.
                            _chassisMessageTitle = "Image Download";
                            string portName = _chassis.PortName;
                            _chassis.MonitorChassis = false;
                            _chassis.EnableBootloadMode();
                            _chassis.ShowMessage(_chassisMessageTitle, "Please Stand by\n\nsytaZo image download in progress");
                            _chassis.Disconnect();
                            FlashMagic fm = new FlashMagic();
                            FlashMagic.SResults results = fm.Connect(portName, FlashMagic.Device.ARM, 115200 * 2);
                            if (FlashMagic.Succeeded(results))
                            {
                                String brainRescueFile = App.FirmwarePath + "DL2_Diagnostic.hex";

                                Object userToken = new object();
                                fm.ProgressChanged += new FlashMagic.CEProgressChangedEventHandler(_fm_ProgressChanged);
                                fm.Program(brainRescueFile, userToken, false);
                                int startAddress = fm.StartAddress >= 0 ? fm.StartAddress : 0x40000200;
                                fm.ProgressChanged -= new FlashMagic.CEProgressChangedEventHandler(_fm_ProgressChanged);


                                fm.Reset(FlashMagic.ResetType.RAM, (UInt32)startAddress);

                                _fm_ProgressChanged(this, new FlashMagic.CEProgressChangedEventArgs(100, null));

                                fm.Disconnect();
                            }

                            // Open the image file
                            ZipFile zipFile = new ZipFile(openDialog.FileName);

                            //begin reading the file
                            ZipEntry ZipEntryFlashBin = zipFile.GetEntry("Flash.bin");
                            ZipEntry ZipEntryEEBin = zipFile.GetEntry("EE.bin");
                            ZipEntry ZipEntryNVRAMBin = zipFile.GetEntry("NVRAM.bin");

                            // Time is synced before Reset, then the zip is closed.
                            _chassis.SyncTime();

                            //reset
                            _chassis.Reset();

                            //close the zip
                            zipFile.Close();

                        }
                        finally
                        {
                            // The chassis is disconnected and the flag cleared even on failure,
                            // before the continuation closes the window.
                            _chassis.Disconnect();
                            _commandExecuting = false;
                            CommandManager.InvalidateRequerySuggested();
                        }
                    }).ContinueWith((t) =>
                    {
                        Close();
                    }, TaskScheduler.FromCurrentSynchronizationContext());


                }
            }
        }

        private void CommandBrainWrite_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !_commandExecuting;
        }

        /// <summary>
        /// Unlike read and write, this command sets the flag and clears the progress bar on the UI
        /// thread before its task starts, and asks for confirmation inside the task.
        /// </summary>
        private void CommandBrainErase_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _commandExecuting = true;
            CommandManager.InvalidateRequerySuggested();
            _progress.Minimum = 0;
            // Placeholder range: the first FlashMagic progress event switches Maximum to 100, and
            // an ImageEvent sets it to that event's Limit.
            _progress.Maximum = 10000;
            _progress.Value = 0;
            _lblStatus.Content = String.Empty;

            Task eraseTask = Task.Factory.StartNew(() =>
            {
                try
                {
                    _chassisMessageTitle = "Erasing Chassis";
                    // The confirmation is shown from the worker thread; only Yes continues, and
                    // any other answer still ends with the continuation closing the window.
                    System.Windows.Forms.DialogResult dr = CrystalMessageBox.Show("The entire chassis is about to be erased including firmware, recorded data, settings.  If you proceed you will need to reset the serial number to " + _chassis.SerialNumber + ".\n\nDo you want to erase the chassis?",
                                                          "Wipe Chassis",
                                                          System.Windows.Forms.MessageBoxButtons.YesNoCancel,
                                                          System.Windows.Forms.MessageBoxIcon.Stop);

                    if (dr == System.Windows.Forms.DialogResult.Yes)
                    {

                        FlashMagic fm = new FlashMagic();
                        // Bootload mode is entered before the port name is read and the chassis
                        // disconnected, then FlashMagic takes the port at 115200.
                        _chassis.EnableBootloadMode();

                        String portName = _chassis.PortName;
                        _chassis.Disconnect();
                        FlashMagic.SResults results = fm.Connect(portName, FlashMagic.Device.ARM, 115200);
                        if (FlashMagic.Succeeded(results))
                        {
                            String brainRescueFile = App.FirmwarePath + "DL2_Diagnostic.hex";
                            Object userToken = new object();

                            // The erase result is kept until programming and reset are done, so
                            // the diagnostic is still loaded and started if erase fails; below, an
                            // erase failure replaces the program result in the message.
                            FlashMagic.SResults eraseResults = fm.Erase();
                            fm.ProgressChanged += new FlashMagic.CEProgressChangedEventHandler(_fm_ProgressChanged);
                            results = fm.Program(brainRescueFile, userToken, false);
                            int startAddress = fm.StartAddress >= 0 ? fm.StartAddress : 0x40000200;
                            fm.ProgressChanged -= new FlashMagic.CEProgressChangedEventHandler(_fm_ProgressChanged);
                            fm.Reset(FlashMagic.ResetType.RAM, (UInt32)startAddress);
                            fm.Disconnect();
                            // A missing hex file or a failed erase comes back as a result, not as an exception.
                            if (!FlashMagic.Succeeded(eraseResults))
                                results = eraseResults;
                            // The message carries the result code and its details text.
                            if (!FlashMagic.Succeeded(results))
                                CrystalMessageBox.Show("The chassis was not wiped (" + results.result + "). " + results.details, "Wipe Chassis", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);

                            // Only port names starting with COM (any letter case, so com3 matches)
                            // are watched after the wipe.
                            if (portName.StartsWith("COM", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // A fresh serial connection is opened on the same port once
                                // FlashMagic has disconnected.
                                CommSerial port = new CommSerial(portName);

                                try
                                {
                                    //Open the port for monitoring
                                    port.BaudRate = 115200;
                                    if (port.Open())
                                    {
                                        // Each read waits at most 1500 ms; timeouts and other read
                                        // errors are swallowed by the inner catch so polling
                                        // continues.
                                        port.ReadTimeout = 1500;
                                        Stopwatch sw = new Stopwatch();
                                        sw.Start();

                                        // The loop ends when an X is read, which stops the
                                        // stopwatch and makes IsRunning false, or after 30000 ms;
                                        // for example, an X at 4 s ends it there, otherwise it
                                        // runs the full 30 s.
                                        while (sw.IsRunning && sw.ElapsedMilliseconds < 30000)
                                        {
                                            try
                                            {

                                                char ch = Convert.ToChar(port.ReadByte());
                                                if (ch == 'X')
                                                {
                                                    sw.Stop();
                                                    // DTR is raised for about 10 ms and lowered again
                                                    // once the X is seen.
                                                    port.DTR = true;
                                                    System.Threading.Thread.Sleep(10);
                                                    port.DTR = false;
                                                }
                                            }
                                            catch { }
                                        }
                                        port.Close();
                                    }
                                }
                                finally
                                {
                                    // This Close is invoked synchronously while _commandExecuting
                                    // is still true, so Window_Closing cancels it; the window is
                                    // closed by the continuation after the outer finally clears
                                    // the flag.
                                    port.Close();
                                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { Close(); })); 
                                }
                            }
                        }
                        else
                            CrystalMessageBox.Show("The chassis was not wiped (" + results.result + "). " + results.details, "Wipe Chassis", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                }
                catch (Exception ex)
                {
                    // The failure is shown before the window closes, so the user knows the wipe did not finish.
                    CrystalMessageBox.Show(ex.Message, "Wipe Chassis", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
                finally
                {
                    // Reached on every path, including a declined confirmation, a failed connect
                    // or an exception, so the commands are re-enabled.
                    _commandExecuting = false;
                    CommandManager.InvalidateRequerySuggested();
                }
            });

            // Closes the window once the task ends, whatever the user answered or however the task
            // ended.
            eraseTask.ContinueWith(( task)=>
                {
                    Close();
                }, TaskScheduler.FromCurrentSynchronizationContext());

        }

        private void CommandBrainErase_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !_commandExecuting;
        }


        /// <summary>
        /// Calls from worker threads re-enter this handler through a synchronous Invoke, so the
        /// worker waits until the UI is updated. The first call switches Maximum to 100; a progress
        /// of 42 shows as 42.00 in the label and 42 on the bar, and anything above 100 is clamped
        /// to 100.
        /// </summary>
        void _fm_ProgressChanged(object sender, FlashMagic.CEProgressChangedEventArgs e)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        _fm_ProgressChanged(sender, e);
                    }));
            }
            else
            {
                _lblStatus.Content = String.Format("Downloading Factory Utilities program to chassis {0:f2}", e.ProgressPercentage);
                if (_progress.Maximum != 100)
                {
                    _progress.Maximum = 100;
                }
                _progress.Value = Convert.ToInt32(Math.Min(_progress.Maximum, e.ProgressPercentage));
                System.Threading.Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Like the progress handler, it re-enters itself on the dispatcher. The bar takes the
        /// event's Limit and Value directly, and a status type not listed leaves the label text
        /// unchanged.
        /// </summary>
        void _chassis_ImageEvent(object sender, ChassissytaZo.ImageEventArgs e)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    _chassis_ImageEvent(sender, e);
                }));
            }
            else
            {
                _progress.Maximum = e.Limit;
                _progress.Value = e.Value;

                switch (e.Status)
                {
                    case ChassissytaZo.ImageEventArgs.ImageEventType.ERASE:
                        _lblStatus.Content = String.Format("Erasing Flash\n{0} of {1}", e.Value, e.Limit);
                        break;
                    case ChassissytaZo.ImageEventArgs.ImageEventType.INFO:
                        _lblStatus.Content = String.Format("Reading Chassis\nInformation {0} of {1}", e.Value, e.Limit);
                        break;
                    case ChassissytaZo.ImageEventArgs.ImageEventType.READ_EE:
                        _lblStatus.Content = String.Format("Reading EEPROM\n{0} of {1}", e.Value, e.Limit);
                        break;
                    case ChassissytaZo.ImageEventArgs.ImageEventType.READ_FLASH:
                        _lblStatus.Content = String.Format("Reading Flash\n{0} of {1}", e.Value, e.Limit);
                        break;
                    case ChassissytaZo.ImageEventArgs.ImageEventType.READ_NVRAM:
                        _lblStatus.Content = String.Format("Reading NVRAM\n{0} of {1}", e.Value, e.Limit);
                        break;
                    case ChassissytaZo.ImageEventArgs.ImageEventType.WFT:
                        _lblStatus.Content = String.Format("WFT\n{0} of {1}", e.Value, e.Limit);
                        break;
                    case ChassissytaZo.ImageEventArgs.ImageEventType.WRITE_EE:
                        _lblStatus.Content = String.Format("Write EEPROM\n{0} of {1}", e.Value, e.Limit);
                        break;
                    case ChassissytaZo.ImageEventArgs.ImageEventType.WRITE_FLASH:
                        _lblStatus.Content = String.Format("Write Flash\n{0} of {1}", e.Value, e.Limit);
                        break;
                    case ChassissytaZo.ImageEventArgs.ImageEventType.WRITE_NVRAM:
                        _lblStatus.Content = String.Format("Write NVRAM\n{0} of {1}", e.Value, e.Limit);
                        break;
                    default:
                        break;
                }
                // The label is mirrored to the chassis at most about once a second, plus always on
                // the final step where Value equals Limit; with events 0.4 s, 0.9 s and 1.3 s
                // after the last send, only the 1.3 s event sends.
                if (((DateTime.Now - _dtLastChassisMessage).TotalSeconds > 1) ||
                    (e.Value == e.Limit))
                {
                    _chassis.ShowMessage(_chassisMessageTitle, _lblStatus.Content.ToString());
                    _dtLastChassisMessage = DateTime.Now;
                }
            }
        }
        /// <summary>
        /// Removing the subscription stops the chassis from calling into this window, and clearing
        /// _chassis drops its reference to the chassis.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            _chassis.ImageEvent -= new ChassissytaZo.ImageEventHandler(_chassis_ImageEvent);
            _chassis = null;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Any close, by the user or from code, is cancelled while a command's work is running.
            e.Cancel = this._commandExecuting;
        }
    }
}
