/*
 * Shows each gauge the chassis manager finds as a small panel with a Select button, and raises
 * ConnectChassisEvent with the chassis the user picks. Scan status events drive the status text
 * and rebuild the list, while chassis events add, update or remove gauge panels. The controls of
 * each gauge panel are cloned from a reference panel laid out in the designer; the constructor
 * copies that layout into _refProperties and then disposes the template. Both event handlers
 * re-invoke themselves on the UI thread before touching controls, and _gaugesFound tracks how many
 * panels should be on screen.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GarvoNia.Chassis;
using GarvoNia.Chassis.Common;
using GarvoNia.Modules.sytaZoModules;
using GarvoNia.Common.Util;

namespace GarvoNia.CrystalControl
{
      public partial class SelectGaugeForm : Form
      {
            /// <summary>
            /// Kept as one delegate instance so the same handler can be detached and reattached to
            /// ChassisEvent at the start of each scan and detached again when a gauge is selected.
            /// </summary>
            private ChassisManager.ChassisEventHandler _chassisEventHandler;
            ChassisManager _chassisManager;
            /// <summary>
            /// Incremented on Added, decremented on Removed and on scan Error for a listed port,
            /// reset when a scan starts, and read on Complete to choose the status text.
            /// </summary>
            private int _gaugesFound = 0;
            /// <summary>
            /// Raised from _btnGauge_Click with the chassis tagged on the clicked Select button;
            /// the form itself does not connect.
            /// </summary>
            public delegate void ConnectChassisEventHandler(object sender, ChassisBase chassis);
            public event ConnectChassisEventHandler ConnectChassisEvent;
            /// <summary>
            /// Match the handler signatures so Control.Invoke can call the same handler again on
            /// the UI thread.
            /// </summary>
            private delegate void ScanStatusDelegate(object sender, ChassisManager.ScanStatusEventArgs e);
            private delegate void ChassisEventDelegate(object sender, ChassisManager.ChassisEventArgs e);

            /// <summary>
            /// Expects a manager that has not yet started scanning for this form; chassis events
            /// are only listened to after the first Started status arrives.
            /// </summary>
            public SelectGaugeForm(ChassisManager chassisManager)
            {
                  InitializeComponent();
                  _chassisManager = chassisManager;
                  // Adds this chassis type to the manager's scan filter, so the scans that follow
                  // include it.
                  _chassisManager.ScanFilter.Add(typeof(ChassissytaZo));
                  // The handler is only created here; it is attached in the Started branch of
                  // _chassisManager_ScanEvent, so chassis events that arrive before a scan starts
                  // are not seen.
                  _chassisEventHandler = new ChassisManager.ChassisEventHandler(_chassisManager_ChassisEvent);
                  _chassisManager.ScanEvent += new ChassisManager.ScanStatusEventHandler(_chassisManager_ScanEvent);

                  //Set up ChassisReference panel
                  _refProperties.panelBorderStyle = _pnReference.BorderStyle;
                  // Copies the designer's reference panel, image, labels and button geometry into
                  // _refProperties, so that every gauge panel built later looks like the template.
                  _refProperties.panelSize = new Size(_pnReference.Width, _pnReference.Height);
                  _refProperties.panelBackColor = _pnReference.BackColor;
                  _refProperties.imageSizeMode = _pbImageReference.SizeMode;
                  _refProperties.imageSize = new Size(_pbImageReference.Width, _pbImageReference.Height);
                  _refProperties.imageLocation = _pbImageReference.Location;
                  _refProperties.lblChassisSize = new Size(_lblChassisRef.Width, _lblChassisRef.Height);
                  _refProperties.lblChassisLocation = _lblChassisRef.Location;
                  _refProperties.lblUpperSize = new Size(_lblUpperRef.Width, _lblUpperRef.Height);
                  _refProperties.lblUpperLocation = _lblUpperRef.Location;
                  _refProperties.lblLowerSize = new Size(_lblLowerRef.Width, _lblLowerRef.Height);
                  _refProperties.lblLowerLocation = _lblLowerRef.Location;
                  _refProperties.lblBAROSize = new Size(_lblBARORef.Width, _lblBARORef.Height);
                  _refProperties.lblBAROLocation = _lblBARORef.Location;
                  _refProperties.btnSelectSize = new Size(_btnSelectReference.Width, _btnSelectReference.Height);
                  _refProperties.btnSelectLocation = _btnSelectReference.Location;
                  _refProperties.btnSelectText = _btnSelectReference.Text;
                  // After the layout is copied, the template controls are disposed and their
                  // fields set to null, so _panelGauges starts with no children and the fields
                  // must not be used again.
                  _pnReference.Dispose();
                  _pnReference = null;
                  _pbImageReference.Dispose();
                  _pbImageReference = null;
                  _lblChassisRef.Dispose();
                  _lblChassisRef = null;
                  _lblUpperRef.Dispose();
                  _lblUpperRef = null;
                  _lblLowerRef.Dispose();
                  _lblLowerRef = null;
                  _lblBARORef.Dispose();
                  _lblBARORef = null;
                  _btnSelectReference.Dispose();
                  _btnSelectReference = null;
            }

            #region Chassis Manager Event Handlers

            /// <summary>
            /// Runs on whichever thread the manager raises ScanEvent; every control update happens
            /// after the thread check.
            /// </summary>
            void _chassisManager_ScanEvent(object sender, ChassisManager.ScanStatusEventArgs e)
            {
                  if (this.InvokeRequired)
                  {
                        // Invoke is synchronous, so the scanning thread waits until the UI thread
                        // has handled the status.
                        this.Invoke(new ScanStatusDelegate(_chassisManager_ScanEvent), new Object[] { sender, e });
                        return;
                  }


                  switch (e.Status)
                  {
                        // e.Text carries the port name here; the panel for that port, if one is
                        // listed, is taken out of the list and the gauge count lowered.
                        case ChassisManager.ScanStatus.Error: //Scanning COM Port Error,
                              Panel errorPanel = FindComPortPanel(e.Text);
                              if (errorPanel != null)
                              {
                                    _panelGauges.Controls.Remove(errorPanel);
                                    errorPanel.Controls.Clear();
                                    _gaugesFound--;
                              }
                              break;

                        case ChassisManager.ScanStatus.Started: //Scanning Started
                              //Empty Gauge Panel.  Remove ScanOkay handler, clear panel, add ScanOkay handler
                              //Client may have added ScanEvent in ScanOkay handler
                              _gaugesFound = 0;
                              // Detaching before clearing and reattaching afterwards means a scan
                              // started again from inside a handler does not subscribe the same
                              // delegate twice, since removing an absent handler is harmless.
                              _chassisManager.ChassisEvent -= _chassisEventHandler;
                              // Clear removes the panels without disposing them, so each is
                              // disposed first with its controls.
                              for (int i = _panelGauges.Controls.Count - 1; i >= 0; i--)
                                    _panelGauges.Controls[i].Dispose();
                              _panelGauges.Controls.Clear();
                              _chassisManager.ChassisEvent += _chassisEventHandler;
                              // Started and Scanning set the same text; only Started also resets
                              // the list.
                              _lblStatus.Text = Properties.Resources.LookingForGauges;
                              break;

                        case ChassisManager.ScanStatus.Scanning: //Scanning. Look for Gauges
                              _lblStatus.Text = Properties.Resources.LookingForGauges;
                              break;

                        // A gauge's Select button starts disabled when its panel is added; it is
                        // enabled and focused only once the scan reports this port, named in
                        // e.Text, as okay.
                        case ChassisManager.ScanStatus.ScanOkay: //Scanning Okay for string
                              Panel offPanel = FindComPortPanel(e.Text);
                              if (offPanel != null)
                              {
                                    Control selectControl = offPanel.Controls["Select"];
                                    if (selectControl is Button)
                                    {
                                          selectControl.Enabled = true;
                                          selectControl.Focus();
                                    }
                              }
                              break;

                        case ChassisManager.ScanStatus.Complete: //Scanning Complete
                              // For example, two gauges added and none removed gives GaugesFound;
                              // any count other than 0 or 1 takes the default text.
                              switch (_gaugesFound)
                              {
                                    case 0:
                                          _lblStatus.Text = Properties.Resources.NoGaugesFound;
                                          break;
                                    case 1:
                                          _lblStatus.Text = Properties.Resources.GaugeFound;
                                          break;
                                    default:
                                          _lblStatus.Text = Properties.Resources.GaugesFound;
                                          break;
                              }
                              break;
                  }
                  // Refresh repaints the label at once instead of waiting for the next paint
                  // message, and InvalidateRequerySuggested asks the WPF CommandManager to
                  // re-evaluate command CanExecute state.
                  _lblStatus.Refresh();
                  System.Windows.Input.CommandManager.InvalidateRequerySuggested();
            }

            /// <summary>
            /// Handles gauge add, change and remove; panels are matched to chassis through the Tag
            /// set on each gauge panel.
            /// </summary>
            void _chassisManager_ChassisEvent(object sender, ChassisManager.ChassisEventArgs e)
            {
                  if (this.InvokeRequired)
                  {
                        this.Invoke(new ChassisEventDelegate(_chassisManager_ChassisEvent), new Object[] { sender, e });
                        return;
                  }
                  switch (e.Event)
                  {
                        case ChassisManager.ChassisEventArgs.ChassisEvent.Added:
                              _gaugesFound++;
                              // absPosition ends as the child index of the first panel, in
                              // collection order, whose COM number is greater than the new port;
                              // if no panel qualifies it stays -1, the end. TCP ports are parsed
                              // for the number too, but only COM panels are compared.
                              int absPosition = -1;

                              // Paired with ResumeLayout at the end of the case, so the flow panel
                              // lays out once after the new panel is inserted.
                              _panelGauges.SuspendLayout();
                              
                              //Sort the ComPorts before they are added in chassis accessor - this way the COM ports will always be in sorted order also in the GUI
                              if (e.Chassis.GetPortName().StartsWith("COM", StringComparison.InvariantCultureIgnoreCase)
                                    || e.Chassis.GetPortName().StartsWith("TCP", StringComparison.InvariantCultureIgnoreCase))
                              {
                                    // Takes everything after the three-letter prefix as the port
                                    // number, e.g. "COM12" gives 12; a remainder that is not an
                                    // integer makes Convert.ToInt32 throw.
                                    int port = Convert.ToInt32(e.Chassis.GetPortName().Substring(3));
                                    foreach (Control gauge in _panelGauges.Controls)
                                    {
                                          if (gauge is Panel && gauge.Tag is ChassisBase)
                                          {
                                                IChassisModular chassisAccessor = (IChassisModular)gauge.Tag;
                                                if (chassisAccessor.GetPortName().StartsWith("COM", StringComparison.InvariantCultureIgnoreCase))
                                                {
                                                      int panelPort = Convert.ToInt32(chassisAccessor.GetPortName().Substring(3));
                                                      // Example: panels for COM3 and COM7 and a new COM5;
                                                      // 5 < 3 fails, 5 < 7 holds, so absPosition becomes
                                                      // COM7's index 1 and the new panel is placed before
                                                      // it.
                                                      if (port < panelPort)
                                                      {
                                                            absPosition = _panelGauges.Controls.GetChildIndex(gauge);
                                                            break;
                                                      }
                                                }
                                          }
                                    }
                              }
                              else
                              {
                                    // Uses the count before the new panel is added; with an empty
                                    // list this is -1, and with two panels it is 1, the index the
                                    // last existing panel held.
                                    absPosition = _panelGauges.Controls.Count - 1;
                              }

                              // Each gauge panel and its children carry the chassis in Tag, which
                              // FindGaugePanel, FindComPortPanel and _btnGauge_Click rely on.
                              Panel pGauge = new Panel();
                              pGauge.Tag = e.Chassis;
                              pGauge.BorderStyle = _refProperties.panelBorderStyle;
                              pGauge.Size = _refProperties.panelSize;
                              pGauge.BackColor = _refProperties.panelBackColor;

                              PictureBox pbGauge = new PictureBox();
                              pbGauge.Tag = e.Chassis;
                              // Control names are the keys the Changed branch switches on and the
                              // ScanOkay branch looks up, so they must stay in step with those
                              // strings.
                              pbGauge.Name = "ChassisImage";
                              pbGauge.Image = e.Chassis.Image;
                              pbGauge.SizeMode = _refProperties.imageSizeMode;
                              pbGauge.Size = _refProperties.imageSize;

                              Label lblChassis = new Label();
                              lblChassis.Tag = e.Chassis;
                              lblChassis.Name = "ChassisDescription";
                              lblChassis.Size = _refProperties.lblChassisSize;
                              lblChassis.Text = String.Format("SN: {0}", e.Chassis.SerialNumber);
                              if (e.Chassis.GetPortName().StartsWith("TCP", StringComparison.InvariantCultureIgnoreCase))
                                    lblChassis.Text += " SIM";

                              Label lblUpperM = null;
                              // Starts as a new unnamed label, so for a chassis that is not
                              // ChassissytaZo a blank label is still added at the lower-label
                              // position; only the ChassissytaZo branch replaces it with the named
                              // one.
                              Label lblLowerM = new Label();
                              Label lblBARO = null;
                              if (e.Chassis is ChassissytaZo)
                              {
                                    lblUpperM = new Label();
                                    lblUpperM.Tag = e.Chassis;
                                    lblUpperM.Name = "UpperDescription";
                                    lblUpperM.Size = _refProperties.lblUpperSize;
                                    // Modules[1] is shown as the upper module and Modules[0] as
                                    // the lower one, so a ChassissytaZo chassis needs at least two
                                    // modules here.
                                    lblUpperM.Text = String.Format("Upper: {0}", e.Chassis.Modules[1].Model);

                                    lblLowerM = new Label();
                                    lblLowerM.Tag = e.Chassis;
                                    lblLowerM.Name = "LowerDescription";
                                    lblLowerM.Size = _refProperties.lblLowerSize;
                                    lblLowerM.Text = String.Format("Lower: {0}", e.Chassis.Modules[0].Model);

                                    // Has no Tag and starts hidden; only a Changed event that
                                    // meets the firmware conditions makes it visible.
                                    lblBARO = new Label();
                                    lblBARO.Name = "BARODescription";
                                    lblBARO.Size = _refProperties.lblBAROSize;
                                    lblBARO.Visible = false;
                              }

                              Button btnGauge = new Button();
                              btnGauge.Tag = e.Chassis;
                              btnGauge.Name = "Select";
                              btnGauge.Click += new EventHandler(_btnGauge_Click);
                              btnGauge.Text = _refProperties.btnSelectText;
                              btnGauge.Size = _refProperties.btnSelectSize;
                              // Stays disabled until a ScanOkay status names this gauge's port.
                              btnGauge.Enabled = false;

                              pGauge.Controls.Add(pbGauge);
                              pGauge.Controls.Add(lblChassis);
                              if (lblUpperM != null) pGauge.Controls.Add(lblUpperM);
                              if (lblLowerM != null) pGauge.Controls.Add(lblLowerM);
                              if (lblBARO != null) pGauge.Controls.Add(lblBARO);
                              pGauge.Controls.Add(btnGauge);
                              // Locations are set after the controls join the panel, using the
                              // positions copied from the template.
                              pbGauge.Location = _refProperties.imageLocation;
                              lblChassis.Location = _refProperties.lblChassisLocation;
                              if (lblUpperM != null) lblUpperM.Location = _refProperties.lblUpperLocation;
                              if (lblLowerM != null) lblLowerM.Location = _refProperties.lblLowerLocation;
                              if (lblBARO != null) lblBARO.Location = _refProperties.lblBAROLocation;
                              btnGauge.Location = _refProperties.btnSelectLocation;

                              _panelGauges.Controls.Add(pGauge);
                              // A child index of -1 moves the control to the end of the
                              // collection, so unmatched COM ports are appended.
                              _panelGauges.Controls.SetChildIndex(pGauge, absPosition);

                              _panelGauges.ResumeLayout();
                              break;

                        case ChassisManager.ChassisEventArgs.ChassisEvent.Changed:
                              // Matches by chassis equality rather than port name; a chassis with
                              // no listed panel is ignored.
                              Panel foundGaugePanel = FindGaugePanel(e.Chassis);
                              if (foundGaugePanel != null)
                              {
                                    // Re-enables the whole panel each time the chassis reports a
                                    // change.
                                    foundGaugePanel.Enabled = true;
                                    //If the gauge state or firmware version changes, enable selection and update controls
                                    foreach (Control control in foundGaugePanel.Controls)
                                    {
                                          switch (control.Name)
                                          {
                                                case "Select":
                                                      //always allow selection of the sleeping gauge
                                                      break;
                                                case "ChassisImage":
                                                      ((PictureBox)control).Image = e.Chassis.Image;
                                                      break;
                                                case "ChassisDescription":
                                                      ((Label)control).Text = String.Format("SN: {0}", e.Chassis.SerialNumber);
                                                      if (e.Chassis.GetPortName().StartsWith("TCP", StringComparison.InvariantCultureIgnoreCase))
                                                            ((Label)control).Text += " SIM";
                                                      break;
                                                // Only a Ready chassis shows the upper model; any
                                                // other state blanks the label.
                                                case "UpperDescription":
                                                      if (e.Chassis.State == ChassisBase.ChassisState.Ready)
                                                            ((Label)control).Text = String.Format("Upper: {0}", e.Chassis.Modules[1].Model);
                                                      else
                                                            ((Label)control).Text = string.Empty;
                                                      break;
                                                // Ready shows the model, BadFirmware and GaugeOff
                                                // get their own text, and any other state leaves the
                                                // previous text in place.
                                                case "LowerDescription":
                                                      if (e.Chassis.State == ChassisBase.ChassisState.Ready)
                                                            ((Label)control).Text = String.Format("Lower: {0}", e.Chassis.Modules[0].Model);
                                                      else
                                                      {
                                                            if (e.Chassis.State == ChassisBase.ChassisState.BadFirmware)
                                                                  ((Label)control).Text = "Firmware Corrupt";
                                                            else if (e.Chassis.State == ChassisBase.ChassisState.GaugeOff)
                                                                  ((Label)control).Text = "Off";
                                                      }
                                                      break;
                                                case "BARODescription":
                                                      // Only ChassissytaZo chassis have this label, since
                                                      // the Added branch creates it for no other type.
                                                      if (!(e.Chassis is ChassissytaZo))
                                                            break;
                                                      try
                                                      {
                                                            ChassissytaZo sytaZoChassis;
                                                            string lblBAROValue;
                                                            ModulesytaZo baroModule;

                                                            sytaZoChassis = e.Chassis as ChassissytaZo;
                                                            // The label is shown only when the chassis is Ready,
                                                            // has firmware major version 9 or above and CPLD
                                                            // version 6 or above; otherwise its text and
                                                            // visibility stay as they were.
                                                            if (sytaZoChassis.State == ChassisBase.ChassisState.Ready && sytaZoChassis.FirmwareVersionMajor >= 9 &&
                                                                  sytaZoChassis.CPLDVersion >= 6)
                                                            {
                                                                  control.Visible = true;
                                                                  lblBAROValue = string.Empty;
                                                                  baroModule = sytaZoChassis.GetModule(ModulesytaZo.ModulePosition.Bottom);
                                                                  // Checked in order: no bottom module, an unknown
                                                                  // module with product ID 999, an unknown module with
                                                                  // the default BARO product ID, and then any other
                                                                  // module, which shows its Enabled flag.
                                                                  if(baroModule == null)
                                                                        lblBAROValue = "Empty";
                                                                  else if(baroModule is ModuleUnknown && (int)baroModule.ProductID == 999)
                                                                        lblBAROValue = baroModule.Model;
                                                                  else if(baroModule is ModuleUnknown && baroModule.ProductID == ProductIDs.DEFAULT_MODULE_BARO)
                                                                        lblBAROValue = "FW Corrupt";
                                                                  else
                                                                        lblBAROValue = baroModule.Enabled ? "Enabled" : "Disabled";
                                                                  ((Label)control).Text = String.Format("BARO: {0}", lblBAROValue);
                                                            }
                                                      }
                                                      catch (Exception)
                                                      {
                                                      }
                                                      // Any exception while reading the chassis or module
                                                      // is swallowed, so the BARO label keeps its previous
                                                      // text and the other labels are still updated.
                                                      break;
                                          }
                                    }
                              }
                              break;

                        case ChassisManager.ChassisEventArgs.ChassisEvent.Removed:
                              // Lowers the count even when no panel matches this chassis.
                              _gaugesFound--;
                              Panel removedGaugePanel = FindGaugePanel(e.Chassis);
                              if (removedGaugePanel != null)
                              {
                                    _panelGauges.Controls.Remove(removedGaugePanel);
                                    removedGaugePanel.Controls.Clear();
                              }
                              break;
                  }
                  System.Windows.Input.CommandManager.InvalidateRequerySuggested();
            }

            #endregion

            #region Helpers


            /// <summary>
            /// Compares the tag chassis' PortName with the given string using ordinal,
            /// case-sensitive equality and returns the first panel that matches, or null.
            /// </summary>
            private Panel FindComPortPanel(string strPort)
            {
                  Panel foundGaugePanel = null;
                  foreach (Control control in _panelGauges.Controls)
                  {
                        if (control is Panel && control.Tag is ChassisBase && ((ChassisBase)control.Tag).PortName == strPort)
                        {
                              foundGaugePanel = (Panel)control;
                              break;
                        }
                  }
                  return foundGaugePanel;
            }
            /// <summary>
            /// Returns the first gauge panel whose Tag equals the chassis according to
            /// chassis.Equals, or null when none is listed.
            /// </summary>
            private Panel FindGaugePanel(ChassisBase chassis)
            {
                  Panel foundGaugePanel = null;
                  foreach (Control control in _panelGauges.Controls)
                  {
                        if (control is Panel && control.Tag is ChassisBase)
                        {
                              if (chassis.Equals(control.Tag))
                              {
                                    foundGaugePanel = (Panel)control;
                                    break;
                              }
                        }
                  }
                  return foundGaugePanel;
            }
            #endregion

            /// <summary>
            /// A struct held in a field, so the constructor's member assignments change this stored
            /// copy directly.
            /// </summary>
            private RefProperties _refProperties = new RefProperties();
            /// <summary>
            /// Layout snapshot of the designer's reference panel: sizes, locations, styles and the
            /// button caption used for every gauge panel built in the Added branch.
            /// </summary>
            private struct RefProperties
            {
                  public BorderStyle panelBorderStyle;
                  public Size panelSize;
                  public Color panelBackColor;
                  public PictureBoxSizeMode imageSizeMode;
                  public Size imageSize;
                  public Point imageLocation;
                  public Size lblChassisSize;
                  public Point lblChassisLocation;
                  public Size lblUpperSize;
                  public Point lblUpperLocation;
                  public Size lblLowerSize;
                  public Point lblLowerLocation;
                  public Size lblBAROSize;
                  public Point lblBAROLocation;
                  public Size btnSelectSize;
                  public Point btnSelectLocation;
                  public string btnSelectText;
            };

            /// <summary>
            /// Stops the background scan and detaches the chassis handler before connecting, so no
            /// more panels are added or changed; the handler is only attached again by the next
            /// Started scan status.
            /// </summary>
            private void _btnGauge_Click(object sender, System.EventArgs e)
            {
                  _chassisManager.StopBackgroundScan();
                  _chassisManager.ChassisEvent -= _chassisEventHandler;
                  // Without a subscriber, or without a chassis in the button's Tag, the click only
                  // stops scanning and detaches the handler.
                  if (ConnectChassisEvent != null && sender is Button && ((Button)sender).Tag is ChassisBase)
                  {
                        //this form is used in MainApplication as the 1st form to be launched. The user selects a gauge which invokes a user defined event handler. 
                        //The next step is to connect to the selected chassis and show the Crystal Control main screen
                        switch (((ChassisBase)((Button)sender).Tag).State)
                        {
                              // A gauge with bad firmware is connected the same way as a ready
                              // one.
                              case ChassisBase.ChassisState.BadFirmware:
                              case ChassisBase.ChassisState.Ready:

                                    _chassisManager.StopBackgroundScan();
                                    _lblStatus.Text = string.Empty;
                                    ((Button)sender).Text = Properties.Resources.Connecting;
                                    ((Button)sender).Refresh();
                                    // The button shows the Connecting text and repaints first,
                                    // because the subscriber runs synchronously on the UI thread
                                    // before the click returns.
                                    ConnectChassisEvent(this, (ChassisBase)((Button)sender).Tag);
                                    break;

                              // A locked gauge only shows a warning; scanning stays stopped.
                              case ChassisBase.ChassisState.Locked:
                                    CrystalMessageBox.Show(Properties.Resources.GaugeIsLockedConnectWarning);
                                    break;

                              // An off gauge is connected only if it answers a ping; otherwise a
                              // message is shown with "Find Gauges" filled into the resource
                              // format. Any state not listed does nothing.
                              case ChassisBase.ChassisState.GaugeOff:
                                    if (((ChassisBase)((Button)sender).Tag).Ping())
                                    {
                                          _chassisManager.StopBackgroundScan();
                                          _lblStatus.Text = string.Empty;
                                          ((Button)sender).Text = Properties.Resources.Connecting;
                                          ((Button)sender).Refresh();
                                          ConnectChassisEvent(this, (ChassisBase)((Button)sender).Tag);
                                    }
                                    else
                                          CrystalMessageBox.Show(String.Format(Properties.Resources.GaugeIsOffConnectFormat, "Find Gauges"));
                                    break;
                        }
                  }
            }

            /// <summary>
            /// Attached to FormClosing in InitializeComponent; it takes no action, so closing is
            /// never cancelled here.
            /// </summary>
            private void SelectGaugeForm_FormClosing(object sender, FormClosingEventArgs e)
            {

            }
      }
}
