// Stand-in for SpreadsheetGear's IShapes and IShape (commercial): the drawing objects of a sheet,
// NPOI's HSSFPatriarch shapes, placed in points from the sheet's top left corner.
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using IChart = SpreadsheetGear.Charts.IChart;

namespace SpreadsheetGear.Shapes
{
    public interface IShapes
    {
        int Count { get; }

        IShape this[int index] { get; }

        /// <summary>
        /// Places a picture (any format System.Drawing reads) at left, top with that size.
        /// </summary>
        IShape AddPicture(byte[] imageBytes, double left, double top, double width, double height);
    }

    public interface IShape
    {
        string Name { get; }

        ITextFrame TextFrame { get; }

        void Delete();

        /// <summary>
        /// NPOI opens no chart of an .xls, so no shape is one: a template's chart is kept as it was.
        /// </summary>
        bool HasChart { get; }

        IChart Chart { get; }

        double Left { get; }

        double Top { get; }

        double Width { get; }

        double Height { get; }

        IRange BottomRightCell { get; }
    }

    public interface ITextFrame
    {
        ICharacters Characters { get; }
    }

    public interface ICharacters
    {
        string Text { set; }
    }

    internal sealed class ShapeList : IShapes
    {
        private readonly Worksheet _worksheet;

        public ShapeList(Worksheet worksheet)
        {
            _worksheet = worksheet;
        }

        private IList<HSSFShape> All
        {
            get
            {
                HSSFPatriarch patriarch = (HSSFPatriarch)_worksheet.Sheet.DrawingPatriarch;
                return patriarch == null ? new List<HSSFShape>() : patriarch.Children;
            }
        }

        public int Count
        {
            get { return All.Count; }
        }

        public IShape this[int index]
        {
            get { return new Shape(_worksheet, All[index]); }
        }

        public IShape AddPicture(byte[] imageBytes, double left, double top, double width, double height)
        {
            MemoryStream png = new MemoryStream();
            using (System.Drawing.Image image = System.Drawing.Image.FromStream(new MemoryStream(imageBytes)))
                image.Save(png, ImageFormat.Png);
            int column1, dx1, row1, dy1, column2, dx2, row2, dy2;
            Place.ColumnAt(_worksheet.Sheet, left, out column1, out dx1);
            Place.ColumnAt(_worksheet.Sheet, left + width, out column2, out dx2);
            Place.RowAt(_worksheet.Sheet, top, out row1, out dy1);
            Place.RowAt(_worksheet.Sheet, top + height, out row2, out dy2);
            HSSFPatriarch patriarch = (HSSFPatriarch)(_worksheet.Sheet.DrawingPatriarch ?? _worksheet.Sheet.CreateDrawingPatriarch());
            HSSFClientAnchor anchor = new HSSFClientAnchor(dx1, dy1, dx2, dy2, column1, row1, column2, row2);
            int picture = _worksheet.Owner.Book.AddPicture(png.ToArray(), PictureType.PNG);
            return new Shape(_worksheet, (HSSFShape)patriarch.CreatePicture(anchor, picture));
        }
    }

    internal sealed class Shape : IShape, ITextFrame, ICharacters
    {
        private readonly Worksheet _worksheet;
        private readonly HSSFShape _shape;

        public Shape(Worksheet worksheet, HSSFShape shape)
        {
            _worksheet = worksheet;
            _shape = shape;
        }

        private HSSFClientAnchor Anchor
        {
            get { return (HSSFClientAnchor)_shape.Anchor; }
        }

        public string Name
        {
            get { return _shape.ShapeName; }
        }

        public ITextFrame TextFrame
        {
            get { return this; }
        }

        public ICharacters Characters
        {
            get { return this; }
        }

        public string Text
        {
            set { ((HSSFSimpleShape)_shape).String = new HSSFRichTextString(value); }
        }

        public void Delete()
        {
            ((HSSFPatriarch)_worksheet.Sheet.DrawingPatriarch).RemoveShape(_shape);
        }

        public bool HasChart
        {
            get { return false; }
        }

        /// <summary>
        /// This always throws, even for a shape that holds a chart, whereas SpreadsheetGear's
        /// IShape.Chart returns that shape's chart.
        /// </summary>
        public IChart Chart
        {
            get { throw new NotSupportedException("NPOI cannot edit the charts of an .xls workbook."); }
        }

        public double Left
        {
            get { return Place.X(_worksheet.Sheet, Anchor.Col1, Anchor.Dx1); }
        }

        public double Top
        {
            get { return Place.Y(_worksheet.Sheet, Anchor.Row1, Anchor.Dy1); }
        }

        public double Width
        {
            get { return Place.X(_worksheet.Sheet, Anchor.Col2, Anchor.Dx2) - Left; }
        }

        public double Height
        {
            get { return Place.Y(_worksheet.Sheet, Anchor.Row2, Anchor.Dy2) - Top; }
        }

        public IRange BottomRightCell
        {
            get { return _worksheet.Cells[Anchor.Row2, Anchor.Col2]; }
        }
    }

    /// <summary>
    /// Points from the sheet's corner and the cell anchors of .xls drawings: a column is split in
    /// 1024 parts, a row in 256.
    /// </summary>
    internal static class Place
    {
        public static double ColumnWidth(ISheet sheet, int column)
        {
            return sheet.GetColumnWidthInPixels(column) * 0.75;
        }

        public static double RowHeight(ISheet sheet, int row)
        {
            IRow cells = sheet.GetRow(row);
            return cells == null ? sheet.DefaultRowHeightInPoints : cells.HeightInPoints;
        }

        public static double X(ISheet sheet, int column, int dx)
        {
            double x = 0;
            for (int i = 0; i < column; i++)
                x += ColumnWidth(sheet, i);
            return x + ColumnWidth(sheet, column) * dx / 1024;
        }

        public static double Y(ISheet sheet, int row, int dy)
        {
            double y = 0;
            for (int i = 0; i < row; i++)
                y += RowHeight(sheet, i);
            return y + RowHeight(sheet, row) * dy / 256;
        }

        public static void ColumnAt(ISheet sheet, double x, out int column, out int dx)
        {
            column = 0;
            while (x >= ColumnWidth(sheet, column) && column < 255)
                x -= ColumnWidth(sheet, column++);
            dx = Math.Min(1023, (int)(x / ColumnWidth(sheet, column) * 1024));
        }

        public static void RowAt(ISheet sheet, double y, out int row, out int dy)
        {
            row = 0;
            while (y >= RowHeight(sheet, row) && row < 65535)
                y -= RowHeight(sheet, row++);
            dy = Math.Min(255, (int)(y / RowHeight(sheet, row) * 256));
        }
    }
}
