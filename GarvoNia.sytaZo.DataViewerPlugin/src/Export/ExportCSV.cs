/*
 * Writes one chassis run to a CSV file. Export copies an embedded template resource to the
 * destination and reads it back as text. It then replaces each key of _dictTags (filled by
 * BuildTags) with its value, writes the text out, and deletes lines that still hold unfilled
 * bracketed tags. Last, it appends a Point#/Time/Reading table. OldExport writes the whole file
 * directly instead: header rows, per-module metadata, then the same table. In both, the order of
 * _moduleInfoList and each entry's exportData flag decide the reading columns, and exceptions end
 * in an error message box rather than propagating.
 */
using System;
using System.Linq;
using System.Text;
using GarvoNia.sytaZo.DataViewerPlugin.Properties;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using GarvoNia.Chassis;
using GarvoNia.Common;
using GarvoNia.Common.Util;

namespace GarvoNia.sytaZo.DataViewerPlugin.Export
{
    /// <summary>
    /// Adds only the CSV writing; the module list, tag dictionary, destination path, date format
    /// and start time all come from ExportBase.
    /// </summary>
    public class ExportCSV : ExportBase
    {
        /// <summary>
        /// Every argument is handed to the base constructor unchanged; nothing CSV-specific is set
        /// up here.
        /// </summary>
        public ExportCSV(int runNumber, ChassissytaZo chassis,
            DownloadChassisRunsForm.GraphModule leftModule,
            DownloadChassisRunsForm.GraphModule rightModule,
            DownloadChassisRunsForm.GraphModule baroModule,
            Unit leftUnit, Unit rightUnit, Unit baroUnit,
            bool leftChecked, bool rightChecked, bool baroChecked,
            DataTimeFormat dataTimeFormat, DateTime startgraph,
            DownloadChassisRunsForm parentform, Rectangle? parentSize)
            : base(runNumber, chassis, leftModule, rightModule, baroModule, leftUnit, rightUnit, baroUnit,
            leftChecked, rightChecked, baroChecked, dataTimeFormat, startgraph, parentform, parentSize)
        {
        }

