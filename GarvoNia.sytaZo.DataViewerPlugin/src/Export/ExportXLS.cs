/*
 * Fills a copy of a spreadsheet template with one run and saves it. Export first builds the tags
 * and opens the template, then finds the [DataStart] marker on the "Data" sheet. It replaces the
 * known tags through ReplaceTag and then blanks the leftover ones through ClearRemainingTags. Next
 * it writes the sample-number, time and value columns for each exported module, moving onto extra
 * "DataN" sheets at the row limit. It then reworks the "Report" sheet, either binding the template
 * chart to the written ranges or swapping the chart for a picture of the on-screen graph, and
 * saves. File errors are shown to the user, and any other failure is only traced.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using GarvoNia.Common.Util;

namespace GarvoNia.sytaZo.DataViewerPlugin.Export
{
    /// <summary>
    /// Writes one recorded run into a copy of the spreadsheet template, filling the "Data" sheet
    /// and the chart or picture on the "Report" sheet, then saves it and optionally opens it.
    /// </summary>
    public class ExportXLS : ExportBase
    {
        #region Parameters

        #region Properties
        /// <summary>
        /// When true, the saved file is opened with its associated program after saving, and its
        /// window is brought to the foreground.
        /// </summary>
        protected bool _launch;
        public bool Launch
        {
            get { return _launch; }
            set { _launch = value; }
        }

        /// <summary>
        /// Colour of the left-axis series line and left axis title. It is also cast to the
        /// spreadsheet library's colour type when applied.
        /// </summary>
        protected System.Drawing.Color _leftColor = System.Drawing.Color.Black;
        public System.Drawing.Color LeftColor
        {
            get { return _leftColor; }
            set { _leftColor = value; }
        }

        /// <summary>
        /// Colour of the right-axis series and title. When the left side is unchecked, it also
        /// colours the primary axis title that takes over the right series.
        /// </summary>
        protected System.Drawing.Color _rightColor = System.Drawing.Color.Black;
        public System.Drawing.Color RightColor
        {
            get { return _rightColor; }
            set { _rightColor = value; }
        }

        /// <summary>
        /// Written into the chart title only in a normal export, and only when the template chart
        /// already has a title object.
        /// </summary>
        protected string _chartTitle = String.Empty;
        public string ChartTitle
        {
            get { return _chartTitle; }
            set { _chartTitle = value; }
        }

        /// <summary>
        /// Used only in a normal export, and only when the chart's category axis already has a
        /// title.
        /// </summary>
        protected string _xaxisTitle = String.Empty;
        public string XAxisTitle
        {
            get { return _xaxisTitle; }
            set { _xaxisTitle = value; }
        }

        /// <summary>
        /// When true, Export writes no data rows, clears the header block, and replaces the
        /// template chart with a bitmap of the graph control instead of binding chart series.
        /// </summary>
        protected bool _exportForPDF;
        public bool ExportForPDF
        {
            get { return _exportForPDF; }
            set { _exportForPDF = value; }
        }

        #endregion
        #endregion

        #region Methods

        #region Constructor
        /// <summary>
        /// All arguments go straight to the base class, and this constructor sets no state of its
        /// own. Launch, the colours, the titles and ExportForPDF keep their defaults until they are
        /// set before Export is called.
        /// </summary>
        public ExportXLS(int runNumber,
            Chassis.ChassissytaZo chassis,
            DownloadChassisRunsForm.GraphModule leftModule,
            DownloadChassisRunsForm.GraphModule rightModule,
			DownloadChassisRunsForm.GraphModule baroModule,
            Common.Unit leftUnit, Common.Unit rightUnit, Common.Unit baroUnit,
            bool leftChecked, bool rightChecked, bool baroChecked,
            DataTimeFormat dataTimeFormat, DateTime startgraph,
            DownloadChassisRunsForm parentform, System.Drawing.Rectangle? parentSize)
            : base(runNumber, chassis, leftModule, rightModule, baroModule, leftUnit, rightUnit, baroUnit, leftChecked, rightChecked, baroChecked, dataTimeFormat, startgraph, parentform, parentSize)
        {
        }
        #endregion


        #region Export
        /// <summary>
        /// The template needs a "Data" sheet holding a [DataStart] cell and a "Report" sheet.
        /// Without the marker, nothing is written or saved and no message is shown.
        /// </summary>
        public override void Export()
        {                        
            // Called before the template is opened and before _dictTags is read under the lock
            // below.
            BuildTags();
            // The template is loaded into memory, and the result is written to DestinationFullPath
            // by SaveAs further down.
            SpreadsheetGear.IWorkbook workbook = SpreadsheetGear.Factory.GetWorkbook(TemplateFullPath);

            try
            {
                //Worksheet Data and Chart
                SpreadsheetGear.IWorksheet worksheet = workbook.Worksheets["Data"];
                // Keeps a fixed reference to the "Data" sheet while worksheet moves on to overflow
                // sheets. The header copy and the chart ranges are always taken from this sheet.
                SpreadsheetGear.IWorksheet worksheetTemplate = worksheet;
                // An exact, case-sensitive match on the whole cell, searched by columns. The found
                // cell fixes the layout: the time column is its column, the sample number is one
                // column left, and the values are one to three columns right.
                SpreadsheetGear.IRange dataStart = worksheet.Cells.Find("[DataStart]", null, SpreadsheetGear.FindLookIn.Values, SpreadsheetGear.LookAt.Whole, SpreadsheetGear.SearchOrder.ByColumns, SpreadsheetGear.SearchDirection.Next, true);
                // Set once any module passes the per-sheet row limit. It decides whether the
                // Report note box is kept with a warning.
                bool bLimited = false;
                int sampleCount = 0;
                // Suffix of the current data sheet: 1 stands for "Data" itself, 2 for "Data2", and
                // so on.
                int tabIndex = 1;
                // One sample step; the chassis frequency value is taken as a period in
                // milliseconds, so 500 gives 0.5 s between rows.
                TimeSpan sampleInterval = new TimeSpan(0, 0, 0, 0, _chassis.RunSampleFrequency(_runNumber));

                // Everything below, including the save and the launch, runs only when the marker
                // was found.
                if (dataStart != null)
                {
                    // Stays true until the first module that actually writes rows. Only that
                    // module fills the time column.
                    bool bFirst = true;

                    // Tags are replaced only on the "Data" sheet, and before the leftover tags are
                    // cleared, so that known tags get values and unknown ones end up blank.
                    lock (_dictTags)
                    {
                        foreach (string key in _dictTags.Keys)
                        {
                            // Each key is searched case-sensitively as part of a cell's text, so
                            // one tag can be replaced in several cells.
                            ReplaceTag(workbook.Worksheets["Data"], key, _dictTags[key]);
                        }
                    }
                    // Runs after the replacement, so only tags that had no entry in _dictTags are
                    // still present to be blanked.
                    ClearRemainingTags(workbook);

                    if (ExportForPDF)
                    {
                        // For PDF no data is written, and the header block around [DataStart] is
                        // cleared from one row above the start to the start row, over six columns.
                        worksheet.Cells[dataStart.Row - 2, dataStart.Column - 1, dataStart.Row, dataStart.Column + 4].Clear();
                    }
                    else
                    {
                        // Modules are handled in list order. That order decides which module
                        // writes the time column and which one wins when two modules share a side.
                        foreach (RunModuleInfo module in _moduleInfoList)
                        {
                            if (module.exportData)
                            {
                                // A module is written only if its side's checkbox is set. A scale
                                // other than Left, Right or BARO leaves this false, so that module
                                // is skipped.
                                bool bChecked = false;
                                if ((module.scale == DownloadChassisRunsForm.ExportScale.Left) && _leftChecked == true)
                                {
                                    bChecked = true;
                                }
                                else if ((module.scale == DownloadChassisRunsForm.ExportScale.Right) && _rightChecked == true)
                                {
                                    bChecked = true;
                                }
                                else if ((module.scale == DownloadChassisRunsForm.ExportScale.BARO) && _baroChecked == true)
                                {
                                    bChecked = true;
                                }

                                // Each module starts writing again from the first data row of the
                                // "Data" sheet, because every module fills its own column in the
                                // same rows.
                                int rowIndex = dataStart.Row;
                                int rowWorksheetBase = rowIndex;
                                // Repeats the outer exportData test, so only the checkbox state
                                // actually decides here.
                                if (bChecked == true && module.exportData)
                                {
                                    // Restarts at zero for every module, so each module's rows
                                    // line up with the same times that the first module wrote.
                                    TimeSpan currentTime = new TimeSpan();

                                    // The longest module decides the sample count, since modules
                                    // may hold different numbers of samples.
                                    sampleCount = Math.Max(sampleCount, module.samples.Count);

                                    // The precision comes from the chassis for this module and its
                                    // target unit. It sets both the number format and the rounding
                                    // of non-raw values.
                                    int precision = _chassis.RunModulePrecision(_runNumber, module.iModuleNumber, module.toUnit);
                                    string numberFormat = "0";

                                    // The boolean test uses the source unit, not the converted
                                    // one.
                                    if (module.fromUnit.Value == Common.Unit.Units.Boolean)
                                    {
                                        // Booleans show "Open" for 1 and "Closed" for 0, and other
                                        // numbers show nothing, through a conditional number
                                        // format.
                                        numberFormat = "[=1] \"Open\";\"\";\"Closed\";\"\"";
                                    }
                                    else if (precision > 0)
                                    {
                                        // The format gets one zero per decimal place, so a
                                        // precision of 2 gives "0.00".
                                        numberFormat += ".";
                                        for (int i = 0; i < precision; i++)
                                            numberFormat += "0";
                                    }

                                    // Each sample fills one row. Row k of a module sits beside row
                                    // k of every other module.
                                    for (int k = 0; k < module.samples.Count; k++)
                                    {
                                        // Only the first exported module writes the time column,
                                        // so later modules do not overwrite it.
                                        if (bFirst == true)
                                        {
                                            switch (base._dataTimeFormat.Format)
                                            {
                                                // Writes elapsed seconds rounded to one decimal.
                                                // With a 500 ms interval, the fourth row holds 1.5.
                                                case DataTimeFormat.DataFormat.ElapsedRunTimeMilliseconds:
                                                    worksheet.Cells[rowIndex, dataStart.Column].NumberFormat = "#,##0.0";
                                                    worksheet.Cells[rowIndex, dataStart.Column].Value = Math.Round(currentTime.TotalSeconds, 1);
                                                    break;

                                                // Elapsed minutes to three decimals, so 90 seconds
                                                // of elapsed time is written as 1.5.
                                                case DataTimeFormat.DataFormat.ElapsedRunTimeMin:
                                                    worksheet.Cells[rowIndex, dataStart.Column].NumberFormat = "#,##0.000";
                                                    worksheet.Cells[rowIndex, dataStart.Column].Value = Math.Round(currentTime.TotalMinutes, 3);
                                                    break;

                                                // Elapsed hours to five decimals, so 18 seconds
                                                // gives 0.005.
                                                case DataTimeFormat.DataFormat.ElapsedRunTimeHour:
                                                    worksheet.Cells[rowIndex, dataStart.Column].NumberFormat = "#,##0.00000";
                                                    worksheet.Cells[rowIndex, dataStart.Column].Value = Math.Round(currentTime.TotalHours, 5);
                                                    break;

                                                case DataTimeFormat.DataFormat.ElapsedRunTimeDayHourMinuteSecond:
                                                    worksheet.Cells[rowIndex, dataStart.Column].NumberFormat = "[hh]:mm:ss.0";
                                                    // Excel times are days, and [hh] keeps counting hours
                                                    // past a day.
                                                    worksheet.Cells[rowIndex, dataStart.Column].Value = currentTime.TotalDays;
                                                    break;

                                                // Absolute timestamps, found by adding the elapsed
                                                // time to the graph start, shown month first.
                                                case DataTimeFormat.DataFormat.DateTimeMonthDay:
                                                    worksheet.Cells[rowIndex, dataStart.Column].NumberFormat = "mm-dd-yy h:mm:ss";
                                                    worksheet.Cells[rowIndex, dataStart.Column].Value = StartGraph + currentTime;
                                                    break;

                                                // Same timestamp as the month-first case, but shown
                                                // with the day first.
                                                case DataTimeFormat.DataFormat.DateTimeDayMonth:
                                                    worksheet.Cells[rowIndex, dataStart.Column].NumberFormat = "dd-mm-yy h:mm:ss";
                                                    worksheet.Cells[rowIndex, dataStart.Column].Value = StartGraph + currentTime;
                                                    break;
                                            }
                                            // General alignment and the [DataStart] cell's column
                                            // width are applied to every time cell, so the column
                                            // matches the template layout.
                                            worksheet.Cells[rowIndex, dataStart.Column].HorizontalAlignment = SpreadsheetGear.HAlign.General;
                                            worksheet.Cells[rowIndex, dataStart.Column].ColumnWidth = dataStart.ColumnWidth;
                                        }

                                        // Time is advanced after the row is written, so the first
                                        // row always shows zero elapsed time.
                                        currentTime += sampleInterval;

                                        // The stored sample is a float in the module's source
                                        // unit.
                                        float value = module.samples[k];
                                        // Converted to the export unit before any rounding is
                                        // done.
                                        double resultValue = Common.Unit.Convert(value, module.fromUnit, module.toUnit);

                                        // Offset of the value column from the time column: Left is
                                        // +1, Right +2, BARO +3.
                                        int scale = -1;
                                        // Only the three sides can reach this switch, because
                                        // bChecked requires one of them, so the -1 start value is
                                        // never used as an offset.
                                        switch (module.scale)
                                        {
                                            case DownloadChassisRunsForm.ExportScale.Left:
                                                scale = 1;
                                                break;
                                            case DownloadChassisRunsForm.ExportScale.Right:
                                                scale = 2;
                                                break;
                                            case DownloadChassisRunsForm.ExportScale.BARO:
                                                scale = 3;
                                                break;
                                        }

										// The sample number is 1-based and goes in the column left
										// of the time column.
										worksheet.Cells[rowIndex, dataStart.Column - 1].Value = (k + 1);
										// Raw modules are cast back to float instead of being
										// rounded to the module precision.
										if (module.bRaw)
										{
											float fResultValue = (float)resultValue;
											worksheet.Cells[rowIndex, dataStart.Column + scale].Value = fResultValue;
										}
										else
										{
											// Non-raw values are rounded to the module precision,
											// and raw values are stored at float precision.
											resultValue = Math.Round(resultValue, precision);
											worksheet.Cells[rowIndex, dataStart.Column + scale].Value = resultValue;
										}
                                        // The format chosen above is set on every value cell, so
                                        // booleans show Open or Closed and other values show the
                                        // fixed number of decimals.
                                        worksheet.Cells[rowIndex, dataStart.Column + scale].NumberFormat = numberFormat;
                                        worksheet.Cells[rowIndex, dataStart.Column + scale].HorizontalAlignment = SpreadsheetGear.HAlign.General;
                                        worksheet.Cells[rowIndex, dataStart.Column + scale].ColumnWidth = dataStart.ColumnWidth;

                                        // Each sheet holds at most 32000 data rows. After that the
                                        // output moves on to "Data2", "Data3" and so on, which are
                                        // created after the current sheet when absent, and the
                                        // template header row is copied to the top of the new
                                        // sheet.
                                        if (rowIndex - rowWorksheetBase == 31999)
                                        {
                                            // The first switch happens after the 32000th row of
                                            // "Data". On an overflow sheet the header goes in row
                                            // 0 and data in rows 1 to 31999, so the next switch
                                            // comes after 31999 rows.
                                            bLimited = true;
                                            tabIndex++;
                                            SpreadsheetGear.IWorksheet worksheetBase = worksheet;
                                            // A later module finds the overflow sheet an earlier
                                            // module created and writes into its own column there.
                                            worksheet = workbook.Worksheets["Data" + tabIndex];
                                            if (worksheet == null)
                                            {
                                                // Each new overflow sheet goes right after the sheet
                                                // that just filled, so "Data3" follows "Data2".
                                                worksheet = workbook.Worksheets.AddAfter(worksheetBase);
                                                worksheet.Name = "Data" + tabIndex;
                                            }
                                            rowWorksheetBase = 0;
                                            rowIndex = 0;
                                            // Copies the header row, the one above [DataStart],
                                            // across five columns from the sample-number column to
                                            // the third value column. It lands in row 0 of the new
                                            // sheet at the same column offset.
                                            worksheetTemplate.Cells[dataStart.Row - 1, dataStart.Column - 1, dataStart.Row - 1, dataStart.Column + 3].Copy(worksheet.Cells[rowIndex, dataStart.Column - 1]);
                                        }
                                        // Incremented after any sheet switch, so an overflow
                                        // sheet's first sample lands in row 1, below the copied
                                        // header.
                                        rowIndex++;
                                    }
                                    // Set only after a module has written its rows, so a skipped
                                    // module never blocks the time column.
                                    bFirst = false;
                                }
                                // The sheet and row are reset so the next module starts again on
                                // the "Data" sheet.
                                worksheet = workbook.Worksheets["Data"];
                                // Goes with the sheet reset, so the overflow sheet names count up
                                // from "Data2" again for the next module.
                                tabIndex = 1;
                                rowIndex = dataStart.Row;
                            }
                        }

                    }

                    // Report sheet work runs for both export modes and needs the data placement
                    // above to be finished.
                    SpreadsheetGear.IWorksheet worksheetReport = workbook.Worksheets["Report"];
                    // Finds the note box by its shape name. Either branch ends the loop at the
                    // first match, so deleting it does not disturb the indexing.
                    for (int i = 0; i < worksheetReport.Shapes.Count; i++)
                    {
                        SpreadsheetGear.Shapes.IShape shape = worksheetReport.Shapes[i];
                        // The template note box is kept with a warning only when the data
                        // overflowed onto extra sheets in a normal export. Otherwise it is
                        // deleted.
                        if (shape.Name == "TextBox 2")
                        {
                            if (ExportForPDF == false)
                            {
                                if (bLimited == true)
                                {
                                    // Warning kept because the chart ranges below cover only the
                                    // "Data" sheet.
                                    shape.TextFrame.Characters.Text = "Chart contains only points from sheet 'Data'";
                                    break;
                                }
                            }
                            shape.Delete();
                            break;
                        }
                    }

                    // Only the first shape that holds a chart is processed, because the break at
                    // the end of the branch stops the loop.
                    for (int i = 0; i < worksheetReport.Shapes.Count; i++)
                    {
                        SpreadsheetGear.Shapes.IShape shape = worksheetReport.Shapes[i];
                        if (shape.HasChart == true)
                        {
                            if (ExportForPDF == true)
                            {
                                // get a bitmap from the GraphControl ZedGraph
                                System.Drawing.Image bmp = _zedGraph.GetImage();

                                // The border is removed while the image is taken and restored
                                // after the picture is placed.
                                System.Windows.Forms.BorderStyle bs = _zedGraph.BorderStyle;
                                _zedGraph.BorderStyle = System.Windows.Forms.BorderStyle.None;

                                // Starts from the bitmap's own size, which is kept unchanged when
                                // it already fits inside the shape.
                                double height = bmp.Height;
                                double width = bmp.Width;

                                // The image is scaled down to fit the chart shape and keeps its
                                // aspect ratio. For example, an 800x400 image in a 400x300 shape
                                // becomes 400x200.
                                if (!(bmp.Height <= shape.Height && bmp.Width <= shape.Width))
                                {

                                    // Both sides too large: the image is fitted to the width
                                    // first, then to the height if it is still too tall. An
                                    // 800x800 image in a 400x300 shape first becomes 400x400, then
                                    // 300x300.
                                    if (bmp.Height > shape.Height && bmp.Width > shape.Width)
                                    {
                                        double ratioBmp = (double)bmp.Width / bmp.Height;
                                        width = shape.Width;
                                        height = shape.Width / ratioBmp;
                                        if (height > shape.Height)
                                        {
                                            height = shape.Height;
                                            width = (ratioBmp) * (shape.Height);
                                        }
                                    }
                                    else if (bmp.Width > shape.Width)
                                    {
                                        double ratioBmp = (double)bmp.Width / bmp.Height;
                                        width = shape.Width;
                                        height = shape.Width / ratioBmp;
                                    }
                                    else
                                    {
                                        // Only the height is too large: the image is fitted to the
                                        // height. A 300x600 image in a 400x300 shape becomes
                                        // 150x300.
                                        double ratioBmp = (double)bmp.Width / bmp.Height;
                                        height = shape.Height;
                                        width = ratioBmp * shape.Height;
                                    }
                                }

                                // resize it to shape
                                System.Drawing.Image bitmap = null;
                                try
                                {
                                    // The picture is rendered at four times the placed size, minus
                                    // a small height margin, for sharper output.
                                    bitmap = GetImage(width * 4, height * 4 - 10);
                                }
                                catch 
                                {
                                    
                                }

                                // save bitmap to memory
                                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                                // Encoded as BMP into memory, because AddPicture takes the image
                                // as a byte array.
                                bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);

                                // Placed at the chart's top-left corner at the fitted size, so the
                                // four-times render is shown shrunk into that area.
                                SpreadsheetGear.Shapes.IShape shapeImage = worksheetReport.Shapes.AddPicture(ms.ToArray(), shape.Left, shape.Top, width, height);
                                // Writing a blank into the cell under the picture's corner makes
                                // the used range reach that far, so the whole picture falls inside
                                // the sheet area.
                                shapeImage.BottomRightCell.Value = " ";

                                // delete chart
                                shape.Delete();

                                _zedGraph.BorderStyle = bs;
                            }
                            else
                            {
                                // The template chart is expected to have series 0 on the left axis
                                // and series 1 on the right. BARO modules are not charted.
                                SpreadsheetGear.Charts.IChart chartShape = shape.Chart;

                                // Ensures the chart title is set once, at the first exported
                                // module. If no module is exported, the template title is left
                                // untouched.
                                bool bFirstModule = true;
                                // Records that the right-side module is boolean, so its fixed axis
                                // scale can be copied to the primary axis when the left side is
                                // unused.
                                bool bReverseScale = false;
                                foreach (RunModuleInfo module in _moduleInfoList)
                                {
                                    if (module.exportData)
                                    {
                                        if (bFirstModule == true)
                                        {
                                            if (chartShape.ChartTitle != null)
                                            {
                                                chartShape.ChartTitle.Text = ChartTitle;
                                            }
                                            bFirstModule = false;
                                        }

                                        SpreadsheetGear.Charts.ISeries series = null;
                                        int scale = 1;
                                        switch (module.scale)
                                        {
                                            case DownloadChassisRunsForm.ExportScale.Left:
                                                // Every Left module rebinds this same series, so
                                                // when several modules share a side, the last one in
                                                // the list decides its ranges.
                                                series = chartShape.SeriesCollection[0];
                                                series.AxisGroup = SpreadsheetGear.Charts.AxisGroup.Primary;
                                                scale = 1;
                                                break;
                                            case DownloadChassisRunsForm.ExportScale.Right:
                                                series = chartShape.SeriesCollection[1];
                                                series.AxisGroup = SpreadsheetGear.Charts.AxisGroup.Secondary;
                                                scale = 2;
                                                break;
                                            // BARO modules and any other scale get no series.
                                            default:
                                                series = null;
                                                break;
                                        }

                                        if (series != null)
                                        {
                                            // The export unit's name becomes the series name and,
                                            // below, the axis title.
                                            series.Name = module.toUnit.ToString();
                                            // The chart range covers at most 32000 rows of the
                                            // "Data" sheet only, because overflow sheets are not
                                            // plotted.
                                            series.XValues = worksheetTemplate.Cells[dataStart.Row, dataStart.Column, (Math.Min(dataStart.Row + 31999, dataStart.Row + _chassis.RunSamples(_runNumber, module.iModuleNumber).Count)), dataStart.Column];
                                            series.Values = worksheetTemplate.Cells[dataStart.Row, dataStart.Column + scale, Math.Min(dataStart.Row + 31999, dataStart.Row + _chassis.RunSamples(_runNumber, module.iModuleNumber).Count), dataStart.Column + scale];
                                            int precision = _chassis.RunModulePrecision(_runNumber, module.iModuleNumber, module.toUnit);
                                            
                                            if( module.scale == DownloadChassisRunsForm.ExportScale.Left)
                                            {
                                                // Left modules use the primary value axis.
                                                SpreadsheetGear.Charts.IAxis leftAxis = chartShape.Axes[SpreadsheetGear.Charts.AxisType.Value, SpreadsheetGear.Charts.AxisGroup.Primary];

                                                series.Format.Line.ForeColor.RGB = (SpreadsheetGear.Drawing.Color)_leftColor;
                                                series.MarkerStyle = SpreadsheetGear.Charts.MarkerStyle.None;

                                                // Sensor type comes from the chassis, not from the
                                                // unit used earlier for the number format.
                                                if( _chassis.RunModuleType(_runNumber, module.iModuleNumber) == Chassis.ChassissytaZo.SensorType.BOOL )
                                                {
                                                    leftAxis.MaximumScaleIsAuto = false;
                                                    leftAxis.MinimumScaleIsAuto = false;
                                                    // A boolean axis is fixed from -1 to 1.9 with a step
                                                    // of 1, so the 0 and 1 levels sit clearly inside the
                                                    // plot.
                                                    leftAxis.MaximumScale = 1.9;
                                                    leftAxis.MinimumScale = -1.0;
                                                    leftAxis.MajorUnitIsAuto = false;
                                                    leftAxis.MinorUnitIsAuto = false;
                                                    leftAxis.MajorUnit = 1.0;
                                                    leftAxis.MinorUnit = 1.0;
                                                }
                                                

                                                // The left axis title is written unconditionally,
                                                // unlike the right one, so the template's primary
                                                // axis is expected to have a title.
                                                leftAxis.AxisTitle.Font.Color = (SpreadsheetGear.Drawing.Color)_leftColor;
                                                leftAxis.AxisTitle.Text = series.Name;
                                                leftAxis.HasMajorGridlines = true;
                                            }
                                            else if (module.scale == DownloadChassisRunsForm.ExportScale.Right)
                                            {
                                                SpreadsheetGear.Charts.IAxis rightAxis = chartShape.Axes[SpreadsheetGear.Charts.AxisType.Value, SpreadsheetGear.Charts.AxisGroup.Secondary];

                                                series.Format.Line.ForeColor.RGB = (SpreadsheetGear.Drawing.Color)_rightColor;
                                                series.MarkerStyle = SpreadsheetGear.Charts.MarkerStyle.None;

                                                if (_chassis.RunModuleType(_runNumber, module.iModuleNumber) == Chassis.ChassissytaZo.SensorType.BOOL)
                                                {
                                                    // Set together with the fixed scale, so the fix-up
                                                    // below knows there is a boolean scale worth
                                                    // copying.
                                                    bReverseScale = true;
                                                    rightAxis.MaximumScaleIsAuto = false;
                                                    rightAxis.MinimumScaleIsAuto = false;
                                                    rightAxis.MaximumScale = 1.9;
                                                    rightAxis.MinimumScale = -1.0;
                                                    rightAxis.MajorUnitIsAuto = false;
                                                    rightAxis.MinorUnitIsAuto = false;
                                                    rightAxis.MajorUnit = 1.0;
                                                    rightAxis.MinorUnit = 1.0;
                                                }

                                                // The secondary axis title is changed only when the
                                                // template gives that axis a title.
                                                if (rightAxis.HasTitle == true)
                                                {
                                                    rightAxis.AxisTitle.Font.Color = (SpreadsheetGear.Drawing.Color)_rightColor;
                                                    rightAxis.AxisTitle.Text = series.Name;
                                                }
                                            }
                                        }
                                    }
                                }

                                // The category axis carries the time values, so its tick labels
                                // follow the chosen time format.
                                SpreadsheetGear.Charts.IAxis catsAxis = chartShape.Axes[SpreadsheetGear.Charts.AxisType.Category];

                                if (catsAxis != null && catsAxis.HasTitle == true)
                                {
                                    catsAxis.AxisTitle.Text = XAxisTitle;
                                }
                                // These formats follow the time column formats, but some of them
                                // show a different number of decimals.
                                switch (base._dataTimeFormat.Format)
                                {
                                    case DataTimeFormat.DataFormat.DateTimeDayMonth:
                                        catsAxis.TickLabels.NumberFormat = "dd-mm-yy hh:mm:ss";
                                        break;
                                    case DataTimeFormat.DataFormat.DateTimeMonthDay:
                                        catsAxis.TickLabels.NumberFormat = "mm-dd-yy hh:mm:ss";
                                        break;
                                    case DataTimeFormat.DataFormat.ElapsedRunTimeMilliseconds:
                                        catsAxis.TickLabels.NumberFormat = "###,###,##0.0";
                                        break;
                                    case DataTimeFormat.DataFormat.ElapsedRunTimeMin:
                                        catsAxis.TickLabels.NumberFormat = "###,##0.00";
                                        break;
                                    case DataTimeFormat.DataFormat.ElapsedRunTimeHour:
                                        catsAxis.TickLabels.NumberFormat = "###,##0.0";
                                        break;
                                    case DataTimeFormat.DataFormat.ElapsedRunTimeDayHourMinuteSecond:
                                        catsAxis.TickLabels.NumberFormat = "[hh]:mm:ss;@";
                                        break;
                                }

                                // When the left side is unused, series 0 is deleted and the right
                                // series moves into slot 0, taking the primary axis. The right
                                // axis name and colour are copied to it, and the boolean scale is
                                // copied when it was set.
                                if (_leftChecked == false)
                                {
                                    if (bReverseScale == true)
                                    {
                                        // Any error while copying the scale is ignored, so the
                                        // series swap below still runs.
                                        try
                                        {
                                            chartShape.Axes[SpreadsheetGear.Charts.AxisType.Value, SpreadsheetGear.Charts.AxisGroup.Primary].MaximumScaleIsAuto = chartShape.Axes[SpreadsheetGear.Charts.AxisType.Value, SpreadsheetGear.Charts.AxisGroup.Secondary].MaximumScaleIsAuto;
                                            chartShape.Axes[SpreadsheetGear.Charts.AxisType.Value, SpreadsheetGear.Charts.AxisGroup.Primary].MinimumScaleIsAuto = chartShape.Axes[SpreadsheetGear.Charts.AxisType.Value, SpreadsheetGear.Charts.AxisGroup.Secondary].MinimumScaleIsAuto;
                                            chartShape.Axes[SpreadsheetGear.Charts.AxisType.Value, SpreadsheetGear.Charts.AxisGroup.Primary].MaximumScale = chartShape.Axes[SpreadsheetGear.Charts.AxisType.Value, SpreadsheetGear.Charts.AxisGroup.Secondary].MaximumScale;
                                            chartShape.Axes[SpreadsheetGear.Charts.AxisType.Value, SpreadsheetGear.Charts.AxisGroup.Primary].MinimumScale = chartShape.Axes[SpreadsheetGear.Charts.AxisType.Value, SpreadsheetGear.Charts.AxisGroup.Secondary].MinimumScale;
                                            chartShape.Axes[SpreadsheetGear.Charts.AxisType.Value, SpreadsheetGear.Charts.AxisGroup.Primary].MajorUnitIsAuto = chartShape.Axes[SpreadsheetGear.Charts.AxisType.Value, SpreadsheetGear.Charts.AxisGroup.Secondary].MajorUnitIsAuto;
                                            chartShape.Axes[SpreadsheetGear.Charts.AxisType.Value, SpreadsheetGear.Charts.AxisGroup.Primary].MinorUnitIsAuto = chartShape.Axes[SpreadsheetGear.Charts.AxisType.Value, SpreadsheetGear.Charts.AxisGroup.Secondary].MinorUnitIsAuto;
                                            chartShape.Axes[SpreadsheetGear.Charts.AxisType.Value, SpreadsheetGear.Charts.AxisGroup.Primary].MajorUnit = chartShape.Axes[SpreadsheetGear.Charts.AxisType.Value, SpreadsheetGear.Charts.AxisGroup.Secondary].MajorUnit;
                                            chartShape.Axes[SpreadsheetGear.Charts.AxisType.Value, SpreadsheetGear.Charts.AxisGroup.Primary].MinorUnit = chartShape.Axes[SpreadsheetGear.Charts.AxisType.Value, SpreadsheetGear.Charts.AxisGroup.Secondary].MinorUnit;
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    // The name is read first, because deleting series 0 moves the
                                    // right series into index 0.
                                    string strSecondAxisName = chartShape.SeriesCollection[1].Name;
                                    // After this delete, index 0 refers to what was the right
                                    // series.
                                    chartShape.SeriesCollection[0].Delete();
                                    chartShape.SeriesCollection[0].Name = strSecondAxisName;
                                    chartShape.Axes[SpreadsheetGear.Charts.AxisType.Value, SpreadsheetGear.Charts.AxisGroup.Primary].AxisTitle.Text = strSecondAxisName;
                                    chartShape.Axes[SpreadsheetGear.Charts.AxisType.Value, SpreadsheetGear.Charts.AxisGroup.Primary].AxisTitle.Font.Color = (SpreadsheetGear.Drawing.Color)_rightColor;

                                    // The category axis crosses at the maximum so the single value
                                    // axis is drawn on the right side.
                                    catsAxis.Crosses = SpreadsheetGear.Charts.AxisCrosses.Maximum;
                                }
                                // A right series is removed whenever its side is unchecked,
                                // whatever the left side's state.
                                if (_rightChecked == false)
                                {
                                    // With the left series already deleted, the right one is in
                                    // slot 0.
                                    chartShape.SeriesCollection[_leftChecked ? 1 : 0].Delete();
                                }
                            }
                            // Stops after the first chart shape, so any later charts in the
                            // template keep their template state.
                            break;
                        }
                    }
                    // Selecting Report and activating A1 makes the saved file open on the report
                    // sheet at its top.
                    worksheetReport.Select();
                    worksheetReport.Cells["A1"].Activate();
                    // The file is saved in the legacy Excel 97-2003 format, whose 65536-row sheet
                    // limit stays above the 32000-row split.
                    workbook.SaveAs(base.DestinationFullPath, SpreadsheetGear.FileFormat.Excel8);

                    // The file is launched only after SaveAs has finished, so the program opens
                    // the file as saved.
                    if (_launch == true)
                    {

                        // Process.Start can return null when the document is handed to an instance
                        // that is already running. In that case a running Excel or a window titled
                        // with the file name is looked up instead.
                        Process p = Process.Start(new ProcessStartInfo(DestinationFullPath) { WindowStyle = ProcessWindowStyle.Normal });

                        if (p == null) 
                        {
                            // Process.Start returned null, locate process manually
                            String filename = System.IO.Path.GetFileName(DestinationFullPath);
                            // Every running process is scanned in turn until the first match.
                            Process[] processes = Process.GetProcesses();

                            // The first process named EXCEL, or whose main window title contains
                            // the file name, is taken, even if it is an unrelated instance.
                            foreach (Process proc in processes) 
                            {
                                // attempt to work out process id
                                if (proc.ProcessName == "EXCEL" || proc.MainWindowTitle.Contains(filename)) 
                                {
                                    p = proc;
                                    break;
                                };
                            }
                        }

                        // The export dialog is hidden before waiting, so it does not sit in front
                        // of the opened file.
                        _parentform.HideExportDialogHelper();

                        // Waits up to 5000 ms for the process to become idle. The window is
                        // brought forward only if that wait succeeds.
                        if (p.WaitForInputIdle(5000) == true)
                        {
                            Common.Win32.SetForegroundWindow(p.MainWindowHandle);
                        }
                    }
                }
            }
            catch (System.IO.IOException e)
            {
                // File errors, such as the target file being open elsewhere, are shown to the
                // user. All other errors are only traced.
                CrystalMessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error, _parentSize);
            }
            catch (System.Exception err)
            {
                // Any other failure, including a missing sheet or shape, ends the export silently
                // apart from this trace entry.
                Trace.TraceError(err.Message);
            }
        }

        /// <summary>
        /// Only the "Data" sheet is searched. The whole cell is blanked, not just the tag, so any
        /// text around a leftover tag is lost too.
        /// </summary>
        private void ClearRemainingTags(SpreadsheetGear.IWorkbook workbook)
        {
            ClearCellsStartingWith(workbook.Worksheets["Data"], "[LowerModule");
            ClearCellsStartingWith(workbook.Worksheets["Data"], "[UpperModule");
            ClearCellsStartingWith(workbook.Worksheets["Data"], "[LeftScale");
            ClearCellsStartingWith(workbook.Worksheets["Data"], "[RightScale");
            ClearCellsStartingWith(workbook.Worksheets["Data"], "[BARO");

         }

        /// <summary>
        /// Blanks every cell whose text contains the search string, searching again after the last
        /// hit until no match is left.
        /// </summary>
        private void ClearCellsStartingWith(SpreadsheetGear.IWorksheet iWorksheet, string strSearch)
        {
            // The last blanked cell is handed to Find so that each search resumes after it.
            SpreadsheetGear.IRange oLast = null;
            SpreadsheetGear.IRange oRange = null;

            do
            {
                // The search covers rows 0 to 65535 and columns 0 to 1024, matches part of a
                // cell's value, and ignores case.
                oRange = iWorksheet.Cells[0, 0, 65535, 1024].Find(strSearch, oLast, SpreadsheetGear.FindLookIn.Values, SpreadsheetGear.LookAt.Part, SpreadsheetGear.SearchOrder.ByRows, SpreadsheetGear.SearchDirection.Next, false);

                if (oRange != null)
                {
                    // A blanked cell no longer matches, so the loop ends once Find returns null.
                    oRange.Value = string.Empty;
                    oLast = oRange;
                }

            } while (oRange != null);
        }

        /// <summary>
        /// String tag data replaces only the tag text inside the cell. Other values replace the
        /// whole cell and apply the tag's number format.
        /// </summary>
        private void ReplaceTag(SpreadsheetGear.IWorksheet sheet, string tagSearch, TagData tagData)
        {
            // Each search resumes after the last replaced cell. The loop ends when Find returns
            // null.
            SpreadsheetGear.IRange lastRange = null;
            SpreadsheetGear.IRange oRange = null;

            do
            {
                // Unlike the clearing search, this one matches case, so a tag only matches its
                // exact spelling.
                oRange = sheet.Cells[0, 0, 65535, 1024].Find(tagSearch, lastRange, SpreadsheetGear.FindLookIn.Values, SpreadsheetGear.LookAt.Part, SpreadsheetGear.SearchOrder.ByRows, SpreadsheetGear.SearchDirection.Next, true);

                if (oRange != null)
                {
                    if (tagData.Value is string)
                    {
                        // Replaces every copy of the tag in the cell's shown text. A cell reading
                        // "Unit: [LeftScale]" with the value "kPa" becomes "Unit: kPa".
                        oRange.Value = oRange.Text.Replace(tagSearch, tagData.Value.ToString());
                    }
                    else 
                    {
                        // Non-string values overwrite the whole cell, so any text around the tag
                        // is dropped and the tag's number format is applied.
                        oRange.Value = tagData.Value;
                        oRange.NumberFormat = tagData.NumberFormat;
                    }
                }

                lastRange = oRange;

            } while (oRange != null);
        }
        #endregion
        #endregion
    }
}
