/*
 * Shows the recorded runs of a connected chassis and lets the user graph and export one of them. A
 * 333 ms polling timer and the chassis upload events feed `_dirtyruns` and `_checkRunsTimer_Tick`,
 * which add one progress row per run, graph the newest run automatically and append newly
 * downloaded points to the chart. The chart plots up to two sensor modules of the run in
 * `_zedGraph`, one on the left Y axis and one on the right. `_zedGraph.Tag` holds the graphed run
 * number, or null when no run is graphed, and the module combo boxes, unit combo boxes, curves and
 * match-Y-axis checkbox drive one another through their change handlers. Those handlers are held
 * back by `_bInitGraphRunning` and `_bAlreadyInSwap`, and work that starts on timer or chassis
 * threads reaches the UI thread through `Invoke`. Export suspends chassis downloads, writes Excel,
 * CSV, PDF or signed PDF on an STA thread, and shows a wait dialog only when the export takes
 * longer than 2 seconds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using System.Configuration;
using System.Diagnostics;
using System.Runtime.InteropServices;
using GarvoNia.Chassis;
using GarvoNia.Common;
using GarvoNia.Common.Util;
using static GarvoNia.Common.Util.Helpers;
using GarvoNia.sytaZo.DataViewerPlugin.Export;
using GarvoNia.sytaZo.DataViewerPlugin.Properties;
using GarvoNia.sytaZo.DataViewerPlugin.UISubcontrols;
using System.Windows.Forms.Integration;

using ZedGraph;
using Timer = System.Timers.Timer;

namespace GarvoNia.sytaZo.DataViewerPlugin
{
    public partial class DownloadChassisRunsForm : Form, IDisposable
    {
        private const int GWL_STYLE = -16;
        private const int WS_DISABLED = 0x08000000;
        private const int WS_SYSMENU = 0x00080000;
        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        
        #region Members
        /// <summary>
        /// Path of the Excel template, read from the `sytaZoExcelTemplate` setting. The Excel and
        /// PDF exports check it with `File.Exists` and stop with a message when the file is
        /// missing.
        /// </summary>
        private string _sytaZoExcelTemplate = string.Empty;
        /// <summary>
        /// Folder the save dialog opens in. It starts from settings and is then replaced by the
        /// folder of each file the user saves, without being written back to settings.
        /// </summary>
        private string _sytaZoExportFolder = string.Empty;
        /// <summary>
        /// Time format used for X-axis labels and point tooltips. The constructor replaces it with
        /// the saved `DataTimeFormat` setting, and the time-format combo box keeps it in step
        /// afterwards.
        /// </summary>
        private DataTimeFormat _dataTimeFormat = new DataTimeFormat(DataTimeFormat.DataFormat.ElapsedRunTimeMilliseconds);
        /// <summary>
        /// When true, `_checkRunsTimer_Tick` clicks the graph button of the newest run whenever the
        /// run count changes to a new positive value.
        /// </summary>
        private bool _autoGraphNewRun = true;

        /// <summary>
        /// Scratch range reused by `UpdateGraph`. It is reset on every call, filled from the
        /// extremes of one or both modules, padded by `AdjustYMinMax`, and then copied into the Y
        /// scales.
        /// </summary>
        private MinMaxPoint _minMaxScratch = new MinMaxPoint();
        /// <summary>
        /// Time of the first sample of the graphed run. `InitGraph` sets it from the chassis before
        /// anything is plotted. `UpdateGraph` places sample n at this time plus n sample periods,
        /// and tooltips measure elapsed time from it.
        /// </summary>
        private DateTime _dtStartGraph = new DateTime(2009, 1, 9, 0, 0, 0);
        private ChassissytaZo _chassis;

        /// <summary>
        /// Run count seen at the last poll. Starting at -1 makes the first tick differ from any
        /// chassis count: a positive count builds the rows, and a count of 0 takes the clearing
        /// branch and stores 0.
        /// </summary>
        private int _numRuns = -1;
        /// <summary>
        /// Polling timer for the runs panel. `_checkRunsTimer_Tick` stops it while a pass works and
        /// starts it again in its `finally`, so ticks do not queue up behind a slow pass.
        /// `DownloadChassisRunsForm_VisibleChanged` enables it only while the form is visible.
        /// </summary>
        private Timer _timer = new Timer(333);
        /// <summary>
        /// After a graph-button click, ticks every 400 ms until `_timerRun` has points. `Graph`
        /// stops it on each tick and starts it again only while it keeps waiting.
        /// </summary>
        private Timer _GraphTimer = new Timer(400);
        /// <summary>
        /// Run number chosen by the last graph-button click. `Graph` graphs it once it has points,
        /// or after five ticks.
        /// </summary>
        private int _timerRun = -1;

        /// <summary>
        /// Fires 2 seconds after the save dialog is accepted and shows the wait dialog.
        /// `HideExportDialog` stops it, so an export that finishes sooner never shows the dialog.
        /// </summary>
        private Timer _exportTimer = new Timer(2000);
        /// <summary>
        /// WPF wait dialog owned by the application's main window. The main window is disabled
        /// while the dialog is shown.
        /// </summary>
        private ExportWaitDialog _exportWaitDlg = new ExportWaitDialog();

        /// <summary>
        /// Record dialog opened by `_btnToggleRecord_Click`. `ChassisPropertyChangeHandler` closes
        /// it and clears this field when `IsRecording` changes.
        /// </summary>
        private RecordDialog _recordDialog;
        /// <summary>
        /// Last message box opened through `CrystalMessageBox.Show` by ref, kept so `FormClosing`
        /// can close it.
        /// </summary>
        private CrystalMessageBox _crystalMessageBox;

        /// <summary>
        /// Run numbers whose progress rows still need `CheckRun`. Chassis upload events write it
        /// and the UI timer reads it, so every access locks the list. A number leaves the list once
        /// its row reports `Complete`.
        /// </summary>
        private List<int> _dirtyruns = new List<int>();

        /// <summary>
        /// Curves for the left (Y) and right (Y2) axes. `_cbUnit_SelectedIndexChanged` creates them
        /// the first time a unit is chosen, and they are reused for later runs. Each curve's `Tag`
        /// holds the `GraphModule` it plots.
        /// </summary>
        private LineItem _leftModuleLine;
        private LineItem _rightModuleLine;
        /// <summary>
        /// Large coloured unit captions drawn inside the chart. Each is created once and added to
        /// `GraphObjList` once.
        /// </summary>
        private TextObj _leftModuleTitle;
        private TextObj _rightModuleTitle;
        /// <summary>
        /// Set while `_cbModule_SelectedIndexChanged` swaps the two modules. This stops the
        /// selection it makes on the other combo box from starting a second swap.
        /// </summary>
        private bool _bAlreadyInSwap;
        /// <summary>
        /// True while `InitGraph` fills the combo boxes. It holds back the module swap and the rule
        /// that keeps at least one side checked.
        /// </summary>
        private bool _bInitGraphRunning;
        /// <summary>
        /// Records whether each curve is in `CurveList` since `InitGraph` last emptied it.
        /// `UpdateGraph` adds a curve only while its flag is false.
        /// </summary>
        private bool _bLeftCurveAdded;
        private bool _bRightCurveAdded;
        /// <summary>
        /// Modules currently picked for each side, set by `_cbModule_SelectedIndexChanged`.
        /// `InitGraph` carries them over to the next run when that run has an equal module.
        /// </summary>
        private GraphModule _leftModule;
        private GraphModule _rightModule;
        /// <summary>
        /// Units currently plotted on each side. They decide the tooltip and Y tick style (an
        /// on/off unit shows Open or Closed) and are passed to every export.
        /// </summary>
        private Unit _leftUnit;
        private Unit _rightUnit;
        /// <summary>
        /// Settings store read in the constructor and watched through `PropertyChanged`. A time
        /// format the user picks is written back and saved.
        /// </summary>
        private ApplicationSettingsBase _settings;
        /// <summary>
        /// Delegates cached for `Invoke` from timer threads, created on first use.
        /// </summary>
        private CheckNumPoints _checkNumPoints;
        private ShowExportDialogDelegate _showExportDelegate;
        private HideExportDialogDelegate _hideExportDelegate;

        private delegate void CheckNumPoints();

        public enum ExportScale
        {
            Left = 0,
            Right = 1,
            BARO = 2,
        }

        /// <summary>
        /// One sensor channel of a run that can be plotted: its kind, model text, position and
        /// index among the run's modules, plus the running minimum and maximum of its plotted
        /// values. Equality and hash use only `Position` and `Type`, so a module of one run matches
        /// the module of the same kind and position in another run. `InitGraph` relies on this to
        /// keep the user's picks across runs, and `new GraphModule(Lower, "", 1, 0)` finds
        /// whichever Lower module a run has at position 1.
        /// </summary>
        public class GraphModule
        {
            public enum Module
            {
                Unknown = 0,
                Lower = 1,
                Upper = 2,
                BARO = 3,
                Average = 4,
                Differential = 5,
            }

            private string _model = string.Empty;
            public string Model
            {
                get { return _model; }
            }

            /// <summary>
            /// Extremes of the converted, rounded values plotted for this module. They are reset
            /// when the module's unit changes or Y matching is turned on, and `UpdateGraph` reads
            /// them to size the Y axes.
            /// </summary>
            public MinMaxPoint MinMax = new MinMaxPoint();

            private Module _type = Module.Unknown;
            public Module Type
            {
                get { return _type; }
            }

            private int _position;
            public int Position
            {
                get { return _position; }
            }
            /// <summary>
            /// Index of this module in the run's module list on the chassis. The chassis calls for
            /// samples, units and precision take it as their module argument.
            /// </summary>
            private int _moduleNumber;
            public int ModuleNumber
            {
                get { return _moduleNumber; }
            }

            public GraphModule(Module type, string strModel, int position, int moduleNumber)
            {
                this._type = type;
                this._model = strModel;
                this._position = position;
                this._moduleNumber = moduleNumber;
            }

            /// <summary>
            /// Equal when `Position` and `Type` match; model and module number are ignored. Any
            /// object that is not a `GraphModule` gives false.
            /// </summary>
            public override bool Equals(object obj)
            {
                bool bEquals = false;
                try
                {
                    GraphModule module = obj as GraphModule;
                    if (module != null)
                    {
                        bEquals = (module.Position == this.Position && module.Type == this.Type);
                    }
                }
                catch (Exception)
                {
                    
                }
                return bEquals;
            }

            /// <summary>
            /// Built from the same two fields as `Equals`, so equal modules get equal hashes.
            /// </summary>
            public override int GetHashCode()
            {
                return _position.GetHashCode() ^ _type.GetHashCode();
            }

            /// <summary>
            /// Display text for the combo boxes. It is the kind from resources, with Lower or Upper
            /// put before Average for positions 1 and 2, then " - " and the model when one is set.
            /// `Unknown` gives "???".
            /// </summary>
            public override string ToString()
            {
                string sRtn = string.Empty;
                switch (_type)
                {
                    case Module.Lower:
                        sRtn = Resources.Lower;
                        break;
                    case Module.Upper:
                        sRtn = Resources.Upper;
                        break;
                    case Module.BARO:
                        sRtn = Resources.BARO;
                        break;
                    case Module.Average:
                        if (_position == 1)
                            sRtn = Resources.Lower + " " + Resources.Average;
                        else if (_position == 2)
                            sRtn = Resources.Upper + " " + Resources.Average;
                        else
                            sRtn = Resources.Average;
                        break;
                    case Module.Differential:
                        sRtn = Resources.Differential;
                        break;
                    case Module.Unknown:
                    default:
                        sRtn = "???";
                        break;
                }

                if (_model != String.Empty)
                    sRtn = sRtn + " - " + _model;


                return sRtn;
            }
        }

        List<GraphModule> _allGraphTypesList = new List<GraphModule>();
        private ReadOnlyCollection<GraphModule> AllGraphTypesList
        {
            get { return _allGraphTypesList.AsReadOnly(); }
        }
        /// <summary>
        /// Modules of the graphed run in chassis order, rebuilt by `InitGraph`. The module combo
        /// boxes list them on drop-down, and the swap and fallback logic searches them with
        /// `Equals`.
        /// </summary>
        List<GraphModule> _runGraphTypesList = new List<GraphModule>();
        /// <summary>
        /// Progress rows in run-number order, so index i is run i. `_runsPanel.Controls` holds the
        /// same rows in the same order, and the dirty-run checks find a run's row there by index.
        /// </summary>
        List<DataViewerRunProgress> _runUIElements = new List<DataViewerRunProgress>();
        #endregion

        /// <summary>
        /// Reads the export folder, template, time format and auto-graph settings, then wires the
        /// chart, timers and chassis events and sets up the record button. Recording control is
        /// enabled only when the chassis firmware major version is 14 or higher; otherwise a
        /// tooltip explains why the button is unavailable. The timers are only wired here; `Load`
        /// starts the polling timer.
        /// </summary>
        public DownloadChassisRunsForm(ref ChassissytaZo chassis, ApplicationSettingsBase settings)
        {
            _settings = settings;
            _settings.PropertyChanged += new PropertyChangedEventHandler(settings_PropertyChanged);
            // These casts require the settings to exist with these types; a missing setting throws
            // here.
            _sytaZoExportFolder = ((string)_settings.PropertyValues["sytaZoExportFolder"].PropertyValue);
            _sytaZoExcelTemplate = ((string)_settings.PropertyValues["sytaZoExcelTemplate"].PropertyValue);
            // The time format is saved as an int and cast back to the `DataFormat` enum.
            _dataTimeFormat = new DataTimeFormat((DataTimeFormat.DataFormat)(int)_settings.PropertyValues["DataTimeFormat"].PropertyValue);
            _autoGraphNewRun = (bool)_settings.PropertyValues["AutoGraphNewRun"].PropertyValue;

            _chassis = chassis;
            InitializeComponent();
            // Starting with an empty panel keeps each child's index equal to its run number once
            // rows are added.
            _runsPanel.Controls.Clear();
            btnExport.Enabled = false;

            // Point tooltips stay off until `InitGraph` graphs a run; `zedGraph_PointValueEvent`
            // builds their text.
            _zedGraph.IsShowPointValues = false;
            _zedGraph.PointValueEvent += new ZedGraphControl.PointValueHandler(zedGraph_PointValueEvent);
            _zedGraph.IsZoomOnMouseCenter = false;

            _runsPanel.Controls.Clear();

            // _GraphTimer
            _GraphTimer.Elapsed += new ElapsedEventHandler(_GraphTimer_Elapsed);

            // Add Chassis Event Handlers
            _chassis.UploadEvent += new ChassissytaZo.UploadRunsEventHandler(_chassis_UploadEvent);

            // `AutoReset` stays on; `_checkRunsTimer_Tick` stops and restarts the timer around
            // each pass.
            _timer.AutoReset = true;
            _timer.Elapsed += new ElapsedEventHandler(_timer_Elapsed);

            _exportTimer.Elapsed += new ElapsedEventHandler(_exportTimer_Elapsed);

            _btnToggleRecord.Parent = panel1;
            _btnToggleRecord.Text = global::GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.btnContentRecord;

            if (_chassis.FirmwareVersionMajor >= 14)
            {
                _chassis.PropertyChanged += ChassisPropertyChangeHandler;
                _btnToggleRecord.Enabled = true;
                SetRecordButton();
            }
            else
            {
                // The tooltip is kept active and set to always show, so `panel1_MouseMove` can
                // display it over the disabled button.
                _tooltipRecord.Active = true;
                _tooltipRecord.ShowAlways = true;
                _tooltipRecord.ToolTipTitle = global::GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.disabledToggleRecordTooltipTitle;
                _tooltipRecord.SetToolTip(_btnToggleRecord, global::GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.disabledToggleRecordTooltip);
            }
        }

        /// <summary>
        /// Handles chassis property changes, which may arrive off the UI thread, so UI work goes
        /// through `Invoke`. When `IsRecording` changes, it refreshes and re-enables the record
        /// button, ending the wait begun in `_btnToggleRecord_Click`, then closes any open record
        /// dialog.
        /// </summary>
        private void ChassisPropertyChangeHandler(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            switch (propertyChangedEventArgs.PropertyName)
            {
                case "IsRecording":
                    this.Invoke((Action) (() =>
                    {
                        SetRecordButton();
                        _btnToggleRecord.Enabled = true;     
                    }));
                    if (_recordDialog != null)
                    {
                        this.Invoke((Action)(() =>
                        {
                            _recordDialog.Close();
                        }));
                        // Cleared after closing, so the next state change does not close the same
                        // dialog again.
                        _recordDialog = null;
                    }
                    break;
            }
        }

        /// <summary>
        /// The button text and the flashing icon follow the chassis's current `IsRecording` value.
        /// `_btnToggleRecord_Click` reads the text back to decide whether to start or stop.
        /// </summary>
        private void SetRecordButton()
        {
            if (!_chassis.IsRecording)
            {
                _recIconImage.Image = null;
                _btnToggleRecord.Text = global::GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.btnContentRecord;
            }
            else
            {
                _recIconImage.Image = global::GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.FlashingRecIcon;
                _btnToggleRecord.Text = global::GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.btnContentStop;
            }
        }

        /// <summary>
        /// Export thread body. e is either a single export or an ExportHolder for PDF output. An
        /// export's error is shown, and the wait dialog is always hidden at the end, which also
        /// resumes downloads.
        /// </summary>
        private void DoExport(object e)
        {
            try
            {
                ExportHolder holder = null;
                if (e is ExportBase)
                {
                    ExportBase export = e as ExportBase;
                    if (export != null) export.Export();
                }
                else if (e is ExportHolder)
                {
                    try
                    {
                        holder = e as ExportHolder;
                        holder._csv.Export();
                        holder._xls.Export();
                        holder._pdf.Export();
                    }
                    finally
                    {
                        //Force files that should be deleted 
                        try
                        {
                            // Each deletion has its own try, so a locked or missing file does not
                            // prevent the others. They run after all three exports or after the
                            // first one that throws. `ExcelAttachmentPath` and the XLS destination
                            // are the same path, set in `btnExport_Click`.
                            if (File.Exists(holder._pdf.ExcelAttachmentPath))
                                File.Delete(holder._pdf.ExcelAttachmentPath);
                        }
                        catch { }

                        try
                        {
                            if (File.Exists(holder._xls.DestinationFullPath))
                                File.Delete(holder._xls.DestinationFullPath);
                        }
                        catch { }

                        try
                        {
                            if (File.Exists(holder._csv.DestinationFullPath))
                                File.Delete(holder._csv.DestinationFullPath);
                        }
                        catch { }

                        try
                        {
                            // The empty temp file whose name, with ".xls" added, the PDF's workbook
                            // took, then that workbook.
                            File.Delete(Path.ChangeExtension(holder._path, null));
                            File.Delete(holder._path);
                        }
                        catch { }
                    }
                }
            }
            catch (Exception ex)
            {
                // Shown from the export thread. The `finally` below still hides the wait dialog
                // and resumes downloads.
                CrystalMessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                HideExportDialogHelper();
            }
        }

        /// <summary>
        /// Starts polling and switches the Y scales to manual ranges that `UpdateGraph` sets. It
        /// hides the axes when the chassis has no runs and fills the time-format list. Selecting an
        /// item here fires `_cbTimeFormat_SelectedIndexChanged`, which saves the format back to
        /// settings.
        /// </summary>
        private void DownloadChassisRunsForm_Load(object sender, EventArgs e)
        {
            _timer.Start();


            _zedGraph.GraphPane.YAxis.Scale.MaxAuto = false;
            _zedGraph.GraphPane.YAxis.Scale.MinAuto = false;
            _zedGraph.GraphPane.YAxis.Title.IsVisible = false;

            _zedGraph.GraphPane.Y2Axis.Scale.MaxAuto = false;
            _zedGraph.GraphPane.Y2Axis.Scale.MinAuto = false;
            _zedGraph.GraphPane.Y2Axis.Title.IsVisible = false;

            // With no runs there is nothing to label, so the axes and titles stay hidden until a
            // run is graphed.
            if (_chassis.NumRuns == 0)
            {
                _zedGraph.GraphPane.XAxis.Title.Text = string.Empty;
                _zedGraph.GraphPane.Title.Text = string.Empty;

                _zedGraph.GraphPane.YAxis.IsVisible = false;
                _zedGraph.GraphPane.Y2Axis.IsVisible = false;
                _zedGraph.GraphPane.XAxis.IsVisible = false;
            }


            // Adds one item per `DataFormat` value in enum order and selects the item matching the
            // saved format.
            foreach (DataTimeFormat.DataFormat dtFormat in Enum.GetValues(typeof(DataTimeFormat.DataFormat)))
            {
                int iIdx = _cbTimeFormat.Items.Add(new DataTimeFormat(dtFormat));

                if (dtFormat == _dataTimeFormat.Format)
                    _cbTimeFormat.SelectedIndex = iIdx;
            }

            // Reached only when no item matched the saved format; the first format is used
            // instead.
            if (_cbTimeFormat.SelectedIndex == -1)
                _cbTimeFormat.SelectedIndex = 0;
        }

        /// <summary>
        /// Handles chassis upload progress. `Started` and `Completed` run a full poll pass on the
        /// UI thread, but only when the event arrives from another thread. `Downloading` only
        /// records the run number (`e.Value`) in `_dirtyruns` under its lock and leaves the work to
        /// the next timer tick. Nothing happens while the chassis is disconnected.
        /// </summary>
        private void _chassis_UploadEvent(object sender, ChassissytaZo.UploadRunsEvent e)
        {
            if (_chassis.Connected == true)
            {
                if (e.Status == ChassissytaZo.UploadRunsEvent.UploadStatus.Started || 
                    e.Status == ChassissytaZo.UploadRunsEvent.UploadStatus.Completed)
                {
                    if (_runsPanel.InvokeRequired)
                    {
                        try
                        {
                            this.Invoke((Action)(() =>
                             {
                                 _checkRunsTimer_Tick(sender, e);

                             }));
                        }
                        catch (ObjectDisposedException) { }
                        catch (System.InvalidOperationException) { }
                    }
                }
                else if (e.Status == ChassissytaZo.UploadRunsEvent.UploadStatus.Downloading)
                {
                    // A run number is added once, however many download events arrive for it.
                    lock (_dirtyruns)
                    {
                        if (!_dirtyruns.Contains(e.Value))
                        {
                            _dirtyruns.Add(e.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When a run is graphed, sets the X-axis title and date units for the chosen format and
        /// redraws. For the two calendar formats it also fixes the label pattern, which
        /// `XAxis_ScaleFormatEvent` leaves in force by returning null; the elapsed formats get
        /// their labels from that handler. Errors are swallowed so a format change does not
        /// interrupt the caller.
        /// </summary>
        private void UpdateXAxis()
        {
            try
            {
                // `Tag` is null or a run number; the `is int` test also rules out null.
                if (_zedGraph.Tag is int && (int)_zedGraph.Tag >= 0)
                {
                    GraphPane pane = _zedGraph.GraphPane;
                    pane.XAxis.Title.Text = _dataTimeFormat.ToString();

                    switch (_dataTimeFormat.Format)
                    {
                        case DataTimeFormat.DataFormat.ElapsedRunTimeMilliseconds:
                            pane.XAxis.Scale.MajorUnit = DateUnit.Second;
                            pane.XAxis.Scale.MinorUnit = DateUnit.Millisecond;
                            break;
                        case DataTimeFormat.DataFormat.ElapsedRunTimeDayHourMinuteSecond:
                            pane.XAxis.Scale.MajorUnit = DateUnit.Hour;
                            pane.XAxis.Scale.MinorUnit = DateUnit.Minute;
                            break;
                        case DataTimeFormat.DataFormat.ElapsedRunTimeHour:
                            pane.XAxis.Scale.MajorUnit = DateUnit.Hour;
                            pane.XAxis.Scale.MinorUnit = DateUnit.Minute;
                            break;
                        case DataTimeFormat.DataFormat.ElapsedRunTimeMin:
                            pane.XAxis.Scale.MajorUnit = DateUnit.Minute;
                            pane.XAxis.Scale.MinorUnit = DateUnit.Second;
                            break;
                        case DataTimeFormat.DataFormat.DateTimeDayMonth:
                            pane.XAxis.Scale.MajorUnit = DateUnit.Day;
                            pane.XAxis.Scale.MinorUnit = DateUnit.Hour;
                            pane.XAxis.Scale.FormatAuto = false;
                            pane.XAxis.Scale.Format="dd-MM-yy HH:mm:ss";
                            break;
                        case DataTimeFormat.DataFormat.DateTimeMonthDay:
                            pane.XAxis.Scale.MajorUnit = DateUnit.Day;
                            pane.XAxis.Scale.MinorUnit = DateUnit.Hour;
                            pane.XAxis.Scale.FormatAuto = false;
                            pane.XAxis.Scale.Format = "MM-dd-yy HH:mm:ss";
                            break;
                    }
                    _zedGraph.GraphPane.XAxis.IsVisible = true;
                    _zedGraph.GraphPane.XAxis.Scale.IsVisible = true;

                    _zedGraph.AxisChange();
                    _zedGraph.Refresh();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Keeps the cached settings fields in step when settings change elsewhere. A new time
        /// format also selects the matching combo item, which refreshes the X axis through
        /// `_cbTimeFormat_SelectedIndexChanged`. The `SelectedIndex` check avoids selecting the
        /// item that is already current.
        /// </summary>
        void settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "sytaZoExportFolder":
                    if (!_sytaZoExportFolder.Equals(_settings.PropertyValues[e.PropertyName].PropertyValue))
                    {
                        _sytaZoExportFolder = ((string)_settings.PropertyValues[e.PropertyName].PropertyValue);
                    }
                    break;
                case "sytaZoExcelTemplate":
                    if (!_sytaZoExcelTemplate.Equals(_settings.PropertyValues[e.PropertyName].PropertyValue))
                    {
                        _sytaZoExcelTemplate = ((string)_settings.PropertyValues[e.PropertyName].PropertyValue);
                    }
                    break;
                case "DataTimeFormat":
                    if (!_dataTimeFormat.Equals(_settings.PropertyValues[e.PropertyName].PropertyValue))
                    {
                        _dataTimeFormat = new DataTimeFormat((DataTimeFormat.DataFormat)(int)_settings.PropertyValues[e.PropertyName].PropertyValue);
                        // Loop to get index of time format
                        for (int i = 0; i < _cbTimeFormat.Items.Count; i++)
                        {
                            if (_cbTimeFormat.Items[i].Equals(_dataTimeFormat))
                            {
                                if (i != _cbTimeFormat.SelectedIndex)
                                {
                                    _cbTimeFormat.SelectedIndex = i;
                                }
                                break;
                            }
                        }
                    }
                    break;
                case "AutoGraphNewRun":
                    // `Convert.ToBoolean` accepts either a `bool` or a boolean string stored in
                    // the setting.
                    _autoGraphNewRun = Convert.ToBoolean(_settings.PropertyValues[e.PropertyName].PropertyValue);
                    break;
            }
        }

        /// <summary>
        /// Raised on a thread-pool thread. It calls itself again through `Invoke`, where
        /// `InvokeRequired` is false, and runs the poll pass there; `Invoke` waits for the pass to
        /// finish. Errors from a closing form are ignored, and nothing is done while the chassis is
        /// missing or disconnected.
        /// </summary>
        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (_chassis != null && _chassis.Connected == true)
            {
                if (_runsPanel.InvokeRequired)
                {
                    try
                    {
                        this.Invoke((Action)(() =>
                        {
                            _timer_Elapsed(sender, e);
                        }));
                    }
                    catch (ObjectDisposedException) { }
                    catch (System.InvalidOperationException) { }
                    catch (Exception) { }
                }
                else
                {
                    _checkRunsTimer_Tick(this, new System.EventArgs());
                }
            }
        }

        private void _btnDownloadCheckedRuns_Click(object sender, EventArgs e)
        {
            Trace.TraceError(_chassis.GetHashCode().ToString());
        }

        /// <summary>
        /// One poll pass on the UI thread: refresh the dirty rows, then react to the chassis run
        /// count. A new positive count adds rows for the new runs, a count falling to 0 clears the
        /// rows and the chart, and an unchanged count redraws the graphed run only when new points
        /// have arrived. The timer is stopped during the pass and restarted in `finally`, which
        /// also runs after the early return.
        /// </summary>
        private void _checkRunsTimer_Tick(object sender, EventArgs e)
        {
            List<int> indexes;
            try
            {
                // Skipped while disconnected, hidden or not monitoring the chassis.
                if (_chassis == null || !_chassis.Connected || !Visible || !_chassis.MonitorChassis)
                    return;

                _timer.Stop();
                lock (_dirtyruns)
                {
                    try
                    {
                        indexes = new List<int>();
                        // The first loop asks each dirty row that exists to `CheckRun`; run
                        // numbers beyond the current row count stay for a later pass. The second
                        // loop drops runs whose rows now report `Complete`. Two loops are used
                        // because removing from `_dirtyruns` inside its own `foreach` would throw.
                        foreach (int iRunNumber in _dirtyruns)
                        {
                            if (_runsPanel.Controls.Count >= (iRunNumber + 1))
                            {
                                (_runsPanel.Controls[iRunNumber] as DataViewerRunProgress).CheckRun();
                            }
                            indexes.Add(iRunNumber);
                        }
                        foreach (int iRunNumber in indexes)
                        {
                            if (_runsPanel.Controls.Count >= (iRunNumber + 1)
                                && (_runsPanel.Controls[iRunNumber] as DataViewerRunProgress).Complete)
                            {
                                _dirtyruns.Remove(iRunNumber);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError(ex.Message);
                    }
                }

                // Example: with 3 rows and a chassis count of 5, rows for runs 3 and 4 are created
                // and marked dirty, and the existing rows are kept. The loop always starts at the
                // current row count.
                if (_chassis.NumRuns != _numRuns && _chassis.NumRuns > 0)
                {
                    _runsPanel.SuspendLayout();

                    int iLastRunNumIdx = _runUIElements.Count;
                    _numRuns = _chassis.NumRuns;
                    for (int i = iLastRunNumIdx; i < _numRuns; i++)
                    {
                        DataViewerRunProgress ucRunProgress = new DataViewerRunProgress(_chassis, i);

                        ucRunProgress.Tag = i;
                        // Rows start as wide as the panel; `_runsPanel_Layout` then keeps them one
                        // pixel narrower than its client area.
                        ucRunProgress.Width = _runsPanel.ClientRectangle.Width;
                        ucRunProgress.CheckChanged +=new EventHandler(ckRun_CheckedChanged);
                        ucRunProgress.GraphButtonClicked += new EventHandler(btnGraph_Click);
                        ucRunProgress.Margin = new Padding(0);
                        ucRunProgress.Checked = true;
                        _runUIElements.Add(ucRunProgress);
                        _runsPanel.Controls.Add(ucRunProgress);

                        //Download events 
                        lock (_dirtyruns)
                        {
                            if (!_dirtyruns.Contains(i))
                            {
                                _dirtyruns.Add(i);
                            }
                        }
                    }

                    Point ptLocation = new Point(0, 0);
                    // Stacks the rows from the last index down, so the newest run sits at the top
                    // with tab index 0 and each row goes below the previous one with its margins.
                    // Example: three 30-pixel rows with zero margins land at Y 0, 30 and 60 for
                    // runs 2, 1 and 0.
                    for (int iRunIndex = _runUIElements.Count - 1, tabIndex = 0; iRunIndex >= 0; iRunIndex--, tabIndex++)
                    {
                        DataViewerRunProgress uiElement = _runUIElements[iRunIndex];

                        uiElement.Location = new Point(uiElement.Margin.Left, ptLocation.Y + uiElement.Margin.Top);
                        ptLocation.Y = uiElement.Bottom + uiElement.Margin.Bottom;

                        uiElement.TabIndex = tabIndex;
                    }

                    _runsPanel.ResumeLayout(true);
                    _runsPanel.Invalidate(true);
                    // The last row holds the highest run number, so auto-graph picks the newest
                    // run. This happens only on a pass where the count changed.
                    if (_autoGraphNewRun)
                    {
                        if (_numRuns > 0)
                            _runUIElements[_runUIElements.Count - 1].GraphButtonPerformClick();
                    }
                }
                else if (_numRuns != 0 && _chassis.NumRuns == 0)
                {
                    // All runs are gone: rows are removed and disposed, and the chart is emptied
                    // and titled "No recorded data". `Tag` is cleared so no later handler treats a
                    // run as graphed, and export and BARO export are disabled.
                    _runsPanel.SuspendLayout();
                    _runsPanel.Controls.Clear();
                    for (int i = 0; i < _runUIElements.Count; i++)
                    {
                        try
                        {
                            _runUIElements[i].Dispose();
                        }
                        catch (Exception) { }
                    }

                    _runUIElements.Clear();
                    _runsPanel.ResumeLayout(true);

                    _zedGraph.Tag = null;

                    _zedGraph.GraphPane.CurveList.Clear();
                    _zedGraph.GraphPane.Title.Text = "No recorded data";
                    _zedGraph.GraphPane.XAxis.Title.Text = string.Empty;

                    if (_leftModuleTitle != null)
                        _leftModuleTitle.Text = string.Empty;
                    if (_rightModuleTitle != null)
                        _rightModuleTitle.Text = string.Empty;

                    _zedGraph.AxisChange();
                    _zedGraph.Invalidate();

                    _ckExportBARO.Checked = false;
                    _ckExportBARO.Enabled = false;

                    _numRuns = 0;
                    btnExport.Enabled = false;
                }
                else
                {
                    // Same run count. With no run graphed (`Tag` is not an int),
                    // `UpdateGraphAllModules` returns at once. With a run graphed, the chart is
                    // topped up only when it is not zoomed and a curve has fewer points than the
                    // chassis has downloaded. Example: a left curve with 1200 points and 1250
                    // downloaded is redrawn; 1250 and 1250 is not.
                    bool bNeedsUpdateGraph = true;

                    if (_zedGraph.Tag is Int32)
                    {
                        bNeedsUpdateGraph = false;
                        if (_zedGraph.GraphPane.ZoomStack.Count == 0)
                        {
                            int iRunNum = (int)_zedGraph.Tag;
                            int iNumDownloadedPoints = _chassis.RunNumDownloadedPoints(iRunNum);

                            if (_leftModuleLine != null && _leftModuleLine.NPts < iNumDownloadedPoints)
                            {
                                bNeedsUpdateGraph = true;
                            }
                            if (_rightModuleLine != null && _rightModuleLine.NPts < iNumDownloadedPoints)
                            {
                                bNeedsUpdateGraph = true;
                            }
                        }
                    }

                    if (bNeedsUpdateGraph)
                        UpdateGraphAllModules();
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.Message);
            }
            finally
            {
                _timer.Start();
            }
        }
        /// <summary>
        /// Raised by a row's graph button with the row as sender; the row's `Tag` is its run
        /// number. Clicking the run already graphed does nothing. Otherwise each row's `Selected`
        /// is set so only the clicked row is selected, the try count restarts, and `_GraphTimer`
        /// begins waiting for the run's points.
        /// </summary>
        private void btnGraph_Click(object sender, EventArgs e)
        {
            try
            {
                Control graphButton = sender as Control;
                if (!graphButton.Tag.Equals(_zedGraph.Tag))
                {
                    for (int i = 0; i < _runUIElements.Count; i++)
                    {
                        _runUIElements[i].Selected = sender.Equals(_runUIElements[i]);
                    }

                    _GraphTimer.Stop();
                    _triedToGraph = 0;
                    _timerRun = (int)graphButton.Tag;

                    _GraphTimer.Start();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Ticks of `_GraphTimer` since the last graph-button click.
        /// </summary>
        private int _triedToGraph = 0;
        /// <summary>
        /// Moves each 400 ms tick to the UI thread and runs `Graph` there, unless the form is
        /// disposed. Errors raised by `Invoke` are dropped.
        /// </summary>
        private void _GraphTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (_runsPanel.InvokeRequired)
            {
                try
                {
                    if (_checkNumPoints == null)
                    {
                        _checkNumPoints = new CheckNumPoints(Graph);
                    }
                    if (!IsDisposed)
                        this.Invoke(_checkNumPoints);
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Graphs `_timerRun` once the chassis has downloaded at least one point for it, or on the
        /// fifth tick regardless. Ticks 1 to 4 check the point count and restart the timer while it
        /// is 0, so a run with no data is graphed about 2 seconds (5 × 400 ms) after the click.
        /// Graphing also enables export and chart reset.
        /// </summary>
        private void Graph()
        {
            _GraphTimer.Stop();
            _triedToGraph++;
            bool bGraph = false;
            if (_triedToGraph < 5)
            {
                int numPts = _chassis.RunNumDownloadedPoints(_timerRun);
                if (numPts == 0)
                {
                    _GraphTimer.Start();
                }
                else
                {
                    bGraph = true;
                }
            }
            else
            {
                bGraph = true;
            }

            if (bGraph)
            {
                InitGraph(_timerRun);
                btnExport.Enabled = true;
                _btnResetChart.Enabled = true;
            }
        }
        #region Graphing

        /// <summary>
        /// Switches the chart to a run. It clears the combo boxes, curves and picks, rebuilds
        /// `_runGraphTypesList` from the chassis, and picks left and right modules, keeping the
        /// previous picks where the new run has an equal module (same type and position). Each
        /// module combo box gets a single item and `SelectedIndex` 0, which fires
        /// `_cbModule_SelectedIndexChanged` and, through the unit `DataSource`,
        /// `_cbUnit_SelectedIndexChanged`; those handlers build the curves. Returns at once if the
        /// run is already graphed.
        /// </summary>
        private void InitGraph(int runNumber)
        {
            try
            {
                if (_zedGraph.Tag != null && _zedGraph.Tag.Equals(runNumber))
                    return;

                _bInitGraphRunning = true;

                _zedGraph.Enabled = true;
                // The previous picks are saved before the fields are cleared below.
                GraphModule lastLeftModule = _leftModule;
                Unit lastLeftUnit = _leftUnit;
                GraphModule lastRightModule = _rightModule;
                Unit lastRightUnit = _rightUnit;

                _ckExportBARO.Enabled = false;
                _ckExportBARO.Tag = null;

                // A bound combo box's `Items` cannot be cleared while `DataSource` is set, so
                // `DataSource` is nulled first. `_cbUnit_SelectedIndexChanged` ignores the changes
                // this causes because `DataSource` is then null.
                _cbLeftModule.DataSource = null;
                _cbLeftModule.Items.Clear();
                _cbLeftModuleUnit.DataSource = null;
                _cbLeftModuleUnit.Items.Clear();
                _cbRightModule.DataSource = null;
                _cbRightModule.Items.Clear();
                _cbRightModuleUnit.DataSource = null;
                _cbRightModuleUnit.Items.Clear();

                _leftUnit = null;
                _rightUnit = null;
                _leftModule = null;
                _rightModule = null;

                _runGraphTypesList.Clear();

                // The curve objects are kept, but their `Tag` and the added flags are cleared so
                // `UpdateGraph` puts them back into the emptied `CurveList`.
                if (_leftModuleLine != null)
                    _leftModuleLine.Tag = null;
                if (_rightModuleLine != null)
                    _rightModuleLine.Tag = null;
                _bLeftCurveAdded = false;
                _bRightCurveAdded = false;

                _zedGraph.GraphPane.CurveList.Clear();

                _zedGraph.GraphPane.Y2Axis.IsVisible = false;
                _zedGraph.GraphPane.YAxis.IsVisible = false;

                // Removing before adding keeps one subscription per handler however many runs are
                // graphed. `-=` with a new delegate for the same method and target removes the
                // earlier subscription.
                _zedGraph.GraphPane.XAxis.ScaleFormatEvent -= new Axis.ScaleFormatHandler(this.XAxis_ScaleFormatEvent);
                _zedGraph.GraphPane.XAxis.ScaleTitleEvent -= new Axis.ScaleTitleEventHandler(XAxis_ScaleTitleEvent);
                _zedGraph.GraphPane.YAxis.ScaleFormatEvent -= new Axis.ScaleFormatHandler(YAxis_ScaleFormatEvent);
                _zedGraph.GraphPane.Y2Axis.ScaleFormatEvent -= new Axis.ScaleFormatHandler(YAxis_ScaleFormatEvent);

                _zedGraph.GraphPane.XAxis.ScaleFormatEvent += new Axis.ScaleFormatHandler(this.XAxis_ScaleFormatEvent);
                _zedGraph.GraphPane.XAxis.ScaleTitleEvent += new Axis.ScaleTitleEventHandler(XAxis_ScaleTitleEvent);
                _zedGraph.GraphPane.YAxis.ScaleFormatEvent += new Axis.ScaleFormatHandler(YAxis_ScaleFormatEvent);
                _zedGraph.GraphPane.Y2Axis.ScaleFormatEvent += new Axis.ScaleFormatHandler(YAxis_ScaleFormatEvent);

                // `Tag` is set before the combo boxes are filled, because the module and unit
                // handlers read the run number from it.
                _zedGraph.Tag = runNumber;

                // Drops any zoom left over from the previous run.
                _zedGraph.GraphPane.ZoomStack.PopAll(_zedGraph.GraphPane);

                int iNumDownloadedPoints = _chassis.RunNumDownloadedPoints(runNumber);
                int iSampleFreq = _chassis.RunSampleFrequency(runNumber);

                // Configure the graph pane and curve
                GraphPane pane = _zedGraph.GraphPane;
                pane.CurveList.Clear();
                pane.Legend.Border.InflateFactor = 3;

                pane.Legend.Position = LegendPos.BottomFlushLeft;

                pane.XAxis.MajorGrid.IsVisible = true;
                // With an ordinal axis, points are spaced by their index rather than by their X
                // value.
                pane.XAxis.Type = AxisType.DateAsOrdinal;
                pane.YAxis.MajorTic.IsOpposite = false;
                pane.YAxis.MinorTic.IsOpposite = false;
                pane.YAxis.MajorGrid.IsZeroLine = false;
                pane.YAxis.MajorGrid.IsVisible = false;
                pane.YAxis.Scale.Align = AlignP.Inside;
                pane.YAxis.Scale.MagAuto = false;

                pane.Y2Axis.Scale.MagAuto = false;

                // The Y2 axis is styled only when the run has more than one module.
                if (_chassis.RunNumModules(runNumber) > 1)
                {
                    pane.Y2Axis.MajorTic.IsOpposite = false;
                    pane.Y2Axis.MinorTic.IsOpposite = false;
                    pane.Y2Axis.MajorGrid.IsVisible = false;
                    pane.Y2Axis.MajorGrid.IsZeroLine = false;
                    pane.Y2Axis.MinorGrid.IsVisible = false;
                    pane.Y2Axis.Scale.Align = AlignP.Inside;
                }

                pane.Title.IsVisible = true;
                pane.Title.FontSpec.Size = 16;
                // The title shows the run tag, the start time and the downloaded point count;
                // `UpdateGraph` rewrites it as points arrive.
                pane.Title.Text = string.Format(Resources.ChartRunLabelFormat, _chassis.RunTag(runNumber), _chassis.RunStartTime(runNumber).ToString(Resources.RunLabelDateTimeFormat), _chassis.RunNumDownloadedPoints(runNumber));


                _zedGraph.IsShowPointValues = true;

                _ckMatchYAxis.Enabled = false;

                _dtStartGraph = _chassis.RunStartTime(runNumber);


                // Maps each chassis module to a `GraphModule`. `LinearVDCAverage`,
                // `LinearVDCDifferential` and `BarometricPressure` sensors map by type; other
                // sensors map by position, 1 to Lower and 2 to Upper. Any other module gets no
                // entry. A barometric module also enables BARO export and is stored in the
                // checkbox `Tag`.
                for (int i = 0; i < _chassis.RunNumModules(runNumber); i++)
                {
                    ChassissytaZo.SensorType runModuleType = _chassis.RunModuleType(runNumber, i);
                    int iPosition = _chassis.RunModulePosition(runNumber, i);

                    // Create class of Module Type and add to Run Graph Types List
                    if (runModuleType == ChassissytaZo.SensorType.LinearVDCAverage)
                        _runGraphTypesList.Add(new GraphModule(GraphModule.Module.Average, _chassis.RunModuleModel(runNumber, i), iPosition, i));
                    else if (runModuleType == ChassissytaZo.SensorType.LinearVDCDifferential)
                        _runGraphTypesList.Add(new GraphModule(GraphModule.Module.Differential, _chassis.RunModuleModel(runNumber, i), iPosition, i));
                    else if (runModuleType == ChassissytaZo.SensorType.BarometricPressure)
                    {
                        GraphModule baroModule = new GraphModule(GraphModule.Module.BARO, _chassis.RunModuleModel(runNumber, i), iPosition, i);
                        _ckExportBARO.Enabled = true;
                        _cbBaroUnits.Enabled = true;
                        _ckExportBARO.Tag = baroModule;
                        _runGraphTypesList.Add(baroModule);
                    }
                    else if (iPosition == 1)
                        _runGraphTypesList.Add(new GraphModule(GraphModule.Module.Lower, _chassis.RunModuleModel(runNumber, i), iPosition, i));
                    else if (iPosition == 2)
                        _runGraphTypesList.Add(new GraphModule(GraphModule.Module.Upper, _chassis.RunModuleModel(runNumber, i), iPosition, i));
                }

                if (!_ckExportBARO.Enabled)
                {
                    _ckExportBARO.Checked = false;
                }

                // Left pick: the previous left module if this run has an equal one, else this
                // run's Lower module at position 1, else none.
                if (_runGraphTypesList.IndexOf(lastLeftModule) == -1)
                {
                    GraphModule defaultLower = new GraphModule(GraphModule.Module.Lower, "", 1,0);
                    int index = _runGraphTypesList.IndexOf(defaultLower);
                    if (index == -1)
                        lastLeftModule = null;
                    else
                        lastLeftModule = _runGraphTypesList[index];
                }
                // Replaces the kept object with the equal instance from this run's list, so
                // `ModuleNumber`, `Model` and `MinMax` belong to the new run rather than the old
                // one.
                if (lastLeftModule != null)
                {
                    int index = _runGraphTypesList.IndexOf(lastLeftModule);
                    if (index == -1)
                        lastLeftModule = null;
                    else
                        lastLeftModule = _runGraphTypesList[index];
                }

                // If both sides would show the same module, the right side moves to the first
                // other module. A one-module run leaves the right side unchecked.
                if (lastLeftModule != null && lastRightModule != null && lastLeftModule.Equals(lastRightModule))
                {
                    bool bDone = false;
                    foreach (GraphModule nextModule in _runGraphTypesList)
                    {
                        if (!nextModule.Equals(lastLeftModule))
                        {
                            lastRightModule = nextModule;
                            bDone = true;
                            break;
                        }
                    }

                    if (!bDone)
                    {
                        lastRightModule = null;
                        _ckRightModule.Checked = false;
                    }
                }

                // The right pick falls back the same way, to the Upper module at position 2, and
                // is then swapped for this run's instance.
                if (_runGraphTypesList.IndexOf(lastRightModule) == -1)
                {
                    GraphModule defaultUpper = new GraphModule(GraphModule.Module.Upper, "", 2,1);
                    int index = _runGraphTypesList.IndexOf(defaultUpper);
                    if (index == -1)
                        lastRightModule = null;
                    else
                        lastRightModule = _runGraphTypesList[index];
                }
                if (lastRightModule != null)
                {
                    int index = _runGraphTypesList.IndexOf(lastRightModule);
                    if (index == -1)
                        lastRightModule = null;
                    else
                        lastRightModule = _runGraphTypesList[index];
                }

                // Last fallbacks. With no left pick, the first module goes left; otherwise a
                // missing right pick takes the first module not on the left. Example: modules
                // [BARO, Lower] with no earlier picks put Lower (position 1) on the left and BARO
                // on the right.
                if (lastLeftModule == null && _runGraphTypesList.Count > 0)
                {
                    lastLeftModule = _runGraphTypesList[0];
                }
                else if (lastRightModule == null && _runGraphTypesList.Count > 0)
                {
                    int leftIndex = _runGraphTypesList.IndexOf(lastLeftModule);
                    for (int compIndex = 0; compIndex < _runGraphTypesList.Count; compIndex++)
                    {
                        if (compIndex != leftIndex)
                        {
                            lastRightModule = _runGraphTypesList[compIndex];
                            break;
                        }
                    }
                }

                // Reached only when the left side was just filled from index 0; a second module
                // then goes to the right.
                if (lastRightModule == null && _runGraphTypesList.Count > 1)
                {
                    lastRightModule = _runGraphTypesList[1];
                }

                // Adding one item and selecting it fires `_cbModule_SelectedIndexChanged`, which
                // fills the unit list. The previous unit is then restored when the new list
                // contains it.
                if (lastLeftModule != null)
                {
                    _cbLeftModule.Items.Add(lastLeftModule);
                    _cbLeftModule.SelectedIndex = 0;
                    if (lastLeftUnit != null && _cbLeftModuleUnit.Items.IndexOf(lastLeftUnit) != -1)
                        _cbLeftModuleUnit.SelectedItem = lastLeftUnit;

                    _ckLeftModule.Checked = true;
                }
                else
                {
                    _cbLeftModule.Items.Clear();
                    _ckLeftModule.Checked = false;
                }

                // The right side is filled only with a module different from the left.
                if (lastRightModule != null && !lastRightModule.Equals(lastLeftModule))
                {
                    _cbRightModule.Items.Add(lastRightModule);
                    _cbRightModule.SelectedIndex = 0;
                    if (lastRightUnit != null && _cbRightModuleUnit.Items.IndexOf(lastRightUnit) != -1)
                        _cbRightModuleUnit.SelectedItem = lastRightUnit;

                    _ckRightModule.Checked = true;
                }
                else
                {
                    _cbRightModule.Items.Clear();
                    _ckRightModule.Checked = false;
                }

                // `UpdateXAxis` now sees the run number in `Tag` and labels the X axis for the
                // current format.
                UpdateXAxis();
                _zedGraph.AxisChange();
                _zedGraph.Invalidate();
                this.ActiveControl = _zedGraph;
                _zedGraph.Focus();
                _bInitGraphRunning = false;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Tick labels for both Y axes. With an on/off unit, 1 reads Open, 0 reads Closed, and
        /// other ticks are blank. Returning null, for other units or on error, lets ZedGraph draw
        /// its own numeric label.
        /// </summary>
        private string YAxis_ScaleFormatEvent(ZedGraph.GraphPane pane, ZedGraph.Axis axis, double val, int index)
        {
            string strLabel = null;

            try
            {
                Unit unit;
                if (axis == pane.YAxis)
                {
                    unit = _leftUnit;
                }
                else if (axis == pane.Y2Axis)
                {
                    unit = _rightUnit;
                }
                else
                {
                    throw new InvalidOperationException();
                }

                if (unit != null && unit.Value == Unit.Units.OnOff)
                {
                    if (val == 1)
                        strLabel = "Open";
                    else if (val == 0)
                        strLabel = "Closed";
                    else
                        strLabel = string.Empty;
                }
            }
            catch
            {
                strLabel = null;
            }

            return strLabel;
        }

        /// <summary>
        /// The tooltip of the point under the mouse: its time in the chosen time format, then its
        /// value as its axis shows it with the curve's unit, or Open or Closed for on/off units.
        /// </summary>
        private string zedGraph_PointValueEvent(ZedGraphControl sender, GraphPane pane, CurveItem curve, int iPt)
        {
            PointPair point = curve[iPt];
            Unit unit = curve.IsY2Axis ? _rightUnit : _leftUnit;
            string strValue;
            // Numeric values use the axis's `Scale.Format`, which `_cbUnit_SelectedIndexChanged`
            // sets from the unit's precision: "F2" shows 3.14159 as 3.14, followed by the unit. X
            // is the OADate that `UpdateGraph` stored, so elapsed formats count from the run
            // start.
            if (unit != null && unit.Value == Unit.Units.OnOff)
                strValue = point.Y == 1 ? "Open" : "Closed";
            else
                strValue = point.Y.ToString((curve.IsY2Axis ? (Axis)pane.Y2Axis : pane.YAxis).Scale.Format) + " " + unit;
            return FormatRunDataTime(_dataTimeFormat, DateTime.FromOADate(point.X), _dtStartGraph) + "\n" + strValue;
        }

        /// <summary>
        /// On/off sensors get a fixed axis from -1 to 2 with steps of 1 based at 0, so ticks fall
        /// on -1, 0, 1 and 2 and only 0 and 1 get labels. Other sensors get automatic major and
        /// minor steps back, and `BaseTic` returns to `double.MaxValue`, ZedGraph's unset value.
        /// Their `Min` and `Max` are set later by `UpdateGraph`.
        /// </summary>
        private void ConfigureYAxis(ZedGraph.Axis yAxis, ChassissytaZo.SensorType sensorType)
        {
            if (sensorType == ChassissytaZo.SensorType.OnOff)
            {
                yAxis.MinorTic.IsAllTics = false;
                yAxis.Scale.BaseTic = 0;
                yAxis.Scale.MajorStep = 1;
                yAxis.Scale.Max = 2;
                yAxis.Scale.Min = -1;
            }
            else
            {
                yAxis.MinorTic.IsAllTics = true;
                yAxis.Scale.BaseTic = double.MaxValue;
                yAxis.Scale.MajorStepAuto = true;
                yAxis.Scale.MinorStepAuto = true;
            }
        }

        /// <summary>
        /// Keeps the X-axis title as `UpdateXAxis` set it.
        /// </summary>
        private string XAxis_ScaleTitleEvent(Axis axis)
        {
            return axis.Title.Text;
        }

        /// <summary>
        /// Labels X ticks with elapsed time for the elapsed formats. The tick value is treated as a
        /// 1-based sample position and the run's sample frequency as a period in milliseconds, so
        /// the label is (val − 1) × period. Example: a 500 ms period and val 5 give 2.5 s − 0.5 s =
        /// 2.0 s, shown as "2.0" in seconds or "0.03" in minutes. Calendar formats and errors
        /// return null, so the scale's own format applies.
        /// </summary>
        private String XAxis_ScaleFormatEvent(GraphPane pane, Axis axis, double val, int index)
        {

            string strLabel = null;
            if (_zedGraph.Tag != null)
            {
                try
                {
                    DateTime dtPoint = DateTime.FromOADate(val);                
                    // `sampleTick` is one period in 100 ns ticks and `labelTick` is val periods;
                    // for example, 500 ms is 5,000,000 ticks per sample.
                    int samplePeriodMS = _chassis.RunSampleFrequency((int)_zedGraph.Tag) ;
                    long sampleTick = (long)(1.0 / (1000.0/samplePeriodMS)  * 10000000.0);
                    long labelTick = (long)(val / (1000.0/ samplePeriodMS) * 10000000.0);
                    TimeSpan dtStartDelta = new TimeSpan(labelTick - sampleTick);
                    switch (_dataTimeFormat.Format)
                    {
                        case DataTimeFormat.DataFormat.ElapsedRunTimeMilliseconds:
                            strLabel = dtStartDelta.TotalSeconds.ToString("f1");
                            break;
                        case DataTimeFormat.DataFormat.ElapsedRunTimeMin:
                            strLabel = (dtStartDelta.TotalMinutes.ToString("f2"));
                            break;
                        case DataTimeFormat.DataFormat.ElapsedRunTimeHour:
                            strLabel = dtStartDelta.TotalHours.ToString("f1");
                            break;
                        // Builds `[Nd ]HH:MM:SS`, leaving the hours out when there is no day part
                        // and under one hour. Examples: 1 day 2 h 3 min 4 s gives "1d 02:03:04",
                        // and 5 min 7 s gives "05:07".
                        case DataTimeFormat.DataFormat.ElapsedRunTimeDayHourMinuteSecond:            
                        {
                            strLabel = string.Empty;
                            int iRunNumber;
                            iRunNumber = _zedGraph.Tag == null ? -1 : (int)_zedGraph.Tag;
                            if (iRunNumber != -1)
                            {

                                if (dtStartDelta.TotalDays >= 1)
                                {
                                    strLabel += Math.Floor(dtStartDelta.TotalDays).ToString("f0") + "d ";
                                }
                                if (strLabel.Length > 0 || dtStartDelta.Hours >= 1)
                                {
                                    strLabel += (dtStartDelta.Hours).ToString("D2");
                                }
                                if (strLabel.Length > 0)
                                {
                                    strLabel += ":";
                                }
                                strLabel += (dtStartDelta.Minutes).ToString("D2");
                                if (strLabel.Length > 0)
                                {
                                    strLabel += ":";
                                }
                                strLabel += (dtStartDelta.Seconds).ToString("D2");
                            }
                            
                        }
                            break;

                        case DataTimeFormat.DataFormat.DateTimeDayMonth:
                            break;
                        case DataTimeFormat.DataFormat.DateTimeMonthDay:
                            break;
                    }                 
                }
                catch (Exception)
                {
                    strLabel = null;
                }
            }

            return strLabel;
        }

        /// <summary>
        /// Appends to `moduleCurve` the samples it does not yet have, converted from the module's
        /// base unit to `toUnit` and rounded to that unit's precision. It then rescales the Y axes
        /// and makes sure the curve is in the chart. Points already on the curve are not
        /// recomputed, so a unit change must first give the curve an empty point list, as
        /// `_cbUnit_SelectedIndexChanged` does. Does nothing with no run graphed or a null module.
        /// </summary>
        private void UpdateGraph(GraphModule module, Unit toUnit, LineItem moduleCurve)
        {
            int iRunNumber = _zedGraph.Tag == null ? -1 : (int)_zedGraph.Tag;
            if (iRunNumber != -1 && _zedGraph.GraphPane != null && module != null)
            {
                ChassissytaZo.SensorType moduleSensorType = _chassis.RunModuleType(iRunNumber, module.ModuleNumber);

                // Configure the graph pane and curve
                GraphPane pane = _zedGraph.GraphPane;

                int iNumDownloadedPoints = _chassis.RunNumDownloadedPoints(iRunNumber);
                int iSampleFreq = _chassis.RunSampleFrequency(iRunNumber);

                // The sample frequency is used as a period in milliseconds, and sample n sits at
                // the run start plus n periods. Example: with 250 ms and 8 points already plotted,
                // the next point lands 2 s after the start.
                TimeSpan tsGraphSampleFreq = new TimeSpan(0, 0, 0, 0, iSampleFreq);
                TimeSpan tsCurTime = new TimeSpan(0, 0, 0);
                
                // Just add the new values to our list
                if(moduleCurve.Points.Count > 0)
                {
                    tsCurTime = new TimeSpan(tsGraphSampleFreq.Ticks * moduleCurve.Points.Count );
                }

                int iReadingPrecision = _chassis.RunModulePrecision(iRunNumber, module.ModuleNumber, toUnit);
                List<float> dataToAdd = new List<float>(_chassis.RunSamples(iRunNumber, module.ModuleNumber));

                pane.Title.Text = string.Format(Resources.ChartRunLabelFormat, _chassis.RunTag(iRunNumber), _chassis.RunStartTime(iRunNumber).ToString(Resources.RunLabelDateTimeFormat), _chassis.RunNumDownloadedPoints(iRunNumber));

                Unit baseUnit = _chassis.RunBaseUnit(iRunNumber, module.ModuleNumber);


                // Only indexes from the curve's current count upward are added, and each value
                // also widens the module's `MinMax`.
                for (int i = moduleCurve.Points.Count; i < dataToAdd.Count; i++)
                {
                    double dataPoint = Unit.Convert(dataToAdd[i], baseUnit, toUnit);
                    dataPoint = Math.Round(dataPoint, iReadingPrecision);

                    module.MinMax.Update(dataPoint);

                    DateTime curDate = _dtStartGraph + tsCurTime;
                    moduleCurve.AddPoint(curDate.ToOADate(), dataPoint);
                    tsCurTime += tsGraphSampleFreq;
                }
                _minMaxScratch.Reset();
                // Matching Y axes: both axes get the same padded range built from both modules'
                // extremes. The left module's precision and type are used with `toUnit` for both
                // sides, which holds because matching is enabled only when both sides use equal
                // units.
                if (_ckMatchYAxis.Enabled && _ckMatchYAxis.Checked)
                {
                    GraphModule leftModule = _leftModule;
                    GraphModule rightModule = _rightModule;

                    if (leftModule != null && rightModule != null)
                    {
                        _minMaxScratch.Update(leftModule.MinMax);
                        _minMaxScratch.Update(rightModule.MinMax);

                        ChassissytaZo.SensorType leftModuleSensorType = _chassis.RunModuleType(iRunNumber, leftModule.ModuleNumber);
                        int iReadingPrecisionSide = _chassis.RunModulePrecision(iRunNumber, leftModule.ModuleNumber, toUnit);
                        AdjustYMinMax(ref _minMaxScratch, iReadingPrecisionSide, leftModuleSensorType);

                        Scale y2Scale = _zedGraph.GraphPane.Y2Axis.Scale;
                        y2Scale.Min = _minMaxScratch.Min;
                        y2Scale.Max = _minMaxScratch.Max;

                        Scale yScale = _zedGraph.GraphPane.YAxis.Scale;
                        yScale.Min = _minMaxScratch.Min;
                        yScale.Max = _minMaxScratch.Max;
                    }
                }
                else
                {
                    // Single axis: only this module's padded range is applied, and only when the
                    // chart is not zoomed, so appending points does not undo a user zoom.
                    _minMaxScratch.Update(module.MinMax);
                    AdjustYMinMax(ref _minMaxScratch, iReadingPrecision, moduleSensorType, false);
                    if (_zedGraph.GraphPane.ZoomStack.Count == 0)
                    {
                        Scale yScale = moduleCurve.IsY2Axis ? _zedGraph.GraphPane.Y2Axis.Scale : _zedGraph.GraphPane.YAxis.Scale;
                        yScale.Min = _minMaxScratch.Min;
                        yScale.Max = _minMaxScratch.Max;
                    }
                }

                
                // Adds each curve to `CurveList` at most once per `InitGraph`; the flags reset
                // when `InitGraph` empties the list.
                if (moduleCurve.Equals(_leftModuleLine))
                {
                    if (!_bLeftCurveAdded)
                    {
                        _bLeftCurveAdded = true;
                        _zedGraph.GraphPane.CurveList.Add(moduleCurve);
                    }
                }
                else if (moduleCurve.Equals(_rightModuleLine) && !_bRightCurveAdded)
                {
                    _bRightCurveAdded = true;
                    _zedGraph.GraphPane.CurveList.Add(moduleCurve);
                }

                _zedGraph.AxisChange();
                _zedGraph.Invalidate();
            }
        }

        /// <summary>
        /// Formats a point's time for tooltips. Calendar formats print `dtPoint` with tenths of a
        /// second. Elapsed formats print `dtPoint − dtStart` as seconds with 1 decimal, minutes
        /// with 3, hours with 5, or days, hours, minutes, seconds and tenths. Example: 90 s gives
        /// "90.0", "1.500" and "0.02500". 1 day 2 h 3 min 4.567 s gives "1d 02:03:04.5"; under one
        /// day the day part is empty, leaving a leading space.
        /// </summary>
        public static string FormatRunDataTime(DataTimeFormat dtFormat, DateTime dtPoint, DateTime dtStart)
        {
            string strFormatted = string.Empty;
            switch (dtFormat.Format)
            {
                case DataTimeFormat.DataFormat.DateTimeDayMonth:
                    strFormatted = dtPoint.ToString("dd-MM-yy HH:mm:ss.f");
                    break;
                case DataTimeFormat.DataFormat.DateTimeMonthDay:
                    strFormatted = dtPoint.ToString("MM-dd-yy HH:mm:ss.f");
                    break;
                case DataTimeFormat.DataFormat.ElapsedRunTimeDayHourMinuteSecond:
                case DataTimeFormat.DataFormat.ElapsedRunTimeMilliseconds:
                case DataTimeFormat.DataFormat.ElapsedRunTimeMin:
                case DataTimeFormat.DataFormat.ElapsedRunTimeHour:
                    TimeSpan dtStartDelta = dtPoint - dtStart;
                    switch (dtFormat.Format)
                    {
                        case DataTimeFormat.DataFormat.ElapsedRunTimeMilliseconds:
                            {
                                strFormatted = dtStartDelta.TotalSeconds.ToString("f1");
                            }
                            break;
                        case DataTimeFormat.DataFormat.ElapsedRunTimeMin:
                            {
                                strFormatted = (dtStartDelta.TotalMinutes.ToString("f3"));
                            }
                            break;
                        case DataTimeFormat.DataFormat.ElapsedRunTimeHour:
                            {
                                strFormatted = (dtStartDelta.TotalHours.ToString("f5"));
                            }
                            break;
                        case DataTimeFormat.DataFormat.ElapsedRunTimeDayHourMinuteSecond:
                            {
                                strFormatted = string.Format("{0} {1:D2}:{2:D2}:{3:D2}.{4:D1}", (dtStartDelta.TotalDays < 1) ? "" : Math.Floor(dtStartDelta.TotalDays).ToString("f0") + "d",
                                                                dtStartDelta.Hours, dtStartDelta.Minutes, dtStartDelta.Seconds, dtStartDelta.Milliseconds / 100);
                            }
                            break;
                        default:
                            break;
                    }

                    break;
            }
            return strFormatted;
        }
        #endregion

        /// <summary>
        /// A row's checkbox tells the chassis whether to download that row's run; the row's `Tag`
        /// is the run number.
        /// </summary>
        private void ckRun_CheckedChanged(object sender, EventArgs e)
        {
            DataViewerRunProgress ucRunProg = sender as DataViewerRunProgress;
            if (ucRunProg != null)
            {
                int iRunNumber = (int)ucRunProg.Tag;
                this._chassis.RunDownloadEnable(iRunNumber, ucRunProg.Checked);
            }
        }

        /// <summary>
        /// Runs once, 2 seconds into an export. It stops itself and shows the wait dialog on the UI
        /// thread unless the form is disposed.
        /// </summary>
        void _exportTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _exportTimer.Stop();
            if (this.InvokeRequired)
            {
                if (_showExportDelegate == null)
                {
                    _showExportDelegate = ShowExportDialog;
                }
                if (!IsDisposed)
                    this.Invoke(_showExportDelegate);
            }
            else
            {
                ShowExportDialog();
            }
        }
        /// <summary>
        /// Centres the WPF wait dialog on the application's main window and disables that window
        /// until `HideExportDialog` re-enables it.
        /// </summary>
        private void ShowExportDialog()
        {
            _exportWaitDlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            _exportWaitDlg.Owner = System.Windows.Application.Current.MainWindow;

            System.Windows.Application.Current.MainWindow.IsEnabled = false;
            _exportWaitDlg.Show();
        }

        /// <summary>
        /// Set for signed PDF exports. `HideExportDialog` then activates the main window once and
        /// clears the flag.
        /// </summary>
        bool bActivate = false;
        private delegate void ShowExportDialogDelegate();
        

        /// <summary>
        /// Hides the wait dialog from any thread, going through `Invoke` when called off the UI
        /// thread. Each way out of an export ends here, including the export thread's `finally`.
        /// </summary>
        public void HideExportDialogHelper()
        {
            if (this.InvokeRequired)
            {
                if (_hideExportDelegate == null)
                {
                    _hideExportDelegate = HideExportDialog;
                }
                if (!IsDisposed)
                    this.Invoke(_hideExportDelegate);
            }
            else
            {
                HideExportDialog();
            }
        }
        /// <summary>
        /// Undoes `btnExport_Click` and `ShowExportDialog`: stops the pending timer, re-enables the
        /// main window, hides the dialog and sets `SuspendDownloads` back to false. The catch also
        /// resumes downloads, so a failure here does not leave them suspended.
        /// </summary>
        private void HideExportDialog()
        {
            try
            {
               _exportTimer.Stop();
               
               System.Windows.Application.Current.MainWindow.IsEnabled = true;
                
               if (_exportWaitDlg != null)
               {
                   _exportWaitDlg.Hide();
               }
                
               _chassis.SuspendDownloads = false;

               if(bActivate)
               {
                   bActivate = false;
                   System.Windows.Application.Current.MainWindow.Activate();
               }
            }
            catch (Exception)
            {
                _chassis.SuspendDownloads = false;
            }
        }
        private delegate void HideExportDialogDelegate();
        /// <summary>
        /// Downloads are suspended here; HideExportDialog resumes them, as do the missing-template returns.
        /// </summary>
        private void btnExport_Click(object sender, EventArgs e)
        {
            try
            {
                _chassis.SuspendDownloads = true;

                // Bounds of the WPF main window, passed to each export; left null when they cannot
                // be read.
                Rectangle? owner = null;
                try
                {
                    owner = new Rectangle(new Point
                            (Convert.ToInt32(System.Windows.Application.Current.MainWindow.Left), Convert.ToInt32(System.Windows.Application.Current.MainWindow.Top)),
                        new Size(Convert.ToInt32(System.Windows.Application.Current.MainWindow.Width), Convert.ToInt32(System.Windows.Application.Current.MainWindow.Height)));
                }
                catch { }

                foreach (Form mainForm in System.Windows.Forms.Application.OpenForms)
                {
                    try
                    {
                        PropertyInfo propertyInfo = mainForm.GetType().GetProperty("AppSettings");
                        MethodInfo methodInfo = propertyInfo.GetGetMethod();

                        ApplicationSettingsBase settings = (ApplicationSettingsBase)methodInfo.Invoke(mainForm,
                                                                   methodInfo.GetParameters());
                        break;
                    }
                    catch (NullReferenceException) { }
                    catch (InvalidCastException) { }
                }

                // `FilterIndex` is 1-based: 1 is Excel, 2 is CSV, 3 is PDF and 4 is signed PDF.
                // Both PDF kinds also need the Excel template.
                using (SaveFileDialog dlgSave = new SaveFileDialog())
                {
                    dlgSave.DefaultExt = ".xls";
                    dlgSave.Filter = "Excel Workbook (*.xls)|*.xls"
                                   + "|Comma Separated Text File (*.csv;*.txt)|*.csv;*.txt"
                                   + "|PDF (*.pdf)|*.pdf"
                                   + "|Signed PDF (*.pdf)|*.pdf";
                    dlgSave.FilterIndex = 1;
                    dlgSave.RestoreDirectory = true;
                    dlgSave.OverwritePrompt = true;
                    dlgSave.InitialDirectory = (_sytaZoExportFolder);
                    if (DialogResult.OK == dlgSave.ShowDialog())
                    {
                        // The wait dialog appears only if the export is still running 2 seconds
                        // after this point.
                        _exportTimer.Start();
                        GraphModule baroModule = null;
                        // The run's first BARO module goes to every export with its selected unit.
                        // BARO data is included only when the BARO checkbox is both enabled and
                        // checked.
                        foreach (GraphModule module in _runGraphTypesList)
                        {
                            if (module.Type == GraphModule.Module.BARO)
                            {
                                baroModule = module;
                                break;
                            }
                        }
                        Unit baroUnit = (Unit)_cbBaroUnits.SelectedItem;

                        // The next save dialog opens in the folder just chosen.
                        _sytaZoExportFolder = (Path.GetDirectoryName(dlgSave.FileName));
                        if (dlgSave.FilterIndex == 1)
                        {
                            // Without the template the export stops before any thread starts, and
                            // hiding the dialog resumes downloads.
                            if (!File.Exists(_sytaZoExcelTemplate))
                            {
                                _exportTimer.Stop();
                                CrystalMessageBox.Show(ref _crystalMessageBox, "The Excel Template file is missing.\nPlease choose a new Excel Template by selecting \"Tools->Settings...\"");                                                                       
                                HideExportDialogHelper();
                                return;
                            }

                            // Each export reads the graphed run from `Tag`, so a run must be
                            // graphed; `btnExport` is enabled only after `Graph` has graphed one.
                            ExportXLS export = new ExportXLS((int)_zedGraph.Tag, _chassis, _leftModule, _rightModule, baroModule, _leftUnit, _rightUnit, baroUnit, _ckLeftModule.Checked, _ckRightModule.Checked, _ckExportBARO.Enabled && _ckExportBARO.Checked, _dataTimeFormat, _dtStartGraph, this, owner);
                            export.DestinationFullPath = (dlgSave.FileName);
                            export.TemplateFullPath = (_sytaZoExcelTemplate);
                            if (_leftModuleLine != null)
                                export.LeftColor = _leftModuleLine.Color;
                            if (_rightModuleLine != null)
                                export.RightColor = _rightModuleLine.Color;
                            export.ChartTitle = _zedGraph.GraphPane.Title.Text;
                            export.XAxisTitle = _zedGraph.GraphPane.XAxis.Title.Text;
                            export.Launch = true;

                            // The export runs on a new STA thread, and `SetApartmentState` must be
                            // called before `Start`. `DoExport` shows errors and hides the wait
                            // dialog when it finishes.
                            Thread exportThread = new Thread(new ParameterizedThreadStart(DoExport));
                            exportThread.SetApartmentState(ApartmentState.STA);
                            exportThread.Start(export);
                        }
                        else if (dlgSave.FilterIndex == 2)
                        {
                            ExportCSV export = new ExportCSV((int)_zedGraph.Tag, _chassis, _leftModule, _rightModule, baroModule, _leftUnit, _rightUnit, baroUnit, _ckLeftModule.Checked, _ckRightModule.Checked, _ckExportBARO.Enabled && _ckExportBARO.Checked, _dataTimeFormat, _dtStartGraph, this, owner);
                            export.DestinationFullPath = (dlgSave.FileName);
                            Thread exportThread = new Thread(new ParameterizedThreadStart(DoExport));
                            exportThread.SetApartmentState(ApartmentState.STA);
                            exportThread.Start(export);
                        }
                        else if (dlgSave.FilterIndex == 3 || dlgSave.FilterIndex == 4)
                        {
                            // Same template check as the Excel path.
                            if (!File.Exists(_sytaZoExcelTemplate))
                            {
                                _exportTimer.Stop();

                                CrystalMessageBox.Show(ref _crystalMessageBox, "The Excel Template file is missing.\nPlease choose a new Excel Template by selecting \"Tools->Settings...\"");                                                                       
                                HideExportDialogHelper();
                                return;
                            }

                            // A PDF export also writes a CSV and an XLS named after the chosen
                            // file, in the same folder. Spaces in the name become underscores
                            // unless a file with the new name already exists. Example: "Run 1.pdf"
                            // gives "Run_1.csv", or "Run 1.csv" when Run_1.csv is already there.
                            string sCSVDestination = Path.GetDirectoryName(dlgSave.FileName) + @"\" + Path.GetFileNameWithoutExtension(dlgSave.FileName) + ".csv";
                            string sCSVFileName = Path.GetFileName(sCSVDestination);
                            string sCSVFilePath = Path.GetDirectoryName(sCSVDestination);
                            if (sCSVFileName.Contains(" "))
                            {
                                sCSVFileName = sCSVFileName.Replace(" ", "_");
                                string fullpath = sCSVFilePath + @"\" + sCSVFileName;
                                if (!File.Exists(fullpath))
                                {
                                    sCSVDestination = fullpath;
                                }
                            }

                            string sXLSDestination = Path.GetDirectoryName(dlgSave.FileName) + @"\" + Path.GetFileNameWithoutExtension(dlgSave.FileName) + ".xls";
                            string sXLSFileName = Path.GetFileName(sXLSDestination);
                            string sXLSFilePath = Path.GetDirectoryName(sXLSDestination);
                            if (sXLSFileName.Contains(" "))
                            {
                                sXLSFileName = sXLSFileName.Replace(" ", "_");
                                string fullpath = sXLSFilePath + @"\" + sXLSFileName;
                                if (!File.Exists(fullpath))
                                {
                                    sXLSDestination = fullpath;
                                }
                            }

                            // `GetTempFileName` creates an empty temp file, and ".xls" is appended
                            // to its name to form the workbook used to build the PDF. `DoExport`
                            // deletes both afterwards.
                            string sXLSTemplatePath = Path.GetTempFileName() + ".xls";
                            try
                            {
                                ExportCSV csv = new ExportCSV((int)_zedGraph.Tag, _chassis, _leftModule, _rightModule, baroModule, _leftUnit, _rightUnit, baroUnit, _ckLeftModule.Checked, _ckRightModule.Checked, _ckExportBARO.Enabled && _ckExportBARO.Checked, _dataTimeFormat, _dtStartGraph, this, owner);
                                csv.DestinationFullPath = sCSVDestination;

                                ExportXLS xls = new ExportXLS((int)_zedGraph.Tag, _chassis, _leftModule, _rightModule, baroModule, _leftUnit, _rightUnit, baroUnit, _ckLeftModule.Checked, _ckRightModule.Checked, _ckExportBARO.Enabled && _ckExportBARO.Checked, _dataTimeFormat, _dtStartGraph, this, owner);
                                xls.TemplateFullPath = (_sytaZoExcelTemplate);
                                xls.Graph = _zedGraph;
                                if (_leftModuleLine != null)
                                    xls.LeftColor = _leftModuleLine.Color;
                                if (_rightModuleLine != null)
                                    xls.RightColor = _rightModuleLine.Color;
                                xls.ChartTitle = _zedGraph.GraphPane.Title.Text;
                                xls.XAxisTitle = _zedGraph.GraphPane.XAxis.Title.Text;

                                // The workbook for the PDF is written now, on the UI thread, with
                                // `ExportForPDF` set. The same `ExportXLS` is then pointed at the
                                // final XLS path and exported again on the export thread.
                                xls.DestinationFullPath = (sXLSTemplatePath);
                                xls.ExportForPDF = true;
                                xls.Export();

                                xls.DestinationFullPath = (sXLSDestination);
                                xls.ExportForPDF = false;
                               
                                ExportPDF pdf = new ExportPDF((int)_zedGraph.Tag, _chassis, _leftModule, _rightModule, baroModule, _leftUnit, _rightUnit, baroUnit, _ckLeftModule.Checked, _ckRightModule.Checked, _ckExportBARO.Enabled && _ckExportBARO.Checked, _dataTimeFormat, _dtStartGraph, this, owner);

                                pdf.DestinationFullPath = (dlgSave.FileName);
                                pdf.Settings = _settings;
                                pdf.ExcelTemplatePath = (sXLSTemplatePath);
                                pdf.ExcelAttachmentPath = (sXLSDestination);
                                pdf.CSVAttachmentPath = (sCSVDestination);
                                // Signed PDFs also reactivate the main window once the wait dialog
                                // is hidden.
                                if (dlgSave.FilterIndex == 4)
                                {
                                    bActivate = true;
                                    pdf.Signed = true;
                                }

                                // `ExportHolder` carries the three exports and the temp workbook
                                // path to `DoExport`. `DoExport` exports the CSV, then the XLS,
                                // then the PDF, and removes the intermediate files.
                                ExportHolder holder = new ExportHolder(pdf, csv, xls, sXLSTemplatePath);

                                Thread exportThread = new Thread(new ParameterizedThreadStart(DoExport));
                                exportThread.SetApartmentState(ApartmentState.STA);                                
                                exportThread.Start(holder);
                            }
                            catch
                            {
                                // Setup failed, so no export thread will run; the timer is
                                // stopped, the dialog hidden and downloads resumed here.
                                _exportTimer.Stop();
                                HideExportDialogHelper();
                            }
                        }
                    }
                    else
                    {
                        // The save dialog was cancelled; downloads resume at once.
                        _exportTimer.Stop();
                        HideExportDialogHelper();
                    }
                }
            }
            catch (Exception)
            {
                _exportTimer.Stop();
                HideExportDialogHelper();
            }
        }

        /// <summary>
        /// Pops every zoom level, returning to the scale in place before the first zoom.
        /// </summary>
        private void btnResetChart_Click(object sender, EventArgs e)
        {
            _zedGraph.GraphPane.ZoomStack.PopAll(_zedGraph.GraphPane);
            _zedGraph.AxisChange();
            _zedGraph.Invalidate();
        }

        /// <summary>
        /// Applies a newly chosen unit to one side. It creates that side's curve and caption on
        /// first use (left blue on Y, right red on Y2) and labels them with the unit. It then
        /// resets the module's extremes and points, configures the axis for the sensor type, and
        /// replots from the first sample. Changes while the combo box has no `DataSource`, such as
        /// while `InitGraph` clears it, are ignored. Zoom is dropped first because the replot
        /// rebuilds Y ranges only when the zoom stack is empty.
        /// </summary>
        private void _cbUnit_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // With no run graphed, the run number defaults to 0.
                int iRunNum = 0;
                if (_zedGraph.Tag != null)
                    iRunNum = (int)_zedGraph.Tag;

                ComboBox selectedComboBox = sender as ComboBox;
                Unit selectedUnit = selectedComboBox.SelectedItem as Unit;

                GraphModule selectedModule = null;
                Axis graphYAxis = null;
                bool bYAxisLeft = true;
                LineItem moduleLine = null;

                if (selectedComboBox.DataSource != null)
                {
                    //Stupid hack
                    _zedGraph.GraphPane.ZoomStack.PopAll(_zedGraph.GraphPane);

                    if (_cbLeftModuleUnit.Equals(sender))
                    {
                        selectedModule = _leftModule;
                        graphYAxis = _zedGraph.GraphPane.YAxis;
                        moduleLine = _leftModuleLine;
                        bYAxisLeft = true;
                        _leftUnit = selectedUnit;
                    }
                    else if (_cbRightModuleUnit.Equals(sender))
                    {
                        selectedModule = _rightModule;
                        graphYAxis = _zedGraph.GraphPane.Y2Axis;
                        moduleLine = _rightModuleLine;
                        bYAxisLeft = false;
                        _rightUnit = selectedUnit;
                    }
                    else
                    {
                        throw new Exception("Unhandled cbUnit selection");
                    }

                    int iReadingPrecision = _chassis.RunModulePrecision(iRunNum, selectedModule.ModuleNumber, selectedUnit);


                    // The tick label format follows the unit's precision: precision 2 gives "F2",
                    // which shows 3.14159 as 3.14.
                    graphYAxis.Scale.Format = string.Format("F{0}", iReadingPrecision);

                    TextObj moduleTitle = null;
                    bool bAddGraph = false;

                    if (moduleLine == null)
                    {
                        moduleLine = new LineItem(selectedUnit.ToString(), null, Color.Gray, SymbolType.None, 2);
                        if (bYAxisLeft)
                        {
                            moduleLine.Color = Color.FromArgb(0, 156, 255);
                            moduleLine.IsY2Axis = false;

                            if (_leftModuleTitle == null)
                            {
                                // The left caption sits at X scale 0 and the right caption at the
                                // chart's right edge, both at 0.04 of the chart height. Each is
                                // added to `GraphObjList` only when it is first created.
                                _leftModuleTitle = new TextObj("", 0, 0.04, CoordType.XScaleYChartFraction, AlignH.Left,
                                                              AlignV.Center);
                                bAddGraph = true;
                            }

                            _leftModuleTitle.FontSpec.StringAlignment = StringAlignment.Near;
                            moduleTitle = _leftModuleTitle;
                        }
                        else
                        {
                            moduleLine.Color = Color.FromArgb(255, 0, 0);
                            moduleLine.IsY2Axis = true;

                            if (_rightModuleTitle == null)
                            {
                                _rightModuleTitle = new TextObj("", 1, 0.04, CoordType.ChartFraction, AlignH.Right,
                                                               AlignV.Center);
                                bAddGraph = true;
                            }

                            _rightModuleTitle.FontSpec.StringAlignment = StringAlignment.Far;
                            moduleTitle = _rightModuleTitle;
                        }

                        moduleTitle.FontSpec.FontColor = moduleLine.Color;
                        moduleTitle.FontSpec.IsBold = true;
                        moduleTitle.FontSpec.Size = 23f;
                        moduleTitle.FontSpec.Border.IsVisible = false;
                    }

                    // `Tag` links the curve to its module; `_cbModule_SelectedIndexChanged` reads
                    // it to detect a swap.
                    moduleLine.Tag = selectedModule;

                    if (bAddGraph)
                    {
                        _zedGraph.GraphPane.GraphObjList.Add(moduleTitle);
                    }

                    moduleLine.Label.Text = selectedUnit.ToString();

                    if (bYAxisLeft)
                    {
                        _leftModuleLine = moduleLine;
                        _leftModuleTitle.Text = _leftModuleLine.Label.Text;
                    }
                    else
                    {
                        _rightModuleLine = moduleLine;
                        _rightModuleTitle.Text = _rightModuleLine.Label.Text;
                    }

                    selectedModule.MinMax.Reset();

                    // A fresh point list makes `UpdateGraph` replot every sample in the new unit
                    // instead of appending.
                    moduleLine.Points = new PointPairList();

                    Axis axisToConfigure = (moduleLine.IsY2Axis) ? _zedGraph.GraphPane.Y2Axis : _zedGraph.GraphPane.YAxis;
                    ConfigureYAxis(axisToConfigure, _chassis.RunModuleType(iRunNum, selectedModule.ModuleNumber));

                    // The units decide whether Y matching is allowed. When matching is on, both
                    // curves are replotted together so they share one range.
                    HandleYMatchingEnabling();
                    if (_ckMatchYAxis.Enabled && _ckMatchYAxis.Checked)
                    {
                        selectedModule.MinMax.Reset();
                        UpdateGraphAllModules();
                    }
                    else
                    {
                        UpdateGraph(selectedModule, selectedUnit, moduleLine);
                    }

                    // The axis and caption show only while that side's checkbox is enabled and
                    // checked; only the left side turns its major grid on here.
                    if (bYAxisLeft)
                    {
                        if (_ckLeftModule.Enabled && _ckLeftModule.Checked)
                        {
                            graphYAxis.Scale.IsVisible = true;
                            graphYAxis.IsVisible = true;
                            graphYAxis.MajorGrid.IsVisible = true;
                            if (_leftModuleTitle != null)
                                _leftModuleTitle.IsVisible = true;
                        }
                        else
                        {
                            graphYAxis.IsVisible = false;
                            if (_leftModuleTitle != null)
                                _leftModuleTitle.IsVisible = false;
                        }
                    }
                    else
                    {
                        if (_ckRightModule.Enabled && _ckRightModule.Checked)
                        {
                            graphYAxis.Scale.IsVisible = true;
                            graphYAxis.IsVisible = true;
                            if (_rightModuleTitle != null)
                                _rightModuleTitle.IsVisible = true;
                        }
                        else
                        {
                            graphYAxis.IsVisible = false;
                            if (_rightModuleTitle != null)
                                _rightModuleTitle.IsVisible = false;
                        }
                    }

                    _zedGraph.AxisChange();
                    _zedGraph.Invalidate();
                }
            }
            catch (InvalidCastException ex)
            {
                Trace.TraceError(ex.Message);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// Closes any open dialogs, stops polling and detaches the timer, chassis and settings handlers.
        /// </summary>
        private void DownloadChassisRunsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            _chassis.PropertyChanged -= ChassisPropertyChangeHandler;
            _chassis.UploadEvent -= _chassis_UploadEvent;
            _settings.PropertyChanged -= settings_PropertyChanged;

            if (_recordDialog != null)
            {
                _recordDialog.Close();
            }

            if (_crystalMessageBox != null)
            {
                _crystalMessageBox.Close();
            }

            _zedGraph.PointValueEvent -= zedGraph_PointValueEvent;

            _timer.Stop();

            _timer.Elapsed -= _timer_Elapsed;
        }

        /// <summary>
        /// Keeps the two side checkboxes consistent. Checking an empty side while the other side
        /// shows a module moves that module across and unchecks the other side. Unchecking a side
        /// when the other is off or disabled checks it again, so at least one side stays on, except
        /// while `InitGraph` runs. Checking a side that shows the same module as the other picks a
        /// different module for it, or unchecks the other side in a one-module run. Curve, caption
        /// and axis visibility then follow the checkbox.
        /// </summary>
        private void _ckModule_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                CheckBox thisModuleCheckbox = sender as CheckBox;
                ComboBox thisCombobox = null;
                ComboBox otherCombobox = null;
                ComboBox thisUnitsCombobox = null;
                CheckBox otherModuleCheckBox = null;
                TextObj thisModuleTitle = null;
                LineItem thisModuleLine = null;
                Axis thisYAxis = null;
                Axis otherYAxis = null;
                GraphModule thisModule;
                GraphModule otherModule;


                if (thisModuleCheckbox == _ckLeftModule)
                {
                    otherModuleCheckBox = _ckRightModule;
                    thisCombobox = _cbLeftModule;
                    otherCombobox = _cbRightModule;
                    thisUnitsCombobox = _cbLeftModuleUnit;
                    thisModuleTitle = _leftModuleTitle;
                    thisModuleLine = _leftModuleLine;
                    thisYAxis = _zedGraph.GraphPane.YAxis;
                    otherYAxis = _zedGraph.GraphPane.Y2Axis;
                    thisModule = _leftModule;
                    otherModule = _rightModule;
                }
                else
                {
                    otherModuleCheckBox = _ckLeftModule;
                    thisCombobox = _cbRightModule;
                    otherCombobox = _cbLeftModule;
                    thisUnitsCombobox = _cbRightModuleUnit;
                    thisModuleTitle = _rightModuleTitle;
                    thisModuleLine = _rightModuleLine;
                    thisYAxis = _zedGraph.GraphPane.Y2Axis;
                    otherYAxis = _zedGraph.GraphPane.YAxis;
                    thisModule = _rightModule;
                    otherModule = _leftModule;
                }

                if (thisModuleCheckbox.Checked && (thisModule == null) && (otherModuleCheckBox.Checked) && (otherModule != null))
                {
                    thisCombobox.Items.Clear();
                    thisModule = otherModule;
                    thisCombobox.Items.Add(otherModule);
                    thisCombobox.SelectedIndex = 0;
                    otherModuleCheckBox.Checked = false;
                    if (thisModule != null)
                    {
                        if (thisModuleTitle != null)
                            thisModuleTitle.IsVisible = thisModuleCheckbox.Checked;
                        if (thisModuleLine != null)
                        {
                            thisModuleLine.IsVisible = thisModuleCheckbox.Checked;
                            thisModuleLine.Label.IsVisible = thisModuleCheckbox.Checked;
                        }
                        if (thisYAxis != null)
                        {
                            thisYAxis.IsVisible = thisModuleCheckbox.Checked;
                            thisYAxis.Scale.IsVisible = thisModuleCheckbox.Checked;
                        }
                    }
                    else
                    {
                        if (thisModuleTitle != null)
                            thisModuleTitle.IsVisible = false;
                        if (thisModuleLine != null)
                        {
                            thisModuleLine.IsVisible = false;
                            thisModuleLine.Label.IsVisible = false;
                        }
                        if (thisYAxis != null)
                        {
                            thisYAxis.IsVisible = false;
                        }
                    }
                }
                else if ((!thisModuleCheckbox.Checked && (otherModuleCheckBox.Enabled == false || otherModuleCheckBox.Checked == false)) && !_bInitGraphRunning)
                {
                    // Setting `Checked` re-enters this handler for the same checkbox.
                    thisModuleCheckbox.Checked = true;
                }
                else if (thisModuleCheckbox.Enabled && thisModuleLine != null)
                {
                    if (thisModuleCheckbox.Enabled && thisModuleCheckbox.Checked)
                    {
                        //If we are the same module and the opposite is checked, select new module
                        if (otherModuleCheckBox.Checked && otherModuleCheckBox.Enabled && thisCombobox != null && thisModule != null && otherCombobox != null && otherModule != null)
                        {
                            if (thisModule.Equals(otherModule))
                            {
                                bool bDone = false;
                                foreach (GraphModule nextModule in _runGraphTypesList)
                                {
                                    if (!otherModule.Equals(nextModule))
                                    {
                                        thisCombobox.Items.Clear();
                                        thisCombobox.Items.Add(nextModule);
                                        thisCombobox.SelectedIndex = 0;
                                        bDone = true;
                                        break;
                                    }
                                }

                                if (!bDone)
                                {
                                    otherModuleCheckBox.Checked = false;
                                }
                            }
                        }
                    }

                    if (thisModule != null)
                    {
                        thisModuleTitle.IsVisible = thisModuleCheckbox.Checked;
                        thisModuleLine.IsVisible = thisModuleCheckbox.Checked;
                        thisModuleLine.Label.IsVisible = thisModuleCheckbox.Checked;
                        thisYAxis.Scale.IsVisible = thisModuleCheckbox.Checked;
                        thisYAxis.IsVisible = thisModuleCheckbox.Checked;
                    }
                    else
                    {
                        thisModuleTitle.IsVisible = false;
                        thisModuleLine.IsVisible = false;
                        thisModuleLine.Label.IsVisible = false;
                        thisYAxis.IsVisible = false;
                    }
                }

                // Module and unit choices can be edited only while the side is checked.
                thisCombobox.Enabled = thisModuleCheckbox.Checked;
                thisUnitsCombobox.Enabled = thisModuleCheckbox.Checked;

                HandleYMatchingEnabling();

                // The major grid goes to the left axis when it is on and has a module, otherwise
                // to the right axis.
                if (thisModuleCheckbox == _ckLeftModule)
                {
                    if (thisModuleCheckbox.Enabled && thisModuleCheckbox.Checked && thisCombobox.SelectedItem != null)
                    {
                        thisYAxis.MajorGrid.IsVisible = true;
                        otherYAxis.MajorGrid.IsVisible = false;
                    }
                    else
                    {
                        thisYAxis.MajorGrid.IsVisible = false;
                        otherYAxis.MajorGrid.IsVisible = true;
                    }
                }
                else if (thisModuleCheckbox == _ckRightModule && thisModuleCheckbox.Enabled && thisModuleCheckbox.Checked)
                {
                    if (_ckLeftModule.Enabled == false || _ckLeftModule.Checked == false || _cbLeftModule.SelectedItem == null)
                    {
                        thisYAxis.MajorGrid.IsVisible = true;
                        otherYAxis.MajorGrid.IsVisible = false;
                    }
                }

                _zedGraph.AxisChange();
                _zedGraph.Refresh();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Keeps every row one pixel narrower than the panel's client area.
        /// </summary>
        private void _runsPanel_Layout(object sender, LayoutEventArgs e)
        {
            for (int iUI = 0; iUI < _runUIElements.Count; iUI++)
            {  
                _runUIElements[iUI].Width = (_runsPanel.ClientSize.Width -1);
            }
        }

        /// <summary>
        /// Trims ZedGraph's context menu, matching items by their `Tag` strings. "set_default" and
        /// "unzoom" are removed, and "undo_all" takes the reset button's text, so the menu offers
        /// the same full unzoom as that button. Items are removed after the loop because a
        /// collection cannot change during its own `foreach`.
        /// </summary>
        private void _zedGraph_ContextMenuBuilder(ZedGraphControl sender, ContextMenuStrip menuStrip, Point mousePt, ZedGraphControl.ContextMenuObjectState objState)
        {
            try
            {
                List<ToolStripMenuItem> removeItems = new List<ToolStripMenuItem>();
                //Remove non application needed items
                foreach (ToolStripMenuItem item in menuStrip.Items)
                {
                    if (item.Tag is string)
                    {
                        switch ((string)item.Tag)
                        {
                            case "set_default":
                            case "unzoom":
                                removeItems.Add(item);
                                break;
                            case "undo_all":
                                item.Text = _btnResetChart.Text;
                                break;
                        }
                    }
                }
                foreach (ToolStripMenuItem item in removeItems)
                {
                    menuStrip.Items.Remove(item);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Applies the chosen format to the X axis and saves it to settings. Selections made by
        /// `Load` and `settings_PropertyChanged` pass through here too.
        /// </summary>
        private void _cbTimeFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                _dataTimeFormat = (DataTimeFormat)_cbTimeFormat.SelectedItem;
                UpdateXAxis();
                // Saved as the enum's int value, the same form the constructor reads.
                _settings.PropertyValues["DataTimeFormat"].PropertyValue = (int)_dataTimeFormat.Format;
                _settings.Save();
            }
            catch { }
        }

        private void _pnlBelowChart_SizeChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Pads a min/max range for display. On/off sensors have -0.5 to 1.5 added. Otherwise the
        /// range is scaled to whole steps of the reading precision and widened by 2 steps each way.
        /// Its span is raised to at least 100 steps, increased by 10%, rounded up to a multiple of
        /// 100, and centred on the padded middle. Example: precision 1 and 2.34 to 5.67 give 23 to
        /// 56, then 21 to 58 with middle 39; the span of 37 becomes 100, then 110, then 200, for a
        /// result of -6.1 to 13.9.
        /// </summary>
        public static void AdjustYMinMax(ref MinMaxPoint minMax, int nReadingPrecision, ChassissytaZo.SensorType sensorType, bool bResetMinMax = true)
        {
            if (sensorType == ChassissytaZo.SensorType.OnOff)
            {
                minMax.Update(-.5, 1.5);
            }
            else
            {
                double dDivFactor = Math.Pow(10, nReadingPrecision);
                // Casting to int truncates toward zero, so 23.4 becomes 23 and -23.4 becomes -23.
                int iMin = (int)(minMax.Min * dDivFactor);
                int iMax = (int)(minMax.Max * dDivFactor);
                int iDiff = iMax - iMin;

                iMin -= 2;
                iMax += 2;

                // Integer division, so 79 / 2 gives 39.
                int iAvg = (iMax + iMin) / 2;
                iDiff = iMax - iMin;

                if (iDiff < 100)
                    iDiff = 100;

                // Adds 10% headroom, then rounds up to a multiple of 100: 110 becomes 200, and 200
                // stays 200.
                iDiff = iDiff + iDiff / 10;

                if (iDiff % 100 != 0)
                    iDiff = iDiff + (100 - iDiff % 100);

                iMax = iAvg + (iDiff / 2);
                iMin = iMax - iDiff;


                // When `bResetMinMax` is set, the old extremes are cleared before the padded range
                // is stored; otherwise the padded range is merged into them.
                if (bResetMinMax)
                {
                    minMax.Reset();
                }

                minMax.Update(iMin / dDivFactor, iMax / dDivFactor);
            }
        }


        /// <summary>
        /// Tops up each side that is checked and enabled through `UpdateGraph`; does nothing with
        /// no run graphed.
        /// </summary>
        private void UpdateGraphAllModules()
        {
            if (_zedGraph != null && _zedGraph.Tag != null)
            {
                _zedGraph.AxisChange();
                _zedGraph.Invalidate();

                if (_ckLeftModule.Checked && _ckLeftModule.Enabled)
                {
                    UpdateGraph(_leftModule, _leftUnit, _leftModuleLine);
                }
                if (_ckRightModule.Checked && _ckRightModule.Enabled)
                {
                    UpdateGraph(_rightModule, _rightUnit, _rightModuleLine);
                }
            }
        }

        /// <summary>
        /// Replots both curves from scratch when matching is toggled. Points are cleared, zoom is
        /// dropped, extremes are reset when matching turns on, and `UpdateGraphAllModules` adds
        /// every sample again. Ignored while the checkbox is disabled.
        /// </summary>
        private void _ckMatchYAxis_CheckedChanged(object sender, EventArgs e)
        {
            if (_ckMatchYAxis.Enabled)
            {
                if (_leftModuleLine != null)
                    _leftModuleLine.Clear();
                if (_rightModuleLine != null)
                    _rightModuleLine.Clear();

                _zedGraph.GraphPane.ZoomStack.PopAll(_zedGraph.GraphPane);

                if (_ckLeftModule.Checked && _ckLeftModule.Enabled)
                {
                    GraphModule selectedModule = _leftModule;
                    if(_ckMatchYAxis.Checked)
                        selectedModule.MinMax.Reset();
                }
                if (_ckRightModule.Checked && _ckRightModule.Enabled)
                {
                    GraphModule selectedModule = _rightModule;
                    if (_ckMatchYAxis.Checked)
                        selectedModule.MinMax.Reset();
                }

                UpdateGraphAllModules();
            }
        }

        /// <summary>
        /// Y matching is possible only when both sides are enabled and checked, both units are
        /// chosen, and the units are equal with the same `Absolute` value. Otherwise the checkbox
        /// is disabled.
        /// </summary>
        private void HandleYMatchingEnabling()
        {
            _ckMatchYAxis.Enabled = false;
            if (_ckLeftModule.Enabled && _ckLeftModule.Checked &&
                _ckRightModule.Enabled && _ckRightModule.Checked &&
                _rightUnit != null && _leftUnit != null)
            {
                _ckMatchYAxis.Enabled = _leftUnit.Equals(_rightUnit) && _leftUnit.Absolute == _rightUnit.Absolute;
            }
        }

        /// <summary>
        /// The module combo boxes normally hold a single item. On drop-down the list is refilled
        /// with all of the run's modules, and the current pick is selected again.
        /// </summary>
        private void _cbModule_DropDown(object sender, EventArgs e)
        {
            try
            {
                ComboBox selectedCombo = sender as ComboBox;
                selectedCombo.SuspendLayout();
                GraphModule selectedModule = selectedCombo == _cbLeftModule ? _leftModule : _rightModule;

                selectedCombo.Items.Clear();

                for (int i = 0; i < _runGraphTypesList.Count; i++)
                {
                    selectedCombo.Items.Add(_runGraphTypesList[i]);
                }

                selectedCombo.SelectedItem = selectedModule;
                selectedCombo.ResumeLayout();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Records a side's new module and refreshes its unit list. Picking the module already
        /// shown on the other side swaps them: the other side takes this side's previous module,
        /// read from its curve's `Tag`, and each unit moves with its module. `_bAlreadyInSwap`
        /// blocks the nested call fired by the other combo box, and no swap happens while
        /// `InitGraph` runs. Without a swap the unit list is rebuilt, keeping the current unit or
        /// taking the run's default.
        /// </summary>
        private void _cbModule_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                ComboBox selectedCombo = sender as ComboBox;
                GraphModule selectedModule = selectedCombo.SelectedItem as GraphModule;
                bool bSwapped = false;
                ComboBox thisUnitCombo;

                if (selectedCombo == _cbLeftModule)
                {
                    _leftModule = selectedModule;
                    thisUnitCombo = _cbLeftModuleUnit;
                    if (_leftModuleLine != null)
                    {
                        if (_rightModuleLine != null && _rightModuleLine.Tag != null)
                        {
                            GraphModule rightModule = _rightModuleLine.Tag as GraphModule;
                            if (rightModule.Equals(selectedModule) && !_bAlreadyInSwap && !_bInitGraphRunning)
                            {
                                _bAlreadyInSwap = true;
                                bSwapped = true;
                                GraphModule leftModule = _leftModuleLine.Tag as GraphModule;
                                if (leftModule != null)
                                {
                                    Unit lastLeftUnit = _leftUnit;
                                    Unit lastRightUnit = _rightUnit;

                                    _cbRightModule.Items.Clear();
                                    _cbRightModule.Items.Add(leftModule);
                                    _rightModuleLine.Tag = leftModule;
                                    _cbRightModule.SelectedIndex = 0;
                                    int iRunNumber = 0;
                                    if (_zedGraph.Tag != null)
                                        iRunNumber = (int)_zedGraph.Tag;
                                    List<Unit> availableLeftUnits = _chassis.RunAvailableUnits(iRunNumber, selectedModule.ModuleNumber);
                                    List<Unit> availableRightUnits = _chassis.RunAvailableUnits(iRunNumber, leftModule.ModuleNumber);

                                    _cbLeftModuleUnit.DataSource = availableLeftUnits;
                                    _cbRightModuleUnit.DataSource = availableRightUnits;

                                    // A side with no unit yet gets its module's default unit.
                                    if (lastLeftUnit == null)
                                        lastLeftUnit = _chassis.RunDefaultUnit((int)_zedGraph.Tag, leftModule.ModuleNumber);
                                    if (lastRightUnit == null)
                                        lastRightUnit = _chassis.RunDefaultUnit((int)_zedGraph.Tag, selectedModule.ModuleNumber);

                                    _cbLeftModuleUnit.SelectedItem = lastRightUnit;
                                    _cbRightModuleUnit.SelectedItem = lastLeftUnit;
                                }
                                else
                                {
                                    bSwapped = false;
                                }

                                _bAlreadyInSwap = false;
                            }
                        }
                        _leftModuleLine.Tag = selectedModule;
                    }
                }
                else
                {
                    _rightModule = selectedModule;
                    thisUnitCombo = _cbRightModuleUnit;
                    if (_rightModuleLine != null)
                    {
                        if (_leftModuleLine != null && _leftModuleLine.Tag != null)
                        {
                            GraphModule leftModule = _leftModuleLine.Tag as GraphModule;
                            if (leftModule.Equals(selectedModule) && !_bAlreadyInSwap && !_bInitGraphRunning)
                            {
                                _bAlreadyInSwap = true;
                                bSwapped = true;
                                GraphModule rightModule = _rightModuleLine.Tag as GraphModule;
                                if (rightModule != null)
                                {
                                    Unit lastLeftUnit = _leftUnit;
                                    Unit lastRightUnit = _rightUnit;

                                    _cbLeftModule.Items.Clear();
                                    _cbLeftModule.Items.Add(rightModule);
                                    _leftModuleLine.Tag = rightModule;
                                    _cbLeftModule.SelectedIndex = 0;

                                    List<Unit> availableLeftUnits = _chassis.RunAvailableUnits((int)_zedGraph.Tag, rightModule.ModuleNumber);
                                    List<Unit> availableRightUnits = _chassis.RunAvailableUnits((int)_zedGraph.Tag, selectedModule.ModuleNumber);

                                    _cbLeftModuleUnit.DataSource = availableLeftUnits;
                                    _cbRightModuleUnit.DataSource = availableRightUnits;

                                    if (lastLeftUnit == null)
                                        lastLeftUnit = _chassis.RunDefaultUnit((int)_zedGraph.Tag, rightModule.ModuleNumber);
                                    if (lastRightUnit == null)
                                        lastRightUnit = _chassis.RunDefaultUnit((int)_zedGraph.Tag, selectedModule.ModuleNumber);

                                    _cbLeftModuleUnit.SelectedItem = lastRightUnit;
                                    _cbRightModuleUnit.SelectedItem = lastLeftUnit;
                                }
                                else
                                {
                                    bSwapped = false;
                                }

                                _bAlreadyInSwap = false;
                            }
                        }
                        _rightModuleLine.Tag = selectedModule;

                    }
                }

                // Skipped after a swap, which has already set both unit lists.
                if (!_bAlreadyInSwap && !bSwapped)
                {
                    Unit lastSelectedUnit = thisUnitCombo.SelectedItem as Unit;
                    List<Unit> availableUnits = _chassis.RunAvailableUnits((int)_zedGraph.Tag, selectedModule.ModuleNumber);
                    thisUnitCombo.DataSource = availableUnits;
                    if(lastSelectedUnit == null)
                        lastSelectedUnit = _chassis.RunDefaultUnit((int)_zedGraph.Tag, selectedModule.ModuleNumber);
                    thisUnitCombo.SelectedItem = lastSelectedUnit;
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Polling runs only while the form is visible.
        /// </summary>
        private void DownloadChassisRunsForm_VisibleChanged(object sender, EventArgs e)
        { 
            _timer.Enabled = Visible;
        }

        /// <summary>
        /// Fills the BARO unit list from the run's BARO module, which `InitGraph` stored in the
        /// checkbox `Tag`, and selects its default unit. Unchecking empties and disables the list.
        /// </summary>
        private void _ckExportBARO_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (_ckExportBARO.Checked)
                {
                    GraphModule selectedModule = _ckExportBARO.Tag as GraphModule;
                    _cbBaroUnits.Enabled = true;
                    _cbBaroUnits.DataSource = _chassis.RunAvailableUnits((int)_zedGraph.Tag, selectedModule.ModuleNumber);
                    _cbBaroUnits.SelectedItem = _chassis.RunDefaultUnit((int)_zedGraph.Tag, selectedModule.ModuleNumber);
                }
                else
                {
                    _cbBaroUnits.DataSource = null;
                    _cbBaroUnits.Enabled = false;
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Stops the tooltip from being shown again on every mouse move while it is already up.
        /// </summary>
        bool _isRecordTooltipShowing = false;

        /// <summary>
        /// A disabled button raises no mouse events of its own, so hovering is tracked on `panel1`
        /// and the child is found with `GetChildAtPoint`. While the pointer is over the disabled
        /// record button, the tooltip is shown by hand at the button's centre for up to 10 seconds.
        /// It is hidden once the pointer leaves the button.
        /// </summary>
        private void panel1_MouseMove(object sender, MouseEventArgs e)
        {
            Control child = panel1.GetChildAtPoint(e.Location);
            if (child != null && child.Name == _btnToggleRecord.Name && !_btnToggleRecord.Enabled)
            {
                if (!_isRecordTooltipShowing)
                {
                    _isRecordTooltipShowing = true;
                    string toolTip = _tooltipRecord.GetToolTip(_btnToggleRecord);
                    _tooltipRecord.Show(toolTip, _btnToggleRecord, _btnToggleRecord.Width / 2, _btnToggleRecord.Height / 2, 10000);
                }
            }
            else
            {
                if (_isRecordTooltipShowing)
                {
                    _tooltipRecord.Hide(_btnToggleRecord);
                    _isRecordTooltipShowing = false;
                }
            }
        }

        /// <summary>
        /// Moving into the runs panel also hides the tooltip.
        /// </summary>
        private void _runsPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isRecordTooltipShowing)
            {
                _tooltipRecord.Hide(_btnToggleRecord);
                _isRecordTooltipShowing = false;
            }
        }

        /// <summary>
        /// Starts recording when the button reads Record and otherwise stops, after checking the
        /// chassis status. Stopping is refused when the reply has none of
        /// `IsRecordingAvailableToDo`, `IsRecording`, `MemoryFull` and `LowBattery`. Starting is
        /// refused when already recording and not available. A locked screen, or run tags enabled
        /// while not recording, goes through the modal `RecordDialog`; other cases call
        /// `StartRecording` or `StopRecording` directly. On success the button stays disabled until
        /// `ChassisPropertyChangeHandler` sees `IsRecording` change.
        /// </summary>
        private void _btnToggleRecord_Click(object sender, EventArgs e)
        {
            // Disabled first, so a second click is not taken while this request is pending.
            _btnToggleRecord.Enabled = false;
            try
            {
                bool requestRecord = (_btnToggleRecord.Text == global::GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.btnContentRecord);
                ChassissytaZo.RecordRequestResult reply = _chassis.GetRecordingStatus();

                if (!requestRecord && !reply.HasFlag(ChassissytaZo.RecordRequestResult.IsRecordingAvailableToDo) &&
                    !reply.HasFlag(ChassissytaZo.RecordRequestResult.IsRecording) &&
                    !reply.HasFlag(ChassissytaZo.RecordRequestResult.MemoryFull) &&
                    !reply.HasFlag(ChassissytaZo.RecordRequestResult.LowBattery))
                {
                    DisplayRecordingErrorMessage(requestRecord, reply);
                    _btnToggleRecord.Enabled = true;
                }
                else
                {
                    if (requestRecord && reply.HasFlag(ChassissytaZo.RecordRequestResult.IsRecording) &&
                        !reply.HasFlag(ChassissytaZo.RecordRequestResult.IsRecordingAvailableToDo))
                    {
                        DisplayRecordingErrorMessage(requestRecord, reply);
                        _btnToggleRecord.Enabled = true;
                    }
                    else
                    {
                        if (_chassis.IsScreenLocked || (!reply.HasFlag(ChassissytaZo.RecordRequestResult.IsRecording) && _chassis.RunTagsEnabledLastWritten == true))
                        {
                            _recordDialog = new RecordDialog(_chassis);
                            ElementHost.EnableModelessKeyboardInterop(_recordDialog);
                            _recordDialog.ShowDialog();

                            // Enable button only if start recording was unsuccessful
                            if (_recordDialog.IsRecordingStarted == false)
                            {
                                _btnToggleRecord.Enabled = true;
                            }

                            // A reply without `IsRecordingAvailableToDo` is reported as an error.
                            if (_recordDialog.Reply != null && !_recordDialog.Reply.Value.HasFlag(ChassissytaZo.RecordRequestResult.IsRecordingAvailableToDo))
                            {
                                DisplayRecordingErrorMessage(requestRecord, _recordDialog.Reply.Value);
                                _btnToggleRecord.Enabled = true;
                            }
                        }
                        else
                        {
                            ChassissytaZo.RecordRequestResult toggleResult;
                            if (requestRecord)
                            {
                                toggleResult = _chassis.StartRecording(null);
                            }
                            else
                            {
                                toggleResult = _chassis.StopRecording();
                            }

                            // A refused start or stop is reported and the button re-enabled;
                            // success leaves it disabled.
                            if (!toggleResult.HasFlag(ChassissytaZo.RecordRequestResult.IsRecordingAvailableToDo))
                            {
                                DisplayRecordingErrorMessage(requestRecord, toggleResult);
                                _btnToggleRecord.Enabled = true;
                            }
                        }
                    }
                    
                }
            }
            catch
            {
                _btnToggleRecord.Enabled = true;
            }
            finally
            {
                // The button text is refreshed from the chassis state whatever happened above.
                SetRecordButton();
            }
        }

        /// <summary>
        /// Builds the start or stop error text from the first reason that matches, in this order:
        /// `Unknown`, `IsRecording` on a start, no `IsRecording` on a stop, `IsErasingInProgress`,
        /// `IsCompleteOperationalMode`, `IsPreparingRecording`, `MemoryFull`, `LowBattery`. When
        /// none matches, no message is shown.
        /// </summary>
        private void DisplayRecordingErrorMessage(bool requestRecord, ChassissytaZo.RecordRequestResult reply)
        {
            string title = Resources.RecordingErrorTitle;
            string msg = requestRecord ? Resources.StartRecordingErrorMsg : Resources.StopRecordingErrorMsg;

            // Add new line and blank line after opening line
            msg += "\n" + "\n";

            if (reply.HasFlag(ChassissytaZo.RecordRequestResult.Unknown))
            {
                msg += Resources.RecordingErrorMessageUnknown;
            }
            else if (reply.HasFlag(ChassissytaZo.RecordRequestResult.IsRecording) && requestRecord == true)
            {
                msg += Resources.RecordingErrorRecording;
            }
            else if (!reply.HasFlag(ChassissytaZo.RecordRequestResult.IsRecording) && requestRecord == false)
            {
                msg += Resources.RecordingErrorNotRecording;
            }
            else if (reply.HasFlag(ChassissytaZo.RecordRequestResult.IsErasingInProgress))
            {
                msg += Resources.RecordingErrorErasingInProgress;
            }
            else if (reply.HasFlag(ChassissytaZo.RecordRequestResult.IsCompleteOperationalMode))
            {
                msg += Resources.RecordingErrorCompleteOperation;
            }
            else if (reply.HasFlag(ChassissytaZo.RecordRequestResult.IsPreparingRecording))
            {
                msg += Resources.RecordingErrorPleaseWait;
            }
            else if (reply.HasFlag(ChassissytaZo.RecordRequestResult.MemoryFull))
            {
                msg += Resources.RecordingErrorMemoryFull;
            }
            else if (reply.HasFlag(ChassissytaZo.RecordRequestResult.LowBattery))
            {
                msg += Resources.RecordingErrorMessageReplaceBatteries;
            }
            else
            {
                return;
            }

            CrystalMessageBox.Show(ref _crystalMessageBox, msg,
                                    title, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        #region Designer Components
        /// <summary>
        /// `Tag` holds the graphed run number, or null when none is graphed; most graph handlers
        /// read it.
        /// </summary>
        private ZedGraphControl _zedGraph;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel _pnlBelowChart;
        private Button btnExport;
        private Button _btnResetChart;
        private Panel panel3;
        private ComboBox _cbRightModuleUnit;
        private ComboBox _cbLeftModuleUnit;
        private CheckBox _ckRightModule;
        private CheckBox _ckLeftModule;
        private ComboBox _cbTimeFormat;
        private System.Windows.Forms.Label _lblTimeFormat;
        private CheckBox _ckMatchYAxis;
        private ComboBox _cbRightModule;
        private ComboBox _cbLeftModule;
        private Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label _lblNoRunSelected;
        private Panel panel2;
        private CheckBox _ckExportBARO;
        private ComboBox _cbBaroUnits;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Its children are the run rows, added in run-number order.
        /// </summary>
        private Panel _runsPanel;
        private Button _btnToggleRecord;
        private ToolTip _tooltipRecord;
        private PictureBox _recIconImage;

        void IDisposable.Dispose()
        {
        }

        /// <summary>
        /// Disposes the designer components, which include the record tooltip, then the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: creates the controls, applies localized resources, and attaches the
        /// event handlers this class relies on, including `Load`, `FormClosing` and
        /// `VisibleChanged`.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DownloadChassisRunsForm));
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            _pnlBelowChart = new System.Windows.Forms.Panel();
            _cbBaroUnits = new System.Windows.Forms.ComboBox();
            _ckExportBARO = new System.Windows.Forms.CheckBox();
            _cbTimeFormat = new System.Windows.Forms.ComboBox();
            _lblTimeFormat = new System.Windows.Forms.Label();
            btnExport = new System.Windows.Forms.Button();
            _btnResetChart = new System.Windows.Forms.Button();
            panel3 = new System.Windows.Forms.Panel();
            _cbRightModule = new System.Windows.Forms.ComboBox();
            _cbLeftModule = new System.Windows.Forms.ComboBox();
            _ckMatchYAxis = new System.Windows.Forms.CheckBox();
            _ckLeftModule = new System.Windows.Forms.CheckBox();
            _ckRightModule = new System.Windows.Forms.CheckBox();
            _cbRightModuleUnit = new System.Windows.Forms.ComboBox();
            _cbLeftModuleUnit = new System.Windows.Forms.ComboBox();
            panel1 = new System.Windows.Forms.Panel();
            _recIconImage = new System.Windows.Forms.PictureBox();
            _btnToggleRecord = new System.Windows.Forms.Button();
            _runsPanel = new System.Windows.Forms.Panel();
            label1 = new System.Windows.Forms.Label();
            panel2 = new System.Windows.Forms.Panel();
            _zedGraph = new ZedGraph.ZedGraphControl();
            _lblNoRunSelected = new System.Windows.Forms.Label();
            _tooltipRecord = new System.Windows.Forms.ToolTip(components);
            tableLayoutPanel1.SuspendLayout();
            _pnlBelowChart.SuspendLayout();
            panel3.SuspendLayout();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(_recIconImage)).BeginInit();
            panel2.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(_pnlBelowChart, 0, 3);
            tableLayoutPanel1.Controls.Add(panel3, 0, 1);
            tableLayoutPanel1.Controls.Add(panel1, 0, 0);
            tableLayoutPanel1.Controls.Add(panel2, 0, 2);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _pnlBelowChart
            // 
            _pnlBelowChart.Controls.Add(_cbBaroUnits);
            _pnlBelowChart.Controls.Add(_ckExportBARO);
            _pnlBelowChart.Controls.Add(_cbTimeFormat);
            _pnlBelowChart.Controls.Add(_lblTimeFormat);
            _pnlBelowChart.Controls.Add(btnExport);
            _pnlBelowChart.Controls.Add(_btnResetChart);
            resources.ApplyResources(_pnlBelowChart, "_pnlBelowChart");
            _pnlBelowChart.Name = "_pnlBelowChart";
            _pnlBelowChart.SizeChanged += _pnlBelowChart_SizeChanged;
            // 
            // _cbBaroUnits
            // 
            resources.ApplyResources(_cbBaroUnits, "_cbBaroUnits");
            _cbBaroUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            _cbBaroUnits.FormattingEnabled = true;
            _cbBaroUnits.Name = "_cbBaroUnits";
            // 
            // _ckExportBARO
            // 
            resources.ApplyResources(_ckExportBARO, "_ckExportBARO");
            _ckExportBARO.Name = "_ckExportBARO";
            _ckExportBARO.UseVisualStyleBackColor = true;
            _ckExportBARO.CheckedChanged += new System.EventHandler(this._ckExportBARO_CheckedChanged);
            // 
            // _cbTimeFormat
            // 
            resources.ApplyResources(_cbTimeFormat, "_cbTimeFormat");
            _cbTimeFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            _cbTimeFormat.FormattingEnabled = true;
            _cbTimeFormat.Name = "_cbTimeFormat";
            _cbTimeFormat.SelectedIndexChanged += new System.EventHandler(this._cbTimeFormat_SelectedIndexChanged);
            // 
            // _lblTimeFormat
            // 
            resources.ApplyResources(_lblTimeFormat, "_lblTimeFormat");
            _lblTimeFormat.Name = "_lblTimeFormat";
            // 
            // btnExport
            // 
            resources.ApplyResources(btnExport, "btnExport");
            btnExport.Name = "btnExport";
            btnExport.UseVisualStyleBackColor = true;
            btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // _btnResetChart
            // 
            resources.ApplyResources(_btnResetChart, "_btnResetChart");
            _btnResetChart.Name = "_btnResetChart";
            _btnResetChart.UseVisualStyleBackColor = true;
            _btnResetChart.Click += new System.EventHandler(this.btnResetChart_Click);
            // 
            // panel3
            // 
            panel3.Controls.Add(_cbRightModule);
            panel3.Controls.Add(_cbLeftModule);
            panel3.Controls.Add(_ckMatchYAxis);
            panel3.Controls.Add(_ckLeftModule);
            panel3.Controls.Add(_ckRightModule);
            panel3.Controls.Add(_cbRightModuleUnit);
            panel3.Controls.Add(_cbLeftModuleUnit);
            resources.ApplyResources(panel3, "panel3");
            panel3.Name = "panel3";
            // 
            // _cbRightModule
            // 
            resources.ApplyResources(_cbRightModule, "_cbRightModule");
            _cbRightModule.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            _cbRightModule.FormattingEnabled = true;
            _cbRightModule.Name = "_cbRightModule";
            _cbRightModule.DropDown += new System.EventHandler(this._cbModule_DropDown);
            _cbRightModule.SelectedIndexChanged += new System.EventHandler(this._cbModule_SelectedIndexChanged);
            // 
            // _cbLeftModule
            // 
            _cbLeftModule.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(_cbLeftModule, "_cbLeftModule");
            _cbLeftModule.FormattingEnabled = true;
            _cbLeftModule.Name = "_cbLeftModule";
            _cbLeftModule.DropDown += new System.EventHandler(this._cbModule_DropDown);
            _cbLeftModule.SelectedIndexChanged += new System.EventHandler(this._cbModule_SelectedIndexChanged);
            // 
            // _ckMatchYAxis
            // 
            resources.ApplyResources(_ckMatchYAxis, "_ckMatchYAxis");
            _ckMatchYAxis.Name = "_ckMatchYAxis";
            _ckMatchYAxis.UseVisualStyleBackColor = true;
            _ckMatchYAxis.CheckedChanged += new System.EventHandler(this._ckMatchYAxis_CheckedChanged);
            // 
            // _ckLeftModule
            // 
            resources.ApplyResources(_ckLeftModule, "_ckLeftModule");
            _ckLeftModule.Name = "_ckLeftModule";
            _ckLeftModule.UseVisualStyleBackColor = true;
            _ckLeftModule.CheckedChanged += new System.EventHandler(this._ckModule_CheckedChanged);
            // 
            // _ckRightModule
            // 
            resources.ApplyResources(_ckRightModule, "_ckRightModule");
            _ckRightModule.Name = "_ckRightModule";
            _ckRightModule.UseVisualStyleBackColor = true;
            _ckRightModule.CheckedChanged += new System.EventHandler(this._ckModule_CheckedChanged);
            // 
            // _cbRightModuleUnit
            // 
            resources.ApplyResources(_cbRightModuleUnit, "_cbRightModuleUnit");
            _cbRightModuleUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            _cbRightModuleUnit.FormattingEnabled = true;
            _cbRightModuleUnit.Name = "_cbRightModuleUnit";
            _cbRightModuleUnit.SelectedIndexChanged += new System.EventHandler(this._cbUnit_SelectedIndexChanged);
            // 
            // _cbLeftModuleUnit
            // 
            _cbLeftModuleUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(_cbLeftModuleUnit, "_cbLeftModuleUnit");
            _cbLeftModuleUnit.FormattingEnabled = true;
            _cbLeftModuleUnit.Name = "_cbLeftModuleUnit";
            _cbLeftModuleUnit.SelectedIndexChanged += new System.EventHandler(this._cbUnit_SelectedIndexChanged);
            // 
            // panel1
            // 
            panel1.Controls.Add(_recIconImage);
            panel1.Controls.Add(_btnToggleRecord);
            panel1.Controls.Add(_runsPanel);
            panel1.Controls.Add(label1);

            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            panel1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseMove);
            // 
            // _recIconImage
            // 

            resources.ApplyResources(_recIconImage, "_recIconImage");
            _recIconImage.Name = "_recIconImage";
            _recIconImage.TabStop = false;
            // 
            // _btnToggleRecord
            //
            resources.ApplyResources(_btnToggleRecord, "_btnToggleRecord");
            _btnToggleRecord.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
            _btnToggleRecord.ForeColor = System.Drawing.Color.Black;
            _btnToggleRecord.Image = global::GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.BtnRecIcon;
            _btnToggleRecord.Name = "_btnToggleRecord";
            _btnToggleRecord.UseVisualStyleBackColor = true;
            _btnToggleRecord.Click += new System.EventHandler(this._btnToggleRecord_Click);
            // 
            // _runsPanel
            // 

            resources.ApplyResources(_runsPanel, "_runsPanel");
            _runsPanel.BackColor = System.Drawing.Color.White;
            _runsPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            _runsPanel.Name = "_runsPanel";
            _runsPanel.Layout += new System.Windows.Forms.LayoutEventHandler(this._runsPanel_Layout);
            _runsPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this._runsPanel_MouseMove);
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // panel2
            // 
            panel2.Controls.Add(_zedGraph);
            panel2.Controls.Add(_lblNoRunSelected);
            resources.ApplyResources(panel2, "panel2");
            panel2.Name = "panel2";
            // 
            // _zedGraph
            // 
            resources.ApplyResources(_zedGraph, "_zedGraph");
            _zedGraph.IsZoomOnMouseCenter = true;
            _zedGraph.Name = "_zedGraph";
            _zedGraph.ScrollGrace = 0D;
            _zedGraph.ScrollMaxX = 0D;
            _zedGraph.ScrollMaxY = 0D;
            _zedGraph.ScrollMaxY2 = 0D;
            _zedGraph.ScrollMinX = 0D;
            _zedGraph.ScrollMinY = 0D;
            _zedGraph.ScrollMinY2 = 0D;
            _zedGraph.ContextMenuBuilder += new ZedGraph.ZedGraphControl.ContextMenuBuilderEventHandler(this._zedGraph_ContextMenuBuilder);
            // 
            // _lblNoRunSelected
            // 
            resources.ApplyResources(_lblNoRunSelected, "_lblNoRunSelected");
            _lblNoRunSelected.Name = "_lblNoRunSelected";
            // 
            // _tooltipRecord
            // 
            _tooltipRecord.Active = false;
            // 
            // DownloadChassisRunsForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
            ControlBox = false;
            Controls.Add(tableLayoutPanel1);
            DoubleBuffered = true;
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DownloadChassisRunsForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            FormClosing += DownloadChassisRunsForm_FormClosing;
            Load += DownloadChassisRunsForm_Load;
            VisibleChanged += DownloadChassisRunsForm_VisibleChanged;
            tableLayoutPanel1.ResumeLayout(false);
            _pnlBelowChart.ResumeLayout(false);
            _pnlBelowChart.PerformLayout();
            panel3.ResumeLayout(false);
            panel3.PerformLayout();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(_recIconImage)).EndInit();
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            ResumeLayout(false);
        }
        #endregion
    }
}