        /// <summary>
        /// Old Export function
        /// </summary>
        public void OldExport()
        {
            // BuildTags runs before anything is read from _moduleInfoList, as in Export.
            BuildTags();
            // Any exception ends the export with an error box, and the file may be left partly
            // written.
            try
            {
                // Passing false overwrites any existing file at the destination instead of
                // appending to it.
                using (StreamWriter stream = new StreamWriter(this.DestinationFullPath, false))
                {
                    stream.WriteLine(string.Format("ChassisSerialNumber,{0}", _chassis.SerialNumber));
                    stream.WriteLine(string.Format("ChassisModel,{0}", _chassis.Model));
                    stream.WriteLine(string.Format("ChassisMessageStore,\"{0}\"", _chassis.MessageStore));
                    stream.WriteLine(string.Format("ChassisFirmwareVersion,{0}", _chassis.FirmwareVersion));
                    // The run index is zero-based internally but shown one-based, so run index 0
                    // is written as "Run,1".
                    stream.WriteLine(string.Format("Run,{0}", _runNumber + 1));
                    // Two-digit year and an abbreviated month name, so the text follows the
                    // current culture's month names.
                    stream.WriteLine(string.Format("RunStartTime,{0}", _chassis.RunStartTime(_runNumber).ToString("dd-MMM-yy HH:mm:ss")));
                    stream.WriteLine(string.Format("RunDuration,{0}", _chassis.RunDuration(_runNumber)));
                    stream.WriteLine(string.Format("RunTag,\"{0}\"", _chassis.RunTag(_runNumber)));
                    // The sample interval is in milliseconds (the data table uses it as a TimeSpan
                    // in ms), so 1500 is written as "1.5". It is quoted because cultures with a
                    // comma decimal separator would produce "1,5".
                    stream.WriteLine(string.Format("LoggingInterval,\"{0}\"", ((float)_chassis.RunSampleFrequency(_runNumber) / 1000).ToString("f1", System.Globalization.CultureInfo.CurrentCulture)));

                    // grab average reading positions
                    int rawIndex = -1;
                    // For each exported averaging entry, find the exported plain sensor entry (not
                    // average, not measurement) at the same iPosition. That entry is marked bRaw
                    // and moved to the end of the list, so its column comes after the others.
                    // rawIndex keeps the index it had before the move.
                    for (int i = 0; i < _moduleInfoList.Count; i++)
                    {
                        if (_moduleInfoList[i].bAvg && _moduleInfoList[i].exportData)
                        {
                            for (int j = 0; j < _moduleInfoList.Count; j++)
                            {
                                if (_moduleInfoList[i].iPosition == _moduleInfoList[j].iPosition &&
                                    _moduleInfoList[j].bAvg == false &&
                                    _moduleInfoList[j].bMeasurement == false &&
                                    _moduleInfoList[j].exportData)
                                {
                                    RunModuleInfo moveModule = _moduleInfoList[j];
                                    // The flag is set on the same copy that is re-added below, so
                                    // the moved entry carries bRaw into the data table.
                                    moveModule.bRaw = true;
                                    // note corresponds to raw reading source for graph
                                    _moduleInfoList.RemoveAt(j);
                                    _moduleInfoList.Add(moveModule);
                                    rawIndex = j;
                                }
                            }
                        }
                    }

                    // move right scale modules to the end
                    if (rawIndex != -1)
                    {
                        // Only when a raw entry was moved: exported right-scale entries are also
                        // moved to the end. The comparison with rawIndex uses the raw entry's
                        // former index.
                        for (int i = 0; i < _moduleInfoList.Count; i++)
                        {
                            if (_moduleInfoList[i].exportData &&
                                i != rawIndex &&
                                _moduleInfoList[i].scale == DownloadChassisRunsForm.ExportScale.Right)
                            {
                                RunModuleInfo moveModule = _moduleInfoList[i];
                                _moduleInfoList.RemoveAt(i);
                                _moduleInfoList.Add(moveModule);
                            }
                        }
                    }

                    // These flags let the second loop write a calibration block only once for
                    // position 1 and once for position 2.
                    bool bLowerSerialWritten = false;
                    bool bUpperSerialWritten = false;
                    bool bMeasurementCalDueWritten = false;
                    // Counts exported entries; if it stays 0, no heading or data rows are written
                    // at all.
                    int iActiveColumns = 0;
                    // process module serial numbers, tare and averages
                    foreach (RunModuleInfo moduleInfo in _moduleInfoList)
                    {
                        if (moduleInfo.exportData)
                        {
                            iActiveColumns++;
                            // Sensor entries get only a serial number row here; tare and average
                            // rows belong to measurement entries.
                            if (moduleInfo.bMeasurement == false) // sensor module
                            {
                                stream.WriteLine(string.Format("{0}SerialNumber,{1}", 
                                    moduleInfo.strModulePosition,
                                    _chassis.RunModuleSerialNumber(_runNumber, moduleInfo.iModuleNumber)));
                            }
                            else // displacement module
                            {
                                // A differential measurement has no single module, so its serial
                                // row joins the serials of modules 0 and 1 with " / ". The tare is
                                // converted to the target unit and then rounded to that unit's
                                // precision.
                                if (moduleInfo.bDiff)
                                {
                                    float fTare = _chassis.RunTare(_runNumber, moduleInfo.iModuleNumber);
                                    int iPrecision = _chassis.RunModulePrecision(_runNumber, moduleInfo.iModuleNumber, moduleInfo.toUnit);
                                    double dShowTare = GarvoNia.Common.Unit.Convert(fTare, moduleInfo.fromUnit, moduleInfo.toUnit);
                                    // Rounding before formatting: with precision 2, a converted
                                    // tare of 12.3456 becomes 12.35 before strPrecision is
                                    // applied.
                                    dShowTare = Math.Round(dShowTare, iPrecision);

                                    stream.WriteLine(string.Format("{0}SerialNumber,{1}",
                                        moduleInfo.strModulePosition,
                                        _chassis.RunModuleSerialNumber(_runNumber, 0) + " / " + _chassis.RunModuleSerialNumber(_runNumber, 1)));
                                    // The value is quoted because the formatted number may contain
                                    // a culture-specific comma.
                                    stream.WriteLine(string.Format("{0}Tare,\"{1}\"", 
                                        moduleInfo.strModulePosition, dShowTare.ToString(moduleInfo.strPrecision)));
                                }
                                else if (moduleInfo.bAvg)
                                {
                                    // Same steps as the tare branch, but using the stored run
                                    // average of this entry's own module.
                                    float fAverage = _chassis.RunAverage(_runNumber, moduleInfo.iModuleNumber);
                                    int iPrecision = _chassis.RunModulePrecision(_runNumber, moduleInfo.iModuleNumber, moduleInfo.toUnit);
                                    double dShowAverage = GarvoNia.Common.Unit.Convert(fAverage, moduleInfo.fromUnit, moduleInfo.toUnit);
                                    dShowAverage = Math.Round(dShowAverage, iPrecision);

                                    stream.WriteLine(string.Format("{0}SerialNumber,{1}",
                                        moduleInfo.strModulePosition,
                                        _chassis.RunModuleSerialNumber(_runNumber, moduleInfo.iModuleNumber)));
                                    // Quoted for the same reason as the tare row.
                                    stream.WriteLine(string.Format("{0}ModuleAverage,\"{1}\"", 
                                        moduleInfo.strModulePosition, dShowAverage.ToString(moduleInfo.strPrecision)));
                                }
                            }

                            // The data type text is written without quotes, so it must not contain
                            // commas.
                            stream.WriteLine(string.Format("{0}Datatype,{1}",
                                moduleInfo.strModulePosition,
                                moduleInfo.strDataType)); // display con/ten
                            stream.WriteLine(string.Format("{0}Units,\"{1}\"", 
                                moduleInfo.strModulePosition, moduleInfo.toUnit.ToString()));

                            // User-defined units add their slope and offset with five decimals,
                            // plus a resolution row. For a Resolution of R, the format is "fR" and
                            // the value is 10^-R, so R = 3 gives "0.001".
                            if ((moduleInfo.toUnit) is GarvoNia.Common.UserUnit)
                            {
                                stream.WriteLine(string.Format("{0}UserFactor,\"{1}\"", 
                                    moduleInfo.strModulePosition, ((GarvoNia.Common.UserUnit)(moduleInfo.toUnit)).Slope.ToString("f5")));
                                stream.WriteLine(string.Format("{0}UserOffset,\"{1}\"", 
                                    moduleInfo.strModulePosition, ((GarvoNia.Common.UserUnit)(moduleInfo.toUnit)).Offset.ToString("f5")));
                                string strPrecision2 = string.Format("f{0}", ((GarvoNia.Common.UserUnit)(moduleInfo.toUnit)).Resolution);
                                double dPrecision = 1.0 / Math.Pow(10, ((GarvoNia.Common.UserUnit)(moduleInfo.toUnit)).Resolution);
                                stream.WriteLine(string.Format("{0}UserResolution,\"{1}\"", 
                                    moduleInfo.strModulePosition, dPrecision.ToString(strPrecision2)));
                            }

                        }
                    }
                    

                    // process module calibration and firmware information
                    foreach (RunModuleInfo moduleInfo in _moduleInfoList)
                    {
                        // Entries not chosen for export still contribute model, firmware and
                        // calibration details, once per position.
                        if (moduleInfo.exportData == false)
                        {
                            bool bWrite = false;
                            // Position 3 is tested against a flag that this loop never sets, so
                            // every unexported position 3 entry writes a block.
                            if (moduleInfo.iPosition == 1 && bLowerSerialWritten == false)
                            {
                                bWrite = true;
                            }
                            else if (moduleInfo.iPosition == 2 && bUpperSerialWritten == false)
                            {
                                bWrite = true;
                            }
                            else if (moduleInfo.iPosition == 3 && bMeasurementCalDueWritten == false)
                            {
                                bWrite = true;
                            }

                            // The block repeats the Units and user-unit rows in the same layout as
                            // the exported entries above.
                            if (bWrite)
                            {
                                stream.WriteLine(string.Format("{0}Model,{1}", 
                                    moduleInfo.strModulePosition,
                                    _chassis.RunModuleModel(_runNumber, moduleInfo.iModuleNumber)));
                                stream.WriteLine(string.Format("{0}MessageStore,\"{1}\"", 
                                    moduleInfo.strModulePosition,
                                    _chassis.RunModuleMessageStore(_runNumber, moduleInfo.iModuleNumber)));
                                stream.WriteLine(string.Format("{0}SerialNumber,{1}", 
                                    moduleInfo.strModulePosition,
                                    _chassis.RunModuleSerialNumber(_runNumber, moduleInfo.iModuleNumber)));
                                stream.WriteLine(string.Format("{0}FirmwareVersion,{1}", 
                                    moduleInfo.strModulePosition,
                                    _chassis.RunModuleFirmwareVersion(_runNumber, moduleInfo.iModuleNumber)));
                                // The calibration due date uses the same day-month-two-digit-year
                                // format as RunStartTime.
                                stream.WriteLine(string.Format("{0}CalDue,{1}", 
                                    moduleInfo.strModulePosition,
                                    _chassis.RunModuleCalDue(_runNumber, moduleInfo.iModuleNumber).ToString("dd-MMM-yy")));

                                stream.WriteLine(string.Format("{0}Units,\"{1}\"", 
                                    moduleInfo.strModulePosition, moduleInfo.toUnit.ToString()));

                                if ((moduleInfo.toUnit) is GarvoNia.Common.UserUnit)
                                {
                                    stream.WriteLine(string.Format("{0}UserFactor,\"{1}\"", 
                                        moduleInfo.strModulePosition, ((GarvoNia.Common.UserUnit)(moduleInfo.toUnit)).Slope.ToString("f5")));
                                    stream.WriteLine(string.Format("{0}UserOffset,\"{1}\"", 
                                        moduleInfo.strModulePosition, ((GarvoNia.Common.UserUnit)(moduleInfo.toUnit)).Offset.ToString("f5")));
                                    string strPrecision2 = string.Format("f{0}", ((GarvoNia.Common.UserUnit)(moduleInfo.toUnit)).Resolution);
                                    double dPrecision = 1.0 / Math.Pow(10, ((GarvoNia.Common.UserUnit)(moduleInfo.toUnit)).Resolution);
                                    stream.WriteLine(string.Format("{0}UserResolution,\"{1}\"", 
                                        moduleInfo.strModulePosition, dPrecision.ToString(strPrecision2)));
                                }

                                // Only sensor entries mark their position as done; measurement
                                // entries never set these flags.
                                if (moduleInfo.bMeasurement == false)
                                {
                                    if (moduleInfo.iPosition == 1)
                                    {
                                        bLowerSerialWritten = true;
                                    }
                                    else if (moduleInfo.iPosition == 2)
                                    {
                                        bUpperSerialWritten = true;
                                    }
                                }
                            }
                        }
                    }
                    //write curves

                    if (iActiveColumns > 0)
                    {
                        // find max dataset size
                        int iMaxDataSet = 0;
                        // The longest sample list sets the row count; shorter columns are padded
                        // with empty cells further down.
                        foreach (RunModuleInfo moduleInfo in _moduleInfoList)
                        {
                            if (moduleInfo.exportData)
                            {
                                iMaxDataSet = Math.Max(iMaxDataSet, moduleInfo.samples.Count);
                            }
                        }

                        // Heading columns follow list order, so any moved raw or right-scale
                        // entries appear last.
                        stream.Write("Point#"); // heading
                        stream.Write(",Time");
                        foreach (RunModuleInfo moduleInfo in _moduleInfoList)
                        {
                            if (moduleInfo.exportData)
                            {
                                stream.Write(string.Format(",{0}Reading", moduleInfo.strModulePosition));
                            }
                        }
                        stream.WriteLine();

                        // write export data
                        TimeSpan CurrTime = new TimeSpan();
                        // Each row advances the time by one sample interval, so 500 ms gives row
                        // times of start+0, start+0.5 s, start+1 s and so on.
                        TimeSpan TimeStep = new TimeSpan(0, 0, 0, 0, _chassis.RunSampleFrequency(_runNumber));
                        for (int i = 0; i < iMaxDataSet; i++)
                        {
                            // The point number is one-based, and the trailing comma separates it
                            // from the time cell.
                            stream.Write(string.Format("{0},", i + 1));
                            // Receives both the absolute row time and the start time, so the
                            // configured format can show either one.
                            stream.Write(DownloadChassisRunsForm.FormatRunDataTime(this.DateFormat, this.StartGraph + CurrTime, this.StartGraph));
                            foreach (RunModuleInfo moduleInfo in _moduleInfoList)
                            {
                                if (moduleInfo.exportData)
                                {
                                    if (i < moduleInfo.samples.Count) // datum exists
                                    {
                                        // Raw entries are written as a float with default
                                        // formatting, ignoring the module's decimal setting.
                                        if (moduleInfo.bRaw)
                                        {
                                            double dValue = GarvoNia.Common.Unit.Convert(moduleInfo.samples[i], moduleInfo.fromUnit, moduleInfo.toUnit);
                                            float fValue = (float)dValue;

                                            stream.Write(string.Format(",\"{0}\"", fValue.ToString()));
                                        }
                                        else // decimals per module
                                        {
                                            // Other entries are converted the same way but
                                            // formatted with the module's own precision string.
                                            double dValue = GarvoNia.Common.Unit.Convert(moduleInfo.samples[i], moduleInfo.fromUnit, moduleInfo.toUnit);
                                            stream.Write(string.Format(",\"{0}\"",
                                                dValue.ToString(moduleInfo.strPrecision)));
                                        }
                                    }
                                    else
                                    {
                                        // An empty cell keeps later columns aligned once this
                                        // entry has run out of samples.
                                        stream.Write(",");
                                    }
                                }
                            }
                            stream.WriteLine(); // end this line
                            // Time builds up by addition, so row i is at i times the interval.
                            CurrTime += TimeStep;
                        }
                    }
                }// close file when done
            }
            catch (Exception e)
            {
                // Shows the exception text positioned against the parent's bounds; the file may
                // remain half written.
                CrystalMessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error, _parentSize);
            }
        }

