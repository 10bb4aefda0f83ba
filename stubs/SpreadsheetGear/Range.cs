// Stand-in for SpreadsheetGear's IRange and its search and alignment enums (commercial): a block of
// cells of an NPOI sheet, row and column numbers counting from 0.
using System;
using System.Collections.Generic;
using System.Linq;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace SpreadsheetGear
{
    public enum FindLookIn
    {
        Values,
    }

    public enum LookAt
    {
        Whole,
        Part,
    }

    public enum SearchOrder
    {
        ByRows,
        ByColumns,
    }

    public enum SearchDirection
    {
        Next,
    }

    public enum HAlign
    {
        General,
    }

    public interface IRange
    {
        /// <summary>
        /// One cell, counted from this range's top left cell.
        /// </summary>
        IRange this[int row, int column] { get; }

        IRange this[int row1, int column1, int row2, int column2] { get; }

        /// <summary>
        /// The cells at an A1-style address, counted from this range's top left cell.
        /// </summary>
        IRange this[string address] { get; }

        int Row { get; }

        int Column { get; }

        /// <summary>
        /// In characters of the default font.
        /// </summary>
        double ColumnWidth { get; set; }

        /// <summary>
        /// The top left cell's value: a double, string or bool, or null when empty. Setting it
        /// sets every cell of the range; a DateTime is stored as Excel's date number.
        /// </summary>
        object Value { get; set; }

        /// <summary>
        /// The top left cell's value as its number format shows it.
        /// </summary>
        string Text { get; }

        string NumberFormat { set; }

        HAlign HorizontalAlignment { set; }

        /// <summary>
        /// Empties the cells of values and formats.
        /// </summary>
        void Clear();

        /// <summary>
        /// Copies values and formats to the same shape of cells from destination's top left cell.
        /// </summary>
        void Copy(IRange destination);

        void Activate();

        /// <summary>
        /// The next cell after after (the top left cell when null) in searchOrder whose text is
        /// what (Whole) or holds it (Part), going round to the range's start; null when none is.
        /// </summary>
        IRange Find(string what, IRange after, FindLookIn lookIn, LookAt lookAt, SearchOrder searchOrder, SearchDirection searchDirection, bool matchCase);
    }

    internal sealed class Range : IRange
    {
        private static readonly DataFormatter Formatter = new DataFormatter();
        private readonly Worksheet _worksheet;
        private readonly int _row1, _column1, _row2, _column2;

        public Range(Worksheet worksheet, int row1, int column1, int row2, int column2)
        {
            _worksheet = worksheet;
            _row1 = row1;
            _column1 = column1;
            _row2 = row2;
            _column2 = column2;
        }

        private ISheet Sheet
        {
            get { return _worksheet.Sheet; }
        }

        public IRange this[int row, int column]
        {
            get { return this[row, column, row, column]; }
        }

        public IRange this[int row1, int column1, int row2, int column2]
        {
            get { return new Range(_worksheet, _row1 + row1, _column1 + column1, _row1 + row2, _column1 + column2); }
        }

        public IRange this[string address]
        {
            get
            {
                CellRangeAddress cells = CellRangeAddress.ValueOf(address);
                return this[cells.FirstRow, cells.FirstColumn, cells.LastRow, cells.LastColumn];
            }
        }

        public int Row
        {
            get { return _row1; }
        }

        public int Column
        {
            get { return _column1; }
        }

        public double ColumnWidth
        {
            get { return Sheet.GetColumnWidth(_column1) / 256.0; }
            set
            {
                for (int column = _column1; column <= _column2; column++)
                    Sheet.SetColumnWidth(column, value * 256);
            }
        }

        public object Value
        {
            get
            {
                ICell cell = Existing().FirstOrDefault(c => c.RowIndex == _row1 && c.ColumnIndex == _column1);
                return cell == null ? null : ValueOf(cell);
            }
            set
            {
                foreach (ICell cell in All())
                    SetValue(cell, value);
            }
        }

        public string Text
        {
            get
            {
                ICell cell = Existing().FirstOrDefault(c => c.RowIndex == _row1 && c.ColumnIndex == _column1);
                return cell == null ? string.Empty : Formatter.FormatCellValue(cell);
            }
        }

        public string NumberFormat
        {
            set
            {
                foreach (ICell cell in All())
                    cell.CellStyle = _worksheet.Owner.Style(cell.CellStyle, value, false);
            }
        }

        public HAlign HorizontalAlignment
        {
            set
            {
                foreach (ICell cell in All())
                    cell.CellStyle = _worksheet.Owner.Style(cell.CellStyle, null, true);
            }
        }

        public void Clear()
        {
            foreach (ICell cell in Existing().ToList())
                cell.Row.RemoveCell(cell);
        }

        public void Copy(IRange destination)
        {
            Range to = (Range)destination;
            foreach (ICell cell in Existing().ToList())
            {
                ICell copy = to.Cell(to._row1 + cell.RowIndex - _row1, to._column1 + cell.ColumnIndex - _column1);
                SetValue(copy, ValueOf(cell));
                copy.CellStyle = cell.CellStyle;
            }
        }

        public void Activate()
        {
            Sheet.ActiveCell = new CellAddress(_row1, _column1);
        }

        public IRange Find(string what, IRange after, FindLookIn lookIn, LookAt lookAt, SearchOrder searchOrder, SearchDirection searchDirection, bool matchCase)
        {
            StringComparison comparison = matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            Func<int, int, long> order = (row, column) => searchOrder == SearchOrder.ByRows ? ((long)row << 16) + column : ((long)column << 32) + row;
            List<ICell> found = Existing()
                .Where(c => lookAt == LookAt.Whole ? string.Equals(Formatter.FormatCellValue(c), what, comparison) : Formatter.FormatCellValue(c).IndexOf(what, comparison) >= 0)
                .OrderBy(c => order(c.RowIndex, c.ColumnIndex)).ToList();
            if (found.Count == 0)
                return null;
            long start = after == null ? order(_row1, _column1) : order(after.Row, after.Column);
            ICell next = found.FirstOrDefault(c => order(c.RowIndex, c.ColumnIndex) > start) ?? found[0];
            return this[next.RowIndex - _row1, next.ColumnIndex - _column1];
        }

        private static void SetValue(ICell cell, object value)
        {
            if (value == null)
                cell.SetBlank();
            else if (value is string)
                cell.SetCellValue((string)value);
            else if (value is DateTime)
                cell.SetCellValue((DateTime)value);
            else if (value is bool)
                cell.SetCellValue((bool)value);
            else
                cell.SetCellValue(Convert.ToDouble(value));
        }

        private static object ValueOf(ICell cell)
        {
            CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.Numeric:
                    return cell.NumericCellValue;
                case CellType.String:
                    return cell.StringCellValue;
                case CellType.Boolean:
                    return cell.BooleanCellValue;
            }
            return null;
        }

        /// <summary>
        /// The cells of the range that the sheet holds.
        /// </summary>
        private IEnumerable<ICell> Existing()
        {
            for (int row = Math.Max(_row1, Sheet.FirstRowNum); row <= Math.Min(_row2, Sheet.LastRowNum); row++)
            {
                IRow cells = Sheet.GetRow(row);
                if (cells == null)
                    continue;
                foreach (ICell cell in cells.Cells.ToList())
                    if (cell.ColumnIndex >= _column1 && cell.ColumnIndex <= _column2)
                        yield return cell;
            }
        }

        /// <summary>
        /// Every cell of the range, made where the sheet has none.
        /// </summary>
        private IEnumerable<ICell> All()
        {
            for (int row = _row1; row <= _row2; row++)
                for (int column = _column1; column <= _column2; column++)
                    yield return Cell(row, column);
        }

        private ICell Cell(int row, int column)
        {
            IRow cells = Sheet.GetRow(row) ?? Sheet.CreateRow(row);
            return cells.GetCell(column) ?? cells.CreateCell(column);
        }
    }
}
