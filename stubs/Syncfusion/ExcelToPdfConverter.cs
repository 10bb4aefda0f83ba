// Stand-in for Syncfusion.ExcelToPdfConverter (commercial): draws each sheet of an .xls workbook, read
// with NPOI, on a PDFsharp page: the cells' shown text, grid lines and pictures, scaled to the page.
using System;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using PdfSharp.Drawing;
using PdfSharp.Fonts;

namespace Syncfusion.ExcelToPdfConverter
{
    /// <summary>
    /// Reads an .xls workbook once, at construction, and draws each visible sheet on its own page.
    /// Only cells with non-blank formatted text and the picture anchors decide the used area.
    /// Column widths and row heights are summed into edge offsets in points. The drawing is then
    /// shrunk, never enlarged, to fit inside a 36-point margin.
    /// </summary>
    public enum GridLinesDisplayStyle
    {
        Visible,
    }

    public enum LayoutOptions
    {
        FitSheetOnOnePage,
    }

    public class ExcelToPdfConverterSettings
    {
        public GridLinesDisplayStyle DisplayGridLines { get; set; }

        /// <summary>
        /// LayoutOptions is never read in this stub, so every sheet is fitted onto one page
        /// whatever it holds, whereas Syncfusion lays the sheet out by the chosen option.
        /// </summary>
        public LayoutOptions LayoutOptions { get; set; }
    }

    public class ExcelToPdfConverter
    {
        private const double Margin = 36;
        private readonly HSSFWorkbook _book;

        public ExcelToPdfConverter(string fileName)
        {
            using (FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                _book = new HSSFWorkbook(file);
        }

        /// <summary>
        /// One page for each visible sheet, the sheet's used cells and pictures fitted on it.
        /// </summary>
        public Pdf.PdfDocument Convert(ExcelToPdfConverterSettings settings)
        {
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new SystemFontResolver();
            PdfSharp.Pdf.PdfDocument document = new PdfSharp.Pdf.PdfDocument();
            DataFormatter formatter = new DataFormatter();
            for (int i = 0; i < _book.NumberOfSheets; i++)
            {
                if (_book.IsSheetHidden(i))
                    continue;
                ISheet sheet = _book.GetSheetAt(i);
                ICell[] cells = Enumerable.Range(sheet.FirstRowNum, Math.Max(0, sheet.LastRowNum - sheet.FirstRowNum + 1))
                    .Select(r => sheet.GetRow(r)).Where(r => r != null).SelectMany(r => r.Cells)
                    .Where(c => formatter.FormatCellValue(c).Trim().Length > 0).ToArray();
                HSSFPicture[] pictures = sheet.DrawingPatriarch == null ? new HSSFPicture[0] : ((HSSFPatriarch)sheet.DrawingPatriarch).Children.OfType<HSSFPicture>().ToArray();
                int rows = Math.Max(cells.Select(c => c.RowIndex + 1).DefaultIfEmpty(0).Max(), pictures.Select(p => p.ClientAnchor.Row2 + 1).DefaultIfEmpty(0).Max());
                int columns = Math.Max(cells.Select(c => c.ColumnIndex + 1).DefaultIfEmpty(0).Max(), pictures.Select(p => p.ClientAnchor.Col2 + 1).DefaultIfEmpty(0).Max());

                double[] x = new double[columns + 1];
                for (int c = 0; c < columns; c++)
                    x[c + 1] = x[c] + sheet.GetColumnWidthInPixels(c) * 0.75;
                double[] y = new double[rows + 1];
                for (int r = 0; r < rows; r++)
                    y[r + 1] = y[r] + (sheet.GetRow(r) == null ? sheet.DefaultRowHeightInPoints : sheet.GetRow(r).HeightInPoints);

                PdfSharp.Pdf.PdfPage page = document.AddPage();
                if (x[columns] > y[rows])
                    page.Orientation = PdfSharp.PageOrientation.Landscape;
                using (XGraphics graphics = XGraphics.FromPdfPage(page))
                {
                    double scale = Math.Min(1, Math.Min((page.Width.Point - 2 * Margin) / Math.Max(1, x[columns]), (page.Height.Point - 2 * Margin) / Math.Max(1, y[rows])));
                    graphics.TranslateTransform(Margin, Margin);
                    graphics.ScaleTransform(scale);
                    if (settings.DisplayGridLines == GridLinesDisplayStyle.Visible)
                    {
                        XPen grid = new XPen(XColors.LightGray, 0.5);
                        foreach (double at in x)
                            graphics.DrawLine(grid, at, 0, at, y[rows]);
                        foreach (double at in y)
                            graphics.DrawLine(grid, 0, at, x[columns], at);
                    }
                    foreach (ICell cell in cells)
                    {
                        IFont font = cell.CellStyle.GetFont(_book);
                        XFont shown = new XFont("Arial", font.FontHeightInPoints, font.IsBold ? XFontStyleEx.Bold : XFontStyleEx.Regular);
                        XRect box = new XRect(x[cell.ColumnIndex] + 2, y[cell.RowIndex], x[cell.ColumnIndex + 1] - x[cell.ColumnIndex] - 4, y[cell.RowIndex + 1] - y[cell.RowIndex]);
                        bool number = cell.CellType == CellType.Numeric;
                        graphics.DrawString(formatter.FormatCellValue(cell), shown, XBrushes.Black, box, number ? XStringFormats.CenterRight : XStringFormats.CenterLeft);
                    }
                    foreach (HSSFPicture picture in pictures)
                    {
                        HSSFClientAnchor anchor = (HSSFClientAnchor)picture.ClientAnchor;
                        double left = x[anchor.Col1] + (x[anchor.Col1 + 1] - x[anchor.Col1]) * anchor.Dx1 / 1024;
                        double top = y[anchor.Row1] + (y[anchor.Row1 + 1] - y[anchor.Row1]) * anchor.Dy1 / 256;
                        double right = x[anchor.Col2] + (x[anchor.Col2 + 1] - x[anchor.Col2]) * anchor.Dx2 / 1024;
                        double bottom = y[anchor.Row2] + (y[anchor.Row2 + 1] - y[anchor.Row2]) * anchor.Dy2 / 256;
                        using (XImage image = XImage.FromStream(new MemoryStream(picture.PictureData.Data)))
                            graphics.DrawImage(image, left, top, right - left, bottom - top);
                    }
                }
            }
            return new Pdf.PdfDocument(document);
        }
    }
}