        /// <summary>
        /// Export data to a .CSV ASCII file
        /// </summary>
        public override void Export()
        {
            // Create tag-value data
            BuildTags();

            // Write CSV template file to disk
            // NOTE: THIS MUST BE DONE TO ENSURE THAT THE FILE IS WRITTEN IN UTF-8 FORMAT
            try
            {
                // The template bytes are written verbatim, and File.Create truncates any existing
                // file. The text is then read back rather than taken from the resource directly.
                FileStream file = File.Create(this.DestinationFullPath);
                file.Write(Properties.Resources.sytaZoDataViewCSV, 0, Properties.Resources.sytaZoDataViewCSV.Length);
                file.Flush();
                file.Close();

                // Read file back from disk in UTF-8 format
                StreamReader reader = new StreamReader(this.DestinationFullPath);
                string strFile = reader.ReadToEnd();
                reader.Close();

                // If replacement fails, the exception is swallowed here, and whatever replacements
                // were already made are still written out.
                try
                {
                    // NOTE: The sensor data and tags must be inside a lock
                    // to ensure that the data is locked while it is being written.
                    lock (_dictTags)
                    {
                        // Go through each tag and update the CSV template with the sensor data
                        foreach (string strField in _dictTags.Keys)
                        {
                            // Keys are used as regular expression patterns. Escaping "[" makes a
                            // tag such as "[ChassisModel]" match literally, because a lone "]" is
                            // already literal.
                            string strFieldName = strField.Replace("[", "\\[");

                            // Values that are not strings are DateTime values
                            if (!(_dictTags[strField].Value is string))
                            {
                                // Any value that is not a string is cast to DateTime and formatted
                                // with the CSV format given when its TagData was built.
                                DateTime dtValue = (DateTime)_dictTags[strField].Value;
                                strFile = System.Text.RegularExpressions.Regex.Replace(strFile, strFieldName, dtValue.ToString(_dictTags[strField].NumberFormatCSV));
                            }
                            else
                            {
                                // The replacement text goes to Regex.Replace unchanged, so "$"
                                // sequences in a value are read as substitution syntax.
                                strFile = System.Text.RegularExpressions.Regex.Replace(strFile, strFieldName, _dictTags[strField].Value.ToString());
                            }
                        }
                    }
                }
                catch
                {
                }

                // Open file for writing
                StreamWriter exportWriter = new StreamWriter(this.DestinationFullPath);
                // The new StreamWriter overwrites the file with the filled-in template.
                exportWriter.Write(strFile);
                exportWriter.Close();

                // Remove remaining tags
                ClearRemainingTags();

                // Reopen file, seek to end, write raw data
                using (StreamWriter stream = new StreamWriter(this.DestinationFullPath, true))
                {
                    // find max dataset size
                    int iMaxDataSet = 0;
                    // Same row count rule as in OldExport: the longest exported sample list
                    // decides it.
                    foreach (RunModuleInfo moduleInfo in _moduleInfoList)
                    {
                        if (moduleInfo.exportData)
                        {
                            iMaxDataSet = Math.Max(iMaxDataSet, moduleInfo.samples.Count);
                        }
                    }

                    // Heading columns follow the current order of _moduleInfoList.
                    stream.Write("Point#"); // heading
                    stream.Write(",Time");
                    foreach (RunModuleInfo moduleInfo in _moduleInfoList)
                    {
                        if (moduleInfo.exportData)
                        {
                            stream.Write(string.Format(",{0}Reading", moduleInfo.strModulePosition));
                        }
                    }
                    stream.WriteLine();

                    // write export data
                    TimeSpan CurrTime = new TimeSpan();
                    // The interval in milliseconds becomes the per-row time step.
                    TimeSpan TimeStep = new TimeSpan(0, 0, 0, 0, _chassis.RunSampleFrequency(_runNumber));
                    for (int i = 0; i < iMaxDataSet; i++)
                    {
                        // One-based point number followed by its separating comma.
                        stream.Write(string.Format("{0},", i + 1));
                        // Row time is StartGraph plus the accumulated steps, formatted by the
                        // form's shared helper.
                        stream.Write(DownloadChassisRunsForm.FormatRunDataTime(this.DateFormat, this.StartGraph + CurrTime, this.StartGraph));
                        foreach (RunModuleInfo moduleInfo in _moduleInfoList)
                        {
                            if (moduleInfo.exportData)
                            {
                                if (i < moduleInfo.samples.Count) // datum exists
                                {
                                    // Raw entries are written at float precision with default
                                    // formatting.
                                    if (moduleInfo.bRaw)
                                    {
                                        double dValue = GarvoNia.Common.Unit.Convert(moduleInfo.samples[i], moduleInfo.fromUnit, moduleInfo.toUnit);
                                        float fValue = (float)dValue;

                                        stream.Write(string.Format(",\"{0}\"", fValue.ToString()));
                                    }
                                    else // decimals per module
                                    {
                                        // Converted from the stored unit to the display unit, then
                                        // formatted with the module's precision string.
                                        double dValue = GarvoNia.Common.Unit.Convert(moduleInfo.samples[i], moduleInfo.fromUnit, moduleInfo.toUnit);
                                        stream.Write(string.Format(",\"{0}\"",
                                            dValue.ToString(moduleInfo.strPrecision)));
                                    }
                                }
                                else
                                {
                                    // Empty cell for entries with fewer samples, so the columns
                                    // stay aligned.
                                    stream.Write(",");
                                }
                            }
                        }
                        stream.WriteLine(); // end this line
                        // The time advances once per row, after all cells are written.
                        CurrTime += TimeStep;
                    }

                }// close file when done
            }
            catch (Exception e)
            {
                // Errors from any stage are shown with the parent bounds; earlier file writes are
                // not undone.
                CrystalMessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error, _parentSize);
            }
        }

        /// <summary>
        /// Clears remaining tags from CSV
        /// </summary>
        private void ClearRemainingTags()
        {
            // Each call rereads and rewrites the whole file, so this makes six full passes. Any
            // line still holding one of these tag prefixes is dropped, whatever else it contains.
            ClearLinesContaining("[Chassis");
            ClearLinesContaining("[LowerModule");
            ClearLinesContaining("[UpperModule");
            ClearLinesContaining("[LeftScale");
            ClearLinesContaining("[RightScale");
            ClearLinesContaining("[BARO");
        }

        /// <summary>
        /// Removes lines from the CSV that contain a specific "search" string.
        /// </summary>
        /// <param name="search">The string to search and delete.</param>
        private void ClearLinesContaining(string search)
        {
            // Keeps each line that does not contain search as a plain, case-sensitive substring.
            // Every kept line, including the last, is ended with Environment.NewLine, and the file
            // is then overwritten. An empty file stays empty.
            StreamReader reader = new StreamReader(this.DestinationFullPath);
            string strLine = string.Empty;
            string strOutput = string.Empty;
            while (!reader.EndOfStream)
            {
                strLine = reader.ReadLine();
                if (!strLine.Contains(search))
                {
                    strOutput += strLine + Environment.NewLine;
                }
            }
            reader.Close();
            StreamWriter writer = new StreamWriter(this.DestinationFullPath);
            writer.Write(strOutput);
            writer.Close();
        }
    }
}
