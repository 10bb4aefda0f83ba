// Stand-in for SpreadsheetGear's chart interfaces and SpreadsheetGear.Drawing.Color (commercial).
// NPOI cannot edit the charts of an .xls workbook, so no shape of the stand-in has a chart and
// these interfaces have no implementation; they hold what the data viewer's Excel export sets on
// a chart.
namespace SpreadsheetGear.Charts
{
    public enum AxisGroup
    {
        Primary,
        Secondary,
    }

    public enum AxisType
    {
        Category,
        Value,
    }

    public enum MarkerStyle
    {
        None,
    }

    public enum AxisCrosses
    {
        Maximum,
    }

    public interface IChart
    {
        IChartTitle ChartTitle { get; }

        ISeriesCollection SeriesCollection { get; }

        IAxes Axes { get; }
    }

    public interface IChartTitle
    {
        string Text { set; }
    }

    public interface ISeriesCollection
    {
        ISeries this[int index] { get; }
    }

    public interface ISeries
    {
        AxisGroup AxisGroup { set; }

        string Name { get; set; }

        IRange XValues { set; }

        IRange Values { set; }

        IChartFormat Format { get; }

        MarkerStyle MarkerStyle { set; }

        void Delete();
    }

    public interface IChartFormat
    {
        ILineFormat Line { get; }
    }

    public interface ILineFormat
    {
        IColorFormat ForeColor { get; }
    }

    public interface IColorFormat
    {
        Drawing.Color RGB { set; }
    }

    public interface IAxes
    {
        IAxis this[AxisType type, AxisGroup group] { get; }

        IAxis this[AxisType type] { get; }
    }

    public interface IAxis
    {
        bool MaximumScaleIsAuto { get; set; }

        bool MinimumScaleIsAuto { get; set; }

        double MaximumScale { get; set; }

        double MinimumScale { get; set; }

        bool MajorUnitIsAuto { get; set; }

        bool MinorUnitIsAuto { get; set; }

        double MajorUnit { get; set; }

        double MinorUnit { get; set; }

        IAxisTitle AxisTitle { get; }

        bool HasTitle { get; }

        bool HasMajorGridlines { set; }

        ITickLabels TickLabels { get; }

        AxisCrosses Crosses { set; }
    }

    public interface IAxisTitle
    {
        string Text { set; }

        IFont Font { get; }
    }

    public interface IFont
    {
        Drawing.Color Color { set; }
    }

    public interface ITickLabels
    {
        string NumberFormat { set; }
    }
}

namespace SpreadsheetGear.Drawing
{
    /// <summary>
    /// A colour as Excel stores it.
    /// </summary>
    public struct Color
    {
        private readonly int _argb;

        private Color(int argb)
        {
            _argb = argb;
        }

        public static explicit operator Color(System.Drawing.Color color)
        {
            return new Color(color.ToArgb());
        }
    }
}
