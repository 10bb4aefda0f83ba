/*
 * Builds the data an export needs for one logged run, and can render the attached ZedGraph control
 * to an image of a chosen size. The data is a dictionary that maps bracketed placeholder names
 * such as [Run] or [LeftScaleUnits] to TagData values, plus an ordered list of RunModuleInfo
 * entries. The constructor only stores the run number, the chassis, and the left, right and BARO
 * graph selections with their units and checkbox states; nothing is read from the chassis until
 * BuildTags runs. BuildTags, which Export calls, turns the selections into RunModuleInfo entries
 * and moves raw entries behind matching averages. It then makes two tag passes: one for entries
 * marked exportData, then one for the rest. Both collections are cleared and refilled on every
 * call while a lock on the dictionary is held.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using GarvoNia.Chassis;
using GarvoNia.Common;
using GarvoNia.Common.Util;
using System.Threading;

using ZedGraph;
using GarvoNia.sytaZo.DataViewerPlugin.Properties ;

namespace GarvoNia.sytaZo.DataViewerPlugin.Export
{
    /// <summary>
    /// The properties are plain stores with no checks. Setting RunNumber, DictTags or
    /// ModuleInfoList after construction changes what the next BuildTags call reads from the
    /// chassis or fills.
    /// </summary>
    public class ExportBase
    {
        /// <summary>
        /// Run index passed to every chassis query in BuildTags.
        /// </summary>
        protected int _runNumber;

        public int RunNumber
        {
            get { return _runNumber; }
            set { _runNumber = value; }
        }
        /// <summary>
        /// Not read in this class; Export and BuildTags never touch the template or destination
        /// paths.
        /// </summary>
        protected String _templateFullPath = String.Empty;
        public String TemplateFullPath
        {
            get { return _templateFullPath; }
            set { _templateFullPath = value; }
        }
        protected String _destinationFullPath = String.Empty;
        public String DestinationFullPath
        {
            get { return _destinationFullPath; }
            set { _destinationFullPath = value; }
        }

        /// <summary>
        /// Keys are the full placeholder text, including the square brackets. Dictionary.Add throws
        /// on a repeated key, which is why most per-module additions in BuildTags sit in their own
        /// empty catch. When two entries share a strModulePosition, the first one's value is kept.
        /// This instance is also the object BuildTags locks on.
        /// </summary>
        protected Dictionary<String, TagData> _dictTags = new Dictionary<String, TagData>();
        public Dictionary<String, TagData> DictTags
        {
            get { return _dictTags; }
            set { _dictTags = value; }
        }

        /// <summary>
        /// BuildTags fills this in order: left-side entries, then right-side entries, then the BARO
        /// export entries. Raw entries that share a location with an average are then moved to the
        /// end. Entries with exportData false describe the underlying physical sensors in their
        /// default units and carry no samples.
        /// </summary>
        protected List<RunModuleInfo> _moduleInfoList = new List<RunModuleInfo>();
        public List<RunModuleInfo> ModuleInfoList
        {
            get { return _moduleInfoList; }
            set { _moduleInfoList = value; }
        }
        /// <summary>
        /// Assigned only through the Graph setter. GetImage returns null while this is null.
        /// </summary>
        protected ZedGraphControl _zedGraph;
        /// <summary>
        /// Target units the user chose for the left and right scales; they become toUnit of the
        /// exported LeftScale and RightScale entries.
        /// </summary>
        protected Unit _leftUnit;
        protected Unit _rightUnit;
        /// <summary>
        /// Target unit for the BAROExport entry, filled from the constructor's baroUnit argument.
        /// </summary>
        protected Unit _baroExportUnit;
        /// <summary>
        /// Checkbox states. BuildTags creates entries for a side only when its flag is true and its
        /// module is non-null. Later it re-checks the flags per entry to choose between a real
        /// value and an empty TagData.
        /// </summary>
        protected Boolean _leftChecked;
        protected Boolean _rightChecked;
        protected Boolean _baroChecked;
        protected ChassissytaZo _chassis;
        /// <summary>
        /// Graph modules chosen for each scale. BuildTags reads only their Type, ModuleNumber and
        /// Position. A null module skips that side even when its checkbox is set.
        /// </summary>
        protected DownloadChassisRunsForm.GraphModule _leftModule;
        protected DownloadChassisRunsForm.GraphModule _rightModule;
        protected DownloadChassisRunsForm.GraphModule _baroModule;
        /// <summary>
        /// Default start, replaced by the constructor's startgraph argument.
        /// </summary>
        protected DateTime _dtStartGraph = new DateTime(2009, 1, 9, 0, 0, 0);
        public DateTime StartGraph
        {
            get { return _dtStartGraph; }
            set { _dtStartGraph = value; }
            
        }
        /// <summary>
        /// Default format, replaced by the constructor's dataTimeFormat argument.
        /// </summary>
        protected DataTimeFormat _dataTimeFormat = new DataTimeFormat(DataTimeFormat.DataFormat.DateTimeMonthDay);
        public DataTimeFormat DateFormat
        {
            get { return _dataTimeFormat; }
            set { _dataTimeFormat = value; }
        }
        /// <summary>
        /// Write-only. The control is not a constructor parameter, so it must be set here before
        /// GetImage can produce an image.
        /// </summary>
        public ZedGraphControl Graph { set { _zedGraph = value; } }
        protected DownloadChassisRunsForm _parentform;
        protected Rectangle? _parentSize = null;
        public Rectangle? ParentSize { set { _parentSize = value; } }

        /// <summary>
        /// Only copies the arguments into fields, with baroUnit going to _baroExportUnit. No
        /// chassis data is read and no tags exist until BuildTags or Export is called.
        /// </summary>
        public ExportBase(int runNumber, ChassissytaZo chassis, DownloadChassisRunsForm.GraphModule leftModule, 
            DownloadChassisRunsForm.GraphModule rightModule, DownloadChassisRunsForm.GraphModule baroModule,
            Unit leftUnit, Unit rightUnit, Unit baroUnit, Boolean leftChecked, Boolean rightChecked,
            Boolean baroChecked, DataTimeFormat dataTimeFormat, DateTime startgraph, DownloadChassisRunsForm parentform, 
			Rectangle? parentSize)
        {
            _runNumber = runNumber;
            _chassis = chassis;
            _leftModule = leftModule;
            _rightModule = rightModule;
            _baroModule = baroModule;
            _leftChecked = leftChecked;
            _rightChecked = rightChecked;
            _baroChecked = baroChecked;
            _leftUnit = leftUnit;
            _baroExportUnit = baroUnit;
            _rightUnit = rightUnit;
            _dataTimeFormat = dataTimeFormat;
            _dtStartGraph = startgraph;
            _parentform = parentform;

            _parentSize = parentSize;
        }

        /// <summary>
        /// Renders the graph at the requested pixel size, then puts the control back to its
        /// on-screen size. Layout is suspended around the temporary resize. Every zoom level is
        /// popped first, so the picture shows the full unzoomed extent. The pop is not undone, so
        /// the visible graph also stays unzoomed after the call.
        /// </summary>
        protected System.Drawing.Image GetImage(Double width, Double height)
        {
            System.Drawing.Image image = null;
            if (_zedGraph != null)
            {
                Size beforeResize = new Size();
                beforeResize = _zedGraph.Size;
                _zedGraph.SuspendLayout();
                _zedGraph.GraphPane.ZoomStack.PopAll(_zedGraph.GraphPane);
                // Fallback size used when a dimension cannot be converted. Convert.ToInt32 rounds
                // halves to even: 800.5 becomes 800 and 801.5 becomes 802. NaN, or a value beyond
                // the Int32 range, throws and is swallowed. Both conversions share one try, so a
                // good width of 1024 with a bad height gives 1024 by 480.
                int iWidth = 640;
                int iHeight = 480;
                try
                {
                    iWidth = Convert.ToInt32(width);
                    iHeight = Convert.ToInt32(height);
                }
                catch { }
                // The control is resized before GetImage so the bitmap takes the requested
                // dimensions.
                _zedGraph.Size = new Size(iWidth, iHeight);
                image = _zedGraph.GetImage();
                // The saved size is restored before layout resumes, so the form's own layout sees
                // only the original size.
                _zedGraph.Size = beforeResize;
                _zedGraph.ResumeLayout();
            }
            return image;
        }

        /// <summary>
        /// The base version only rebuilds the tag dictionary and the module list. It writes no file
        /// and makes no image.
        /// </summary>
        public virtual void Export()
        {
            BuildTags();
        }

        /// <summary>
        /// Refills ModuleInfoList and DictTags from the chassis for _runNumber, in three stages
        /// that must run in order. First, entries are built from the three selections. Second, raw
        /// entries that share a location with an exported average are moved to the end. Third, tags
        /// are emitted for exported entries and then for non-exported ones. The chassis-level tag
        /// calls below are not guarded, so an exception there propagates after the finally block
        /// releases the lock.
        /// </summary>
        public virtual void BuildTags()
        {
            bool lockWasTaken = false;
            try
            {
                // Monitor.Enter with the ref flag sets lockWasTaken only when the lock is actually
                // acquired. The finally block checks that flag before releasing.
                System.Threading.Monitor.Enter(_dictTags, ref lockWasTaken);
                // Both collections are emptied before refilling, so a second call starts fresh and
                // the unguarded chassis-level Add calls cannot meet keys from the previous build.
                _moduleInfoList.Clear();

                _dictTags.Clear();
                // Chassis-level tags. Both [ChassisVersion] and [ChassisFirmwareVersion] carry the
                // chassis FirmwareVersion value.
                _dictTags.Add("[ChassisSerialNumber]", new TagData(_chassis.SerialNumber));
                _dictTags.Add("[ChassisModel]", new TagData(_chassis.Model));
                _dictTags.Add("[ChassisVersion]", new TagData(_chassis.FirmwareVersion));
                _dictTags.Add("[ChassisMessageStore]", new TagData(_chassis.MessageStore));
                _dictTags.Add("[ChassisFirmwareVersion]", new TagData(_chassis.FirmwareVersion));

                // The run number is formatted with default ToString, so run 7 appears as 7.
                _dictTags.Add("[Run]", new TagData(_runNumber.ToString()));
                // TagData receives the raw start time together with two format patterns, not a
                // preformatted string.
                _dictTags.Add("[RunStartTime]", new TagData(_chassis.RunStartTime(_runNumber), "d-mmm-yy/hh:mm:ss", "dd-MMM-yy HH:mm:ss"));
                // The run's sample frequency value is divided by 1000 and shown with one decimal
                // in the current culture. For example, 2500 gives 2.5, or 2,5 where the culture
                // uses a comma separator.
                _dictTags.Add("[LoggingInterval]", new TagData((_chassis.RunSampleFrequency(_runNumber) / 1000f).ToString("f1", CultureInfo.CurrentCulture)));
                _dictTags.Add("[RunDuration]", new TagData(_chassis.RunDuration(_runNumber)));
                _dictTags.Add("[RunTag]", new TagData(_chassis.RunTag(_runNumber)));

                // Left side. Every module type here yields one exported LeftScale entry carrying
                // samples and _leftUnit. It also yields one or two non-exported entries that
                // describe the physical sensors in their default units.
                if (_leftChecked == true && _leftModule != null)
                {
                    // A differential reading involves both sensors. So LowerModule and UpperModule
                    // entries are built for modules 0 and 1, whatever ModuleNumber the
                    // differential itself has. The differential entry leaves iPosition at its
                    // default 0, so the average reordering below never matches it.
                    if (_leftModule.Type == DownloadChassisRunsForm.GraphModule.Module.Differential)
                    {
                        RunModuleInfo differentialLeft = new RunModuleInfo();
                        differentialLeft.strModulePosition = "LeftScale";
                        differentialLeft.strDataType = GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.Differential;
                        differentialLeft.exportData = true;
                        differentialLeft.iModuleNumber = _leftModule.ModuleNumber;
                        // Format specifier for this entry's values. A precision of 2 gives f2, so
                        // a value of 1.236 prints as 1.24.
                        differentialLeft.strPrecision = "f" + _chassis.RunModulePrecision(_runNumber, differentialLeft.iModuleNumber, _leftUnit);
                        // The List constructor copies the returned samples, so edits to this
                        // entry's list leave the chassis's collection alone.
                        differentialLeft.samples = new List<Single>(_chassis.RunSamples(_runNumber, differentialLeft.iModuleNumber));
                        differentialLeft.toUnit = _leftUnit;
                        differentialLeft.fromUnit = _chassis.RunBaseUnit(_runNumber, differentialLeft.iModuleNumber);
                        // bMeasurement marks a computed series, differential or average. The raw
                        // reordering below skips entries with this flag.
                        differentialLeft.bMeasurement = true;
                        differentialLeft.bDiff = true;
                        // scale ties the entry to a checkbox. The tag pass compares it with
                        // _leftChecked, _rightChecked and _baroChecked.
                        differentialLeft.scale = DownloadChassisRunsForm.ExportScale.Left;
                        _moduleInfoList.Add(differentialLeft);

                        RunModuleInfo lowerLeft = new RunModuleInfo();
                        lowerLeft.strModulePosition = "LowerModule";
                        lowerLeft.strDataType = GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.Lower;
                        // In every entry built here, iPosition 1 means lower, 2 upper and 3 BARO.
                        // The average reordering pairs entries by this value.
                        lowerLeft.iPosition = 1;
                        lowerLeft.iModuleNumber = 0;
                        lowerLeft.fromUnit = _chassis.RunBaseUnit(_runNumber, lowerLeft.iModuleNumber);
                        // Non-exported sensor entries use the module's default unit instead of the
                        // user's scale unit. Their precision is looked up for that unit.
                        lowerLeft.toUnit = _chassis.RunDefaultUnit(_runNumber, lowerLeft.iModuleNumber);
                        lowerLeft.strPrecision = "f" + _chassis.RunModulePrecision(_runNumber, lowerLeft.iModuleNumber, lowerLeft.toUnit);
                        // Non-exported entries get no samples and no scale; only the second tag
                        // pass uses them.
                        lowerLeft.exportData = false;
                        _moduleInfoList.Add(lowerLeft);

                        RunModuleInfo upperLeft = new RunModuleInfo();
                        upperLeft.strModulePosition = "UpperModule";
                        upperLeft.strDataType = GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.Upper;
                        upperLeft.iPosition = 2;
                        upperLeft.iModuleNumber = 1;
                        upperLeft.fromUnit = _chassis.RunBaseUnit(_runNumber, upperLeft.iModuleNumber);
                        upperLeft.toUnit = _chassis.RunDefaultUnit(_runNumber, upperLeft.iModuleNumber);
                        upperLeft.strPrecision = "f" + _chassis.RunModulePrecision(_runNumber, upperLeft.iModuleNumber, upperLeft.toUnit);
                        upperLeft.exportData = false;
                        _moduleInfoList.Add(upperLeft);

                    }
                    else if (_leftModule.Type == DownloadChassisRunsForm.GraphModule.Module.Average)
                    {
                        // An average belongs to one sensor location. Its iPosition and data type
                        // text come from the module's Position. A matching non-exported
                        // LowerModule (module 0) or UpperModule (module 1) entry is added before
                        // it. If Position is neither value, iPosition stays 0, strDataType stays
                        // unset and no sensor entry is added.
                        RunModuleInfo averageLeft = new RunModuleInfo();
                        averageLeft.strModulePosition = "LeftScale";
                        averageLeft.exportData = true;
                        averageLeft.iModuleNumber = _leftModule.ModuleNumber;
                        averageLeft.strPrecision = "f" + _chassis.RunModulePrecision(_runNumber, averageLeft.iModuleNumber, _leftUnit);
                        averageLeft.fromUnit = _chassis.RunBaseUnit(_runNumber, averageLeft.iModuleNumber);
                        averageLeft.toUnit = _leftUnit;
                        averageLeft.samples = new List<Single>(_chassis.RunSamples(_runNumber, averageLeft.iModuleNumber));
                        averageLeft.bMeasurement = true;
                        averageLeft.bAvg = true;
                        averageLeft.scale = DownloadChassisRunsForm.ExportScale.Left;
                        if (_leftModule.Position == (int)SensorLocation.Lower)
                        {
                            averageLeft.iPosition = 1;
                            // The data type reads as the location word, a space, and the average
                            // word, for example the Lower text followed by the Average text.
                            averageLeft.strDataType = GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.Lower + " "
                                + GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.Average;

                            RunModuleInfo lowerLeft = new RunModuleInfo();
                            lowerLeft.strModulePosition = "LowerModule";
                            lowerLeft.strDataType = GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.Lower;
                            lowerLeft.iPosition = 1;
                            lowerLeft.iModuleNumber = 0;
                            lowerLeft.fromUnit = _chassis.RunBaseUnit(_runNumber, lowerLeft.iModuleNumber);
                            lowerLeft.toUnit = _chassis.RunDefaultUnit(_runNumber, lowerLeft.iModuleNumber);
                            lowerLeft.strPrecision = "f" + _chassis.RunModulePrecision(_runNumber, lowerLeft.iModuleNumber, lowerLeft.toUnit);
                            lowerLeft.exportData = false;
                            _moduleInfoList.Add(lowerLeft);
                        }
                        else if (_leftModule.Position == (int)SensorLocation.Upper)
                        {
                            averageLeft.iPosition = 2;
                            averageLeft.strDataType = GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.Upper + " "
                                + GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.Average;

                            RunModuleInfo upperLeft = new RunModuleInfo();
                            upperLeft.strModulePosition = "UpperModule";
                            upperLeft.strDataType = GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.Upper;
                            upperLeft.iPosition = 2;
                            upperLeft.iModuleNumber = 1;
                            upperLeft.fromUnit = _chassis.RunBaseUnit(_runNumber, upperLeft.iModuleNumber);
                            upperLeft.toUnit = _chassis.RunDefaultUnit(_runNumber, upperLeft.iModuleNumber);
                            upperLeft.strPrecision = "f" + _chassis.RunModulePrecision(_runNumber, upperLeft.iModuleNumber, upperLeft.toUnit);
                            upperLeft.exportData = false;
                            _moduleInfoList.Add(upperLeft);
                        }
                        // Added after the position branch, so in the list the average follows its
                        // sensor entry.
                        _moduleInfoList.Add(averageLeft);
                    }
                    else if (_leftModule.Type == DownloadChassisRunsForm.GraphModule.Module.Lower)
                    {
                        // A single-sensor selection uses the module's own number for both entries.
                        // The exported LeftScale entry takes _leftUnit, samples and a scale. The
                        // LowerModule entry takes the module's default unit and none of those.
                        RunModuleInfo lowerLeft = new RunModuleInfo();
                        lowerLeft.strModulePosition = "LeftScale";
                        lowerLeft.strDataType = GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.Lower;
                        lowerLeft.iPosition = 1;
                        lowerLeft.exportData = true;
                        lowerLeft.iModuleNumber = _leftModule.ModuleNumber;
                        lowerLeft.fromUnit = _chassis.RunBaseUnit(_runNumber, lowerLeft.iModuleNumber);
                        lowerLeft.toUnit = _leftUnit;
                        lowerLeft.strPrecision = "f" + _chassis.RunModulePrecision(_runNumber, lowerLeft.iModuleNumber, lowerLeft.toUnit);
                        lowerLeft.samples = new List<Single>(_chassis.RunSamples(_runNumber, lowerLeft.iModuleNumber));
                        lowerLeft.scale = DownloadChassisRunsForm.ExportScale.Left;
                        _moduleInfoList.Add(lowerLeft);

                        RunModuleInfo lowerLeft2 = new RunModuleInfo();
                        lowerLeft2.strModulePosition = "LowerModule";
                        lowerLeft2.strDataType = GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.Lower;
                        lowerLeft2.iPosition = 1;
                        lowerLeft2.iModuleNumber = _leftModule.ModuleNumber;
                        lowerLeft2.fromUnit = _chassis.RunBaseUnit(_runNumber, lowerLeft2.iModuleNumber);
                        lowerLeft2.toUnit = _chassis.RunDefaultUnit(_runNumber, lowerLeft2.iModuleNumber);
                        lowerLeft2.strPrecision = "f" + _chassis.RunModulePrecision(_runNumber, lowerLeft2.iModuleNumber, lowerLeft2.toUnit);
                        lowerLeft2.exportData = false;
                        _moduleInfoList.Add(lowerLeft2);
                    }
                    else if (_leftModule.Type == DownloadChassisRunsForm.GraphModule.Module.Upper)
                    {
                        // Same pattern as the Lower case, with iPosition 2 and an UpperModule
                        // entry.
                        RunModuleInfo upperLeft = new RunModuleInfo();
                        upperLeft.strModulePosition = "LeftScale";
                        upperLeft.strDataType = GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.Upper;
                        upperLeft.iPosition = 2;
                        upperLeft.exportData = true;
                        upperLeft.iModuleNumber = _leftModule.ModuleNumber;
                        upperLeft.fromUnit = _chassis.RunBaseUnit(_runNumber, upperLeft.iModuleNumber);
                        upperLeft.toUnit = _leftUnit;
                        upperLeft.strPrecision = "f" + _chassis.RunModulePrecision(_runNumber, upperLeft.iModuleNumber, upperLeft.toUnit);
                        upperLeft.samples = new List<Single>(_chassis.RunSamples(_runNumber, upperLeft.iModuleNumber));
                        upperLeft.scale = DownloadChassisRunsForm.ExportScale.Left;
                        _moduleInfoList.Add(upperLeft);

                        RunModuleInfo upperLeft2 = new RunModuleInfo();
                        upperLeft2.strModulePosition = "UpperModule";
                        upperLeft2.strDataType = GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.Upper;
                        upperLeft2.iPosition = 2;
                        upperLeft2.iModuleNumber = _leftModule.ModuleNumber;
                        upperLeft2.fromUnit = _chassis.RunBaseUnit(_runNumber, upperLeft2.iModuleNumber);
                        upperLeft2.toUnit = _chassis.RunDefaultUnit(_runNumber, upperLeft2.iModuleNumber);
                        upperLeft2.strPrecision = "f" + _chassis.RunModulePrecision(_runNumber, upperLeft2.iModuleNumber, upperLeft2.toUnit);
                        upperLeft2.exportData = false;
                        _moduleInfoList.Add(upperLeft2);
                    }
                    else if (_leftModule.Type == DownloadChassisRunsForm.GraphModule.Module.BARO)
                    {
                        // Same pattern again for a BARO module on the left scale, with iPosition 3
                        // and a BAROModule entry.
                        RunModuleInfo baroLeft = new RunModuleInfo();
                        baroLeft.strModulePosition = "LeftScale";
                        baroLeft.strDataType = GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.BARO;
                        baroLeft.iPosition = 3;
                        baroLeft.exportData = true;
                        baroLeft.iModuleNumber = _leftModule.ModuleNumber;
                        baroLeft.fromUnit = _chassis.RunBaseUnit(_runNumber, baroLeft.iModuleNumber);
                        baroLeft.toUnit = _leftUnit;
                        baroLeft.strPrecision = "f" + _chassis.RunModulePrecision(_runNumber, baroLeft.iModuleNumber, baroLeft.toUnit);
                        baroLeft.samples = new List<Single>(_chassis.RunSamples(_runNumber, baroLeft.iModuleNumber));
                        baroLeft.scale = DownloadChassisRunsForm.ExportScale.Left;
                        _moduleInfoList.Add(baroLeft);

                        RunModuleInfo baroLeft2 = new RunModuleInfo();
                        baroLeft2.strModulePosition = "BAROModule";
                        baroLeft2.strDataType = GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.BARO;
                        baroLeft2.iPosition = 3;
                        baroLeft2.iModuleNumber = _leftModule.ModuleNumber;
                        baroLeft2.fromUnit = _chassis.RunBaseUnit(_runNumber, baroLeft2.iModuleNumber);
                        baroLeft2.toUnit = _chassis.RunDefaultUnit(_runNumber, baroLeft2.iModuleNumber);
                        baroLeft2.strPrecision = "f" + _chassis.RunModulePrecision(_runNumber, baroLeft2.iModuleNumber, baroLeft2.toUnit);
                        baroLeft2.exportData = false;
                        _moduleInfoList.Add(baroLeft2);
                    }
                }

                // The right side mirrors the left: RightScale replaces LeftScale, _rightUnit
                // replaces _leftUnit, and scale is Right. The non-exported entries reuse the names
                // LowerModule, UpperModule and BAROModule. So if both sides select sensors at one
                // location, the list holds two entries with one name. Only the left one's tags
                // survive, because the later Add calls throw and are caught.
                if (_rightChecked == true && _rightModule != null)
                {
                    // As on the left, a differential on the right always describes modules 0 and 1
                    // as its lower and upper sensors.
                    if (_rightModule.Type == DownloadChassisRunsForm.GraphModule.Module.Differential)
                    {
                        RunModuleInfo differentialRight = new RunModuleInfo();
                        differentialRight.strModulePosition = "RightScale";
                        differentialRight.strDataType = GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.Differential;
                        differentialRight.exportData = true;
                        differentialRight.iModuleNumber = _rightModule.ModuleNumber;
                        differentialRight.fromUnit = _chassis.RunBaseUnit(_runNumber, differentialRight.iModuleNumber);
                        differentialRight.toUnit = _rightUnit;
                        differentialRight.strPrecision = "f" + _chassis.RunModulePrecision(_runNumber, differentialRight.iModuleNumber, differentialRight.toUnit);
                        differentialRight.samples = new List<Single>(_chassis.RunSamples(_runNumber, differentialRight.iModuleNumber));
                        differentialRight.bMeasurement = true;
                        differentialRight.bDiff = true;
                        differentialRight.scale = DownloadChassisRunsForm.ExportScale.Right;
                        _moduleInfoList.Add(differentialRight);

                        RunModuleInfo lowerRight = new RunModuleInfo();
                        lowerRight.strModulePosition = "LowerModule";
                        lowerRight.strDataType = GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.Lower;
                        lowerRight.iPosition = 1;
                        lowerRight.iModuleNumber = 0;
                        lowerRight.fromUnit = _chassis.RunBaseUnit(_runNumber, lowerRight.iModuleNumber);
                        lowerRight.toUnit = _chassis.RunDefaultUnit(_runNumber, lowerRight.iModuleNumber);
                        lowerRight.strPrecision = "f" + _chassis.RunModulePrecision(_runNumber, lowerRight.iModuleNumber, lowerRight.toUnit);
                        lowerRight.exportData = false;
                        _moduleInfoList.Add(lowerRight);

                        RunModuleInfo upperRight = new RunModuleInfo();
                        upperRight.strModulePosition = "UpperModule";
                        upperRight.strDataType = GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.Upper;
                        upperRight.iPosition = 2;
                        upperRight.iModuleNumber = 1;
                        upperRight.fromUnit = _chassis.RunBaseUnit(_runNumber, upperRight.iModuleNumber);
                        upperRight.toUnit = _chassis.RunDefaultUnit(_runNumber, upperRight.iModuleNumber);
                        upperRight.strPrecision = "f" + _chassis.RunModulePrecision(_runNumber, upperRight.iModuleNumber, upperRight.toUnit);
                        upperRight.exportData = false;
                        _moduleInfoList.Add(upperRight);
                    }
                    else if (_rightModule.Type == DownloadChassisRunsForm.GraphModule.Module.Average)
                    {
                        // Position decides iPosition and data type exactly as for the left
                        // average. The average is added after its sensor entry.
                        RunModuleInfo averageRight = new RunModuleInfo();
                        averageRight.strModulePosition = "RightScale";
                        averageRight.exportData = true;
                        averageRight.iModuleNumber = _rightModule.ModuleNumber;
                        averageRight.fromUnit = _chassis.RunBaseUnit(_runNumber, averageRight.iModuleNumber);
                        averageRight.toUnit = _rightUnit;
                        averageRight.strPrecision = "f" + _chassis.RunModulePrecision(_runNumber, averageRight.iModuleNumber, averageRight.toUnit);
                        averageRight.samples = new List<Single>(_chassis.RunSamples(_runNumber, averageRight.iModuleNumber));
                        averageRight.bMeasurement = true;
                        averageRight.bAvg = true;
                        averageRight.scale = DownloadChassisRunsForm.ExportScale.Right;
                        if (_rightModule.Position == (int)SensorLocation.Lower)
                        {
                            averageRight.iPosition = 1;
                            averageRight.strDataType = GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.Lower + " "
                                + GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.Average;

                            RunModuleInfo lowerRight = new RunModuleInfo();
                            lowerRight.strModulePosition = "LowerModule";
                            lowerRight.strDataType = GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.Lower;
                            lowerRight.iPosition = 1;
                            lowerRight.iModuleNumber = 0;
                            lowerRight.fromUnit = _chassis.RunBaseUnit(_runNumber, lowerRight.iModuleNumber);
                            lowerRight.toUnit = _chassis.RunDefaultUnit(_runNumber, lowerRight.iModuleNumber);
                            lowerRight.strPrecision = "f" + _chassis.RunModulePrecision(_runNumber, lowerRight.iModuleNumber, lowerRight.toUnit);
                            lowerRight.exportData = false;
                            _moduleInfoList.Add(lowerRight);
                        }
                        else if (_rightModule.Position == (int)SensorLocation.Upper)
                        {
                            averageRight.iPosition = 2;
                            averageRight.strDataType = GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.Upper + " "
                                + GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.Average;

                            RunModuleInfo upperRight = new RunModuleInfo();
                            upperRight.strModulePosition = "UpperModule";
                            upperRight.strDataType = GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.Upper;
                            upperRight.iPosition = 2;
                            upperRight.iModuleNumber = 1;
                            upperRight.fromUnit = _chassis.RunBaseUnit(_runNumber, upperRight.iModuleNumber);
                            upperRight.toUnit = _chassis.RunDefaultUnit(_runNumber, upperRight.iModuleNumber);
                            upperRight.strPrecision = "f" + _chassis.RunModulePrecision(_runNumber, upperRight.iModuleNumber, upperRight.toUnit);
                            upperRight.exportData = false;
                            _moduleInfoList.Add(upperRight);
                        }
                        _moduleInfoList.Add(averageRight);
                    }
                    else if (_rightModule.Type == DownloadChassisRunsForm.GraphModule.Module.Lower)
                    {
                        // A right-scale Lower or Upper entry is what the average reordering may
                        // later move, when an average at the same location is also exported.
                        RunModuleInfo lowerRight = new RunModuleInfo();
                        lowerRight.strModulePosition = "RightScale";
                        lowerRight.strDataType = GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.Lower;
                        lowerRight.iPosition = 1;
                        lowerRight.exportData = true;
                        lowerRight.iModuleNumber = _rightModule.ModuleNumber;
                        lowerRight.fromUnit = _chassis.RunBaseUnit(_runNumber, lowerRight.iModuleNumber);
                        lowerRight.toUnit = _rightUnit;
                        lowerRight.strPrecision = "f" + _chassis.RunModulePrecision(_runNumber, lowerRight.iModuleNumber, lowerRight.toUnit);
                        lowerRight.samples = new List<Single>(_chassis.RunSamples(_runNumber, lowerRight.iModuleNumber));
                        lowerRight.scale = DownloadChassisRunsForm.ExportScale.Right;
                        _moduleInfoList.Add(lowerRight);

                        RunModuleInfo lowerRight2 = new RunModuleInfo();
                        lowerRight2.strModulePosition = "LowerModule";
                        lowerRight2.strDataType = GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.Lower;
                        lowerRight2.iPosition = 1;
                        lowerRight2.iModuleNumber = _rightModule.ModuleNumber;
                        lowerRight2.fromUnit = _chassis.RunBaseUnit(_runNumber, lowerRight2.iModuleNumber);
                        lowerRight2.toUnit = _chassis.RunDefaultUnit(_runNumber, lowerRight2.iModuleNumber);
                        lowerRight2.strPrecision = "f" + _chassis.RunModulePrecision(_runNumber, lowerRight2.iModuleNumber, lowerRight2.toUnit);
                        lowerRight2.exportData = false;
                        _moduleInfoList.Add(lowerRight2);
                    }
                    else if (_rightModule.Type == DownloadChassisRunsForm.GraphModule.Module.Upper)
                    {
                        RunModuleInfo upperRight = new RunModuleInfo();
                        upperRight.strModulePosition = "RightScale";
                        upperRight.strDataType = GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.Upper;
                        upperRight.iPosition = 2;
                        upperRight.exportData = true;
                        upperRight.iModuleNumber = _rightModule.ModuleNumber;
                        upperRight.fromUnit = _chassis.RunBaseUnit(_runNumber, upperRight.iModuleNumber);
                        upperRight.toUnit = _rightUnit;
                        upperRight.strPrecision = "f" + _chassis.RunModulePrecision(_runNumber, upperRight.iModuleNumber, upperRight.toUnit);
                        upperRight.samples = new List<Single>(_chassis.RunSamples(_runNumber, upperRight.iModuleNumber));
                        upperRight.scale = DownloadChassisRunsForm.ExportScale.Right;
                        _moduleInfoList.Add(upperRight);

                        RunModuleInfo upperRight2 = new RunModuleInfo();
                        upperRight2.strModulePosition = "UpperModule";
                        upperRight2.strDataType = GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.Upper;
                        upperRight2.iPosition = 2;
                        upperRight2.iModuleNumber = _rightModule.ModuleNumber;
                        upperRight2.fromUnit = _chassis.RunBaseUnit(_runNumber, upperRight2.iModuleNumber);
                        upperRight2.toUnit = _chassis.RunDefaultUnit(_runNumber, upperRight2.iModuleNumber);
                        upperRight2.strPrecision = "f" + _chassis.RunModulePrecision(_runNumber, upperRight2.iModuleNumber, upperRight2.toUnit);
                        upperRight2.exportData = false;
                        _moduleInfoList.Add(upperRight2);
                    }
                    else if (_rightModule.Type == DownloadChassisRunsForm.GraphModule.Module.BARO)
                    {
                        RunModuleInfo baroRight = new RunModuleInfo();
                        baroRight.strModulePosition = "RightScale";
                        baroRight.strDataType = GarvoNia.sytaZo.DataViewerPlugin.Properties.Resources.BARO;
                        baroRight.iPosition = 3;
                        baroRight.exportData = true;
                        baroRight.iModuleNumber = _rightModule.ModuleNumber;
                        baroRight.fromUnit = _chassis.RunBaseUnit(_runNumber, baroRight.iModuleNumber);
                        baroRight.toUnit = _rightUnit;
                        baroRight.strPrecision = "f" + _chassis.RunModulePrecision(_runNumber, baroRight.iModuleNumber, baroRight.toUnit);
                        baroRight.samples = new List<Single>(_chassis.RunSamples(_runNumber, baroRight.iModuleNumber));
                        baroRight.scale = DownloadChassisRunsForm.ExportScale.Right;
                        _moduleInfoList.Add(baroRight);

                        // The variable is reused for the second entry; the first is already in the
                        // list.
                        baroRight = new RunModuleInfo();
                        baroRight.strModulePosition = "BAROModule";
                        baroRight.strDataType = Resources.BARO;
                        baroRight.iPosition = 3;
                        baroRight.iModuleNumber = _rightModule.ModuleNumber;
                        baroRight.fromUnit = _chassis.RunBaseUnit(_runNumber, baroRight.iModuleNumber);
                        baroRight.toUnit = _chassis.RunDefaultUnit(_runNumber, baroRight.iModuleNumber);
                        baroRight.strPrecision = "f" + _chassis.RunModulePrecision(_runNumber, baroRight.iModuleNumber, baroRight.toUnit);
                        baroRight.exportData = false;
                        _moduleInfoList.Add(baroRight);
                    }
                }
                // The separate BARO export selection adds a BAROExport entry with scale BARO and
                // _baroExportUnit, plus a BAROModule entry. It does not depend on whether a BARO
                // module is also shown on either scale.
                if (_baroChecked == true && _baroModule != null)
                {
                    RunModuleInfo baroExport = new RunModuleInfo();
                    baroExport.strModulePosition = "BAROExport";
                    baroExport.strDataType = Resources.BARO;
                    baroExport.iPosition = 3;
                    baroExport.exportData = true;
                    baroExport.iModuleNumber = _baroModule.ModuleNumber;
                    baroExport.fromUnit = _chassis.RunBaseUnit(_runNumber, baroExport.iModuleNumber);
                    baroExport.toUnit = _baroExportUnit;
                    baroExport.strPrecision = "f" + _chassis.RunModulePrecision(_runNumber, baroExport.iModuleNumber, baroExport.toUnit);
                    baroExport.samples = new List<Single>(_chassis.RunSamples(_runNumber, baroExport.iModuleNumber));
                    baroExport.scale = DownloadChassisRunsForm.ExportScale.BARO;
                    _moduleInfoList.Add(baroExport);

                    baroExport = new RunModuleInfo();
                    baroExport.strModulePosition = "BAROModule";
                    baroExport.strDataType = Resources.BARO;
                    baroExport.iPosition = 3;
                    baroExport.iModuleNumber = _baroModule.ModuleNumber;
                    baroExport.fromUnit = _chassis.RunBaseUnit(_runNumber, baroExport.iModuleNumber);
                    baroExport.toUnit = _chassis.RunDefaultUnit(_runNumber, baroExport.iModuleNumber);
                    baroExport.strPrecision = "f" + _chassis.RunModulePrecision(_runNumber, baroExport.iModuleNumber, baroExport.toUnit);
                    baroExport.exportData = false;
                    _moduleInfoList.Add(baroExport);
                }

                // Moves raw sensor entries behind averages at the same location. For each exported
                // average, look at every other exported entry with the same iPosition that is
                // neither an average nor a measurement, that is a plain Lower, Upper or BARO scale
                // entry. Each such entry is flagged bRaw and moved to the end of the list.
                // Example: with a left Average at Lower (iPosition 1) and a right Lower, the
                // RightScale Lower entry is taken out and appended with bRaw set.
                for (int iModule = 0; iModule < _moduleInfoList.Count; iModule++)
                {
                    if (_moduleInfoList[iModule].bAvg == true && _moduleInfoList[iModule].exportData == true)
                    {
                        for (int iRawModule = 0; iRawModule < _moduleInfoList.Count; iRawModule++)
                        {
                            if (_moduleInfoList[iModule].iPosition == _moduleInfoList[iRawModule].iPosition 
                                && _moduleInfoList[iRawModule].bAvg == false 
                                && _moduleInfoList[iRawModule].bMeasurement == false
                                && _moduleInfoList[iRawModule].exportData == true)
                            {
                                // RemoveAt followed by Add leaves Count unchanged, so both loop
                                // bounds stay the same.
                                RunModuleInfo moveRaw = _moduleInfoList[iRawModule];
                                moveRaw.bRaw = true;
                                _moduleInfoList.RemoveAt(iRawModule);
                                _moduleInfoList.Add(moveRaw);
                            }
                        }
                    }
                }

                //Since we have a batch of info about modules, we can now loop through and do the tags
                foreach (RunModuleInfo moduleInfo in _moduleInfoList)
                {
                    //Is there any data in this position?
                    if (moduleInfo.exportData)
                    {
                        // Chooses, for every tag of this entry, between a real value and an empty
                        // TagData. Even when no checked scale matches, the keys are still added
                        // with empty data, so the placeholders exist.
                        bool exportFlag = false;
                        if (moduleInfo.scale == DownloadChassisRunsForm.ExportScale.Left 
                            && _leftChecked == true)
                        {
                            exportFlag = true;
                        }
                        else if (moduleInfo.scale == DownloadChassisRunsForm.ExportScale.Right 
                            && _rightChecked == true)
                        {
                            exportFlag = true;
                        }
                        else if (moduleInfo.scale == DownloadChassisRunsForm.ExportScale.BARO 
                            && _baroChecked == true)
                        {
                            exportFlag = true;
                        }

                        //First lets get the module-level data: tare
                        ChassissytaZo.SensorType type = _chassis.RunModuleType(_runNumber, moduleInfo.iModuleNumber);

                        //Tare and Average
                        if (type == ChassissytaZo.SensorType.Differential)
                        {
                            try
                            {
                                // The tare is converted from the base unit to this entry's target
                                // unit, rounded to that unit's precision, then formatted with
                                // strPrecision. For example, a converted tare of 12.346 at
                                // precision 2 rounds to 12.35 and prints as 12.35.
                                float rawTare = _chassis.RunTare(_runNumber, moduleInfo.iModuleNumber);
                                int precision = _chassis.RunModulePrecision(_runNumber, moduleInfo.iModuleNumber, moduleInfo.toUnit);
                                double tare = Unit.Convert(rawTare, moduleInfo.fromUnit, moduleInfo.toUnit);
                                tare = Math.Round(tare, precision);
                                _dictTags.Add("[" + moduleInfo.strModulePosition + "Tare]", exportFlag == true ? new TagData(tare.ToString(moduleInfo.strPrecision)) : new TagData());
                            }
                            catch { }
                        }
                        else if (type == ChassissytaZo.SensorType.Average)
                        {
                            try
                            {
                                // Same conversion, rounding and formatting for the module's
                                // average, under a key ending in Average. Only the Differential
                                // and Average sensor types get these tags; other types go straight
                                // to the common tags below.
                                float rawAverage = _chassis.RunAverage(_runNumber, moduleInfo.iModuleNumber);
                                int precision = _chassis.RunModulePrecision(_runNumber, moduleInfo.iModuleNumber, moduleInfo.toUnit);
                                double average = Unit.Convert(rawAverage, moduleInfo.fromUnit, moduleInfo.toUnit);
                                average = Math.Round(average, precision);
                                _dictTags.Add("[" + moduleInfo.strModulePosition + "Average]", exportFlag == true ? new TagData(average.ToString(moduleInfo.strPrecision)) : new TagData());
                            }
                            catch { }
                        }

                        try
                        {
                            // Each common tag has its own try. A failing chassis call or a
                            // duplicate key drops only that tag, and the rest are still added.
                            _dictTags.Add("[" + moduleInfo.strModulePosition + "Datatype]", exportFlag == true ? new TagData(moduleInfo.strDataType) : new TagData());
                        }
                        catch { }

                        try
                        {
                            // Model and message store are read per module number for this run, not
                            // from the chassis-level values above.
                            _dictTags.Add("[" + moduleInfo.strModulePosition + "Model]", exportFlag == true ? new TagData(_chassis.RunModuleModel(_runNumber, moduleInfo.iModuleNumber)) : new TagData());
                        }
                        catch { }

                        try
                        {
                            _dictTags.Add("[" + moduleInfo.strModulePosition + "MessageStore]", exportFlag == true ? new TagData(_chassis.RunModuleMessageStore(_runNumber, moduleInfo.iModuleNumber)) : new TagData());
                        }
                        catch { }

                        try
                        {
                            // For a differential entry, the serial number tag combines the serials
                            // of modules 0 and 1 as first / second, matching the two sensor
                            // entries built for it. Other entries use their own module's serial.
                            if (moduleInfo.bDiff)
                            {
                                String strCombined = String.Empty;
                                strCombined = _chassis.RunModuleSerialNumber(_runNumber, 0) + " / " + 
                                    _chassis.RunModuleSerialNumber(_runNumber, 1);
                                _dictTags.Add("[" + moduleInfo.strModulePosition + "SerialNumber]", exportFlag == true ? new TagData(strCombined) : new TagData());
                            }
                            else
                            {
                                _dictTags.Add("[" + moduleInfo.strModulePosition + "SerialNumber]", exportFlag == true ? new TagData(_chassis.RunModuleSerialNumber(_runNumber, moduleInfo.iModuleNumber)) : new TagData());
                            }
                        }
                        catch { }

                        try
                        {
                            _dictTags.Add("[" + moduleInfo.strModulePosition + "FirmwareVersion]", exportFlag == true ? new TagData(_chassis.RunModuleFirmwareVersion(_runNumber, moduleInfo.iModuleNumber)) : new TagData());
                        }
                        catch { }

                        try
                        {
                            // A null target unit gives an empty string, not an exception.
                            _dictTags.Add("[" + moduleInfo.strModulePosition + "Units]", exportFlag == true ? new TagData(moduleInfo.toUnit != null ? moduleInfo.toUnit.ToString() : string.Empty) : new TagData());
                        }
                        catch { }

                        try
                        {
                            // ACCEL sensors get no Userspan key at all. Other types get the user
                            // span with five decimals, so 1.5 prints as 1.50000.
                            if (type != ChassissytaZo.SensorType.ACCEL)
                            {
                                _dictTags.Add("[" + moduleInfo.strModulePosition + "Userspan]", exportFlag == true ? new TagData(_chassis.RunModuleUserspan(_runNumber, moduleInfo.iModuleNumber).ToString("f5")) : new TagData());
                            }
                        }
                        catch { }

                        try
                        {
                            String tagName = "[" + moduleInfo.strModulePosition + "Offset]";
                            // Only the three GLD sensor types get an Offset tag, and a real value
                            // only if the chassis firmware is at least 12.9. For example, 12.9 and
                            // 13.0 pass, while 12.8 gets an empty value. Every other type gets no
                            // Offset key.
                            switch (type)
                            {
                                case ChassissytaZo.SensorType.GLD_1001:
                                case ChassissytaZo.SensorType.GLD_2000:
                                case ChassissytaZo.SensorType.GLD_500:
                                    if (_chassis.FirmwareVersionMajor > 12 || (_chassis.FirmwareVersionMajor == 12 && _chassis.FirmwareVersionMinor >= 9))
                                    {
                                        // The offset is converted to the module's export unit, not
                                        // to toUnit. It is printed at that unit's precision,
                                        // followed by a space and the unit's short name.
                                        Unit baseUnit = _chassis.RunBaseUnit(_runNumber, moduleInfo.iModuleNumber);
                                        Unit exportUnit = _chassis.RunExportUnit(_runNumber, moduleInfo.iModuleNumber);
                                        int precision = _chassis.RunModulePrecision(_runNumber, moduleInfo.iModuleNumber, exportUnit);
                                        double rawOffset = _chassis.RunModuleUseroffset(_runNumber, moduleInfo.iModuleNumber);
                                        double offset = Unit.Convert(rawOffset, baseUnit, exportUnit);
                                        _dictTags.Add(tagName, exportFlag == true ? new TagData(String.Format("{0} {1}", offset.ToString("f" + precision), exportUnit.ShortName)) : new TagData());
                                    }
                                    else
                                    {
                                        _dictTags.Add(tagName, new TagData());
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                        catch { }

                        //If the unit is user unit, export user factors and such.
                        if (moduleInfo.toUnit is UserUnit)
                        {
                            // Factor and offset come from the UserUnit itself with five decimals.
                            // The inner type checks repeat the outer one, so the empty-string
                            // branch is not reached here.
                            try
                            {
                                _dictTags.Add("[" + moduleInfo.strModulePosition + "UserFactor]", exportFlag == true ? new TagData(moduleInfo.toUnit is UserUnit ? ((UserUnit)moduleInfo.toUnit).Slope.ToString("f5") : string.Empty) : new TagData());
                            }
                            catch { }
                            try
                            {
                                _dictTags.Add("[" + moduleInfo.strModulePosition + "UserOffset]", exportFlag == true ? new TagData(moduleInfo.toUnit is UserUnit ? ((UserUnit)moduleInfo.toUnit).Offset.ToString("f5") : string.Empty) : new TagData());
                            }
                            catch { }

                            // Resolution is a digit count. A resolution of 3 gives 1 / 10^3 =
                            // 0.001, formatted with f3, so the tag reads 0.001. Unlike its
                            // neighbours, this tag is never emptied by exportFlag. The cast and
                            // Pow here run outside any try.
                            String precisionModifier = String.Format("f{0}", ((UserUnit)moduleInfo.toUnit).Resolution);
                            Double reso = 1d / Math.Pow(10, ((UserUnit)moduleInfo.toUnit).Resolution);
                            try
                            {
                                _dictTags.Add("[" + moduleInfo.strModulePosition + "UserResolution]", new TagData(reso.ToString(precisionModifier)));
                            }
                            catch { }
                        }

                        try
                        {
                            // The calibration due date is passed to TagData with two format
                            // patterns, as the run start time is.
                            _dictTags.Add("[" + moduleInfo.strModulePosition + "CalDue]", exportFlag == true ? new TagData(_chassis.RunModuleCalDue(_runNumber, moduleInfo.iModuleNumber), "d-mmm-yy", "dd-MMM-yy") : new TagData());
                        }
                        catch { }
                    }
                }

                // Second pass, over the non-exported entries that describe physical sensors. Here
                // exportFlag is the constant true, so every tag gets its real value, under keys
                // starting with LowerModule, UpperModule or BAROModule. The pass adds the same
                // kinds of tags as the first, in a slightly different order, and always uses the
                // entry's own serial number.
                foreach (RunModuleInfo moduleInfo in _moduleInfoList)
                {
                    if (!moduleInfo.exportData)
                    {
                        const bool exportFlag = true;
                        ChassissytaZo.SensorType type = _chassis.RunModuleType(_runNumber, moduleInfo.iModuleNumber); //Needed for Tare and Average fields

                        //Tare and Average
                        if (type == ChassissytaZo.SensorType.Differential)
                        {
                            try
                            {
                                float rawTare = _chassis.RunTare(_runNumber, moduleInfo.iModuleNumber);
                                int precision = _chassis.RunModulePrecision(_runNumber, moduleInfo.iModuleNumber, moduleInfo.toUnit);
                                // As in the first pass, the tare is converted to toUnit, here the
                                // module's default unit, and rounded to that unit's precision.
                                double tare = Math.Round(Unit.Convert(rawTare, moduleInfo.fromUnit, moduleInfo.toUnit), precision);
                                // Uses the strPrecision built with the default unit, so the format
                                // matches the rounding done just before.
                                _dictTags.Add("[" + moduleInfo.strModulePosition + "Tare]", exportFlag == true ? new TagData(tare.ToString(moduleInfo.strPrecision)) : new TagData());

                            }
                            catch { }
                        }
                        else if (type == ChassissytaZo.SensorType.Average)
                        {
                            try
                            {
                                float rawAverage = _chassis.RunAverage(_runNumber, moduleInfo.iModuleNumber);
                                // Conversion, rounding and precision lookup happen in one
                                // expression. The steps are the same as for the tare above.
                                double average = Math.Round(Unit.Convert(rawAverage, moduleInfo.fromUnit, moduleInfo.toUnit), _chassis.RunModulePrecision(_runNumber, moduleInfo.iModuleNumber, moduleInfo.toUnit));
                                _dictTags.Add("[" + moduleInfo.strModulePosition + "Average]", exportFlag == true ? new TagData(average.ToString(moduleInfo.strPrecision)) : new TagData());
                            }
                            catch { }
                        }

                        try
                        {
                            // The data type text here is the plain location word set when the
                            // entry was built, such as the Lower text.
                            _dictTags.Add("[" + moduleInfo.strModulePosition + "Datatype]", exportFlag == true ? new TagData(moduleInfo.strDataType) : new TagData());
                        }
                        catch { }


                        _chassis.RunModulePrecision(_runNumber, moduleInfo.iModuleNumber, moduleInfo.toUnit);

                        try
                        {
                            _dictTags.Add("[" + moduleInfo.strModulePosition + "Model]", exportFlag == true ? new TagData(_chassis.RunModuleModel(_runNumber, moduleInfo.iModuleNumber)) : new TagData());
                        }
                        catch { }

                        try
                        {
                            _dictTags.Add("[" + moduleInfo.strModulePosition + "MessageStore]", exportFlag == true ? new TagData(_chassis.RunModuleMessageStore(_runNumber, moduleInfo.iModuleNumber)) : new TagData());

                        }
                        catch { }

                        try
                        {
                            // Always this entry's own module serial. The combined form exists only
                            // for exported differential entries.
                            _dictTags.Add("[" + moduleInfo.strModulePosition + "SerialNumber]", exportFlag == true ? new TagData(_chassis.RunModuleSerialNumber(_runNumber, moduleInfo.iModuleNumber)) : new TagData());

                        }
                        catch { }

                        try
                        {
                            if (type != ChassissytaZo.SensorType.ACCEL)
                            {
                                // Same ACCEL exclusion and five-decimal formatting as in the first
                                // pass.
                                _dictTags.Add("[" + moduleInfo.strModulePosition + "Userspan]", exportFlag == true ? new TagData(_chassis.RunModuleUserspan(_runNumber, moduleInfo.iModuleNumber).ToString("f5")) : new TagData());
                            }
                        }
                        catch { }

                        try
                        {
                            String tagName = "[" + moduleInfo.strModulePosition + "Offset]";
                            switch (type)
                            {
                                case ChassissytaZo.SensorType.GLD_1001:
                                case ChassissytaZo.SensorType.GLD_2000:
                                case ChassissytaZo.SensorType.GLD_500:
                                    // Same firmware gate and export-unit conversion as in the
                                    // first pass. Firmware below 12.9 gives an empty Offset value
                                    // for the GLD types.
                                    if (_chassis.FirmwareVersionMajor > 12 || (_chassis.FirmwareVersionMajor == 12 && _chassis.FirmwareVersionMinor >= 9))
                                    {
                                        Unit baseUnit = _chassis.RunBaseUnit(_runNumber, moduleInfo.iModuleNumber);
                                        Unit exportUnit = _chassis.RunExportUnit(_runNumber, moduleInfo.iModuleNumber);
                                        int exportPrecision = _chassis.RunModulePrecision(_runNumber, moduleInfo.iModuleNumber, exportUnit);
                                        double rawOffset = _chassis.RunModuleUseroffset(_runNumber, moduleInfo.iModuleNumber);
                                        double offset = Unit.Convert(rawOffset, baseUnit, exportUnit);
                                        _dictTags.Add(tagName, exportFlag == true ? new TagData(String.Format("{0} {1}", offset.ToString("f" + exportPrecision), exportUnit.ShortName)) : new TagData());
                                    }
                                    else
                                    {
                                        _dictTags.Add(tagName, new TagData());
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                        catch { }

                        try
                        {
                            _dictTags.Add("[" + moduleInfo.strModulePosition + "FirmwareVersion]", exportFlag == true ? new TagData(_chassis.RunModuleFirmwareVersion(_runNumber, moduleInfo.iModuleNumber)) : new TagData());

                        }
                        catch { }

                        try
                        {
                            // Shows the default unit's text, since that is this entry's toUnit.
                            _dictTags.Add("[" + moduleInfo.strModulePosition + "Units]", exportFlag == true ? new TagData(moduleInfo.toUnit != null ? moduleInfo.toUnit.ToString() : string.Empty) : new TagData());

                        }
                        catch { }

                        // A sensor entry reaches this block only if the module's default unit is
                        // itself a UserUnit.
                        if (moduleInfo.toUnit is UserUnit) //Export any user unit parameters
                        {
                            try
                            {
                                _dictTags.Add("[" + moduleInfo.strModulePosition + "UserFactor]", exportFlag == true ? new TagData(moduleInfo.toUnit is UserUnit ? ((UserUnit)moduleInfo.toUnit).Slope.ToString("f5") : string.Empty) : new TagData());

                            }
                            catch { }
                            try
                            {
                                _dictTags.Add("[" + moduleInfo.strModulePosition + "UserOffset]", exportFlag == true ? new TagData(moduleInfo.toUnit is UserUnit ? ((UserUnit)moduleInfo.toUnit).Offset.ToString("f5") : string.Empty) : new TagData());

                            }
                            catch { }

                            // Same digit-count derivation as in the first pass; a resolution of 2
                            // gives 0.01 with f2.
                            String precisionModifier = String.Format("f{0}", ((UserUnit)moduleInfo.toUnit).Resolution);
                            Double reso = 1d / Math.Pow(10, ((UserUnit)moduleInfo.toUnit).Resolution);
                            try
                            {
                                _dictTags.Add("[" + moduleInfo.strModulePosition + "UserResolution]", new TagData(reso.ToString(precisionModifier)));
                            }
                            catch { }
                        }

                        try
                        {
                            // Last tag for each sensor entry. All of this still runs under the
                            // lock taken at the start.
                            _dictTags.Add("[" + moduleInfo.strModulePosition + "CalDue]", exportFlag == true ? new TagData(_chassis.RunModuleCalDue(_runNumber, moduleInfo.iModuleNumber), "d-mmm-yy", "dd-MMM-yy") : new TagData());

                        }
                        catch { }
                    }
                }
            }
            finally
            {
                // Exit runs only if Enter succeeded, so an exception before the lock is held does
                // not unlock a monitor this thread does not own.
                if (lockWasTaken)
                {
                    System.Threading.Monitor.Exit(_dictTags);
                }
            }
        }
    }
}
