// Stand-in for SpreadsheetGear's Factory, IWorkbook, IWorksheets and IWorksheet (commercial):
// a workbook is an NPOI HSSFWorkbook read from an .xls or .xlt file and written as .xls.
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using SpreadsheetGear.Shapes;

namespace SpreadsheetGear
{
    public enum FileFormat
    {
        Excel8,
    }

    public static class Factory
    {
        public static IWorkbook GetWorkbook(string fileName)
        {
            using (FileStream file = File.OpenRead(fileName))
                return new Workbook(new HSSFWorkbook(file));
        }
    }

    public interface IWorkbook
    {
        IWorksheets Worksheets { get; }

        void SaveAs(string fileName, FileFormat fileFormat);
    }

    public interface IWorksheets
    {
        /// <summary>
        /// The sheet of that name; null when there is none.
        /// </summary>
        IWorksheet this[string name] { get; }

        /// <summary>
        /// A new sheet placed right after sheet.
        /// </summary>
        IWorksheet AddAfter(IWorksheet sheet);
    }

    public interface IWorksheet
    {
        /// <summary>
        /// All cells of the sheet, row and column numbers counting from 0.
        /// </summary>
        IRange Cells { get; }

        string Name { get; set; }

        IShapes Shapes { get; }

        /// <summary>
        /// Makes the sheet the active and only selected one.
        /// </summary>
        void Select();
    }

    internal sealed class Workbook : IWorkbook, IWorksheets
    {
        internal readonly HSSFWorkbook Book;
        private readonly Dictionary<string, ICellStyle> _styles = new Dictionary<string, ICellStyle>();

        public Workbook(HSSFWorkbook book)
        {
            Book = book;
        }

        public IWorksheets Worksheets
        {
            get { return this; }
        }

        public IWorksheet this[string name]
        {
            get
            {
                ISheet sheet = Book.GetSheet(name);
                return sheet == null ? null : new Worksheet(this, sheet);
            }
        }

        public IWorksheet AddAfter(IWorksheet sheet)
        {
            ISheet added = Book.CreateSheet();
            Book.SetSheetOrder(added.SheetName, Book.GetSheetIndex(((Worksheet)sheet).Sheet) + 1);
            return new Worksheet(this, added);
        }

        public void SaveAs(string fileName, FileFormat fileFormat)
        {
            using (FileStream file = File.Create(fileName))
                Book.Write(file);
        }

        /// <summary>
        /// from with another number format and/or general alignment; one style is made for each
        /// combination, since an .xls holds only about 4000 styles.
        /// </summary>
        internal ICellStyle Style(ICellStyle from, string numberFormat, bool alignGeneral)
        {
            string key = from.Index + "|" + numberFormat + "|" + alignGeneral;
            ICellStyle style;
            if (!_styles.TryGetValue(key, out style))
            {
                style = Book.CreateCellStyle();
                style.CloneStyleFrom(from);
                if (numberFormat != null)
                    style.DataFormat = Book.CreateDataFormat().GetFormat(numberFormat);
                if (alignGeneral)
                    style.Alignment = HorizontalAlignment.General;
                _styles[key] = style;
            }
            return style;
        }
    }

    internal sealed class Worksheet : IWorksheet
    {
        internal readonly Workbook Owner;
        internal readonly ISheet Sheet;

        public Worksheet(Workbook owner, ISheet sheet)
        {
            Owner = owner;
            Sheet = sheet;
        }

        public IRange Cells
        {
            get { return new Range(this, 0, 0, 65535, 255); }
        }

        public string Name
        {
            get { return Sheet.SheetName; }
            set { Owner.Book.SetSheetName(Owner.Book.GetSheetIndex(Sheet), value); }
        }

        public IShapes Shapes
        {
            get { return new ShapeList(this); }
        }

        public void Select()
        {
            int index = Owner.Book.GetSheetIndex(Sheet);
            for (int i = 0; i < Owner.Book.NumberOfSheets; i++)
                Owner.Book.GetSheetAt(i).IsSelected = i == index;
            Owner.Book.SetActiveSheet(index);
        }
    }
}
