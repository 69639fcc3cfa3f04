// Stand-in for Microsoft Excel driven through Microsoft.Office.Interop.Excel, which cannot be had
// or run here. It keeps the workbook in ClosedXML, so RoadPlus opens, reads, changes and saves real
// .xlsx files; it holds only the members that RoadPlus calls, declared as its late-bound lines use
// them. There is no window: Visible, Interactive and Show() only keep or ignore their state.
using System;
using System.Globalization;
using System.Linq;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlPlatform { xlMacintosh = 1, xlWindows = 2, xlMSDOS = 3 }

    public enum XlCellType { xlCellTypeLastCell = 11 }

    public enum XlDirection { xlUp = -4162 }

    public enum XlInsertShiftDirection { xlShiftDown = -4121 }

    /// <summary>Colours as Excel numbers them: red in the low byte, then green, then blue.</summary>
    public enum XlRgbColor { rgbRed = 0x0000FF, rgbLightGreen = 0x90EE90, rgbWhite = 0xFFFFFF }

    public class Application
    {
        public bool Visible { get; set; }
        public bool DisplayAlerts { get; set; } = true;
        public bool Interactive { get; set; } = true;
        public Workbooks Workbooks { get; } = new Workbooks();

        public void Quit()
        {
        }
    }

    public class Workbooks
    {
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable,
            object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            return new Workbook(Filename);
        }
    }

    public class Workbook
    {
        internal readonly XLWorkbook Book;

        internal Workbook(string fileName)
        {
            FullName = System.IO.Path.GetFullPath(fileName);
            Book = new XLWorkbook(FullName);
            Sheets = new Sheets(this);
        }

        public string FullName { get; }
        public Sheets Sheets { get; }
        public Sheets Worksheets => Sheets;

        public void Save() => Book.SaveAs(FullName);

        public void SaveCopyAs(string Filename) => Book.SaveAs(Filename);

        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            if (SaveChanges is bool save && save)
            {
                Save();
            }
            Book.Dispose();
        }
    }

    public class Sheets
    {
        private readonly Workbook workbook;

        internal Sheets(Workbook workbook)
        {
            this.workbook = workbook;
        }

        /// <summary>A sheet by its 1-based position or by its name.</summary>
        public dynamic this[object Index] => new Worksheet(
            Index is string name ? workbook.Book.Worksheet(name) : workbook.Book.Worksheet(Convert.ToInt32(Index)));
    }

    public class Worksheet
    {
        private readonly Range all;

        internal Worksheet(IXLWorksheet sheet)
        {
            all = new Range(sheet, 1, 1, XLHelper.MaxRowNumber, XLHelper.MaxColumnNumber);
            Rows = new Range(sheet, 1, 1, XLHelper.MaxRowNumber, XLHelper.MaxColumnNumber, true);
        }

        /// <summary>Indexed by an address, two corner addresses or a defined name.</summary>
        public Range Range => all;
        public Range Cells => all;
        public Range Rows { get; }

        public Range get_Range(object Cell1, object Cell2) => all[Cell1, Cell2];
    }

    public class Range
    {
        internal readonly IXLWorksheet Sheet;
        private readonly int top, left, bottom, right;
        private readonly bool countRows, countColumns;

        internal Range(IXLWorksheet sheet, int top, int left, int bottom, int right, bool countRows = false, bool countColumns = false)
        {
            Sheet = sheet;
            this.top = top;
            this.left = left;
            this.bottom = bottom;
            this.right = right;
            this.countRows = countRows;
            this.countColumns = countColumns;
        }

        private Range(IXLRange range)
            : this(range.Worksheet, range.RangeAddress.FirstAddress.RowNumber, range.RangeAddress.FirstAddress.ColumnNumber,
                   range.RangeAddress.LastAddress.RowNumber, range.RangeAddress.LastAddress.ColumnNumber)
        {
        }

        /// <summary>
        /// [row, column] relative to the top-left cell, the column as a number or letters; [row] with
        /// no column is that whole row; text in the first place is an address or a defined name.
        /// Assigning sets the value of the cell.
        /// </summary>
        public dynamic this[object RowIndex, object ColumnIndex = null]
        {
            get
            {
                if (RowIndex is string address)
                {
                    return new Range(ColumnIndex is string last ? Sheet.Range(address, last) : Sheet.Range(address));
                }
                int row = top + Convert.ToInt32(RowIndex) - 1;
                if (ColumnIndex == null || ColumnIndex is System.Reflection.Missing)
                {
                    return new Range(Sheet, row, left, row, right);
                }
                int column = left - 1 + (ColumnIndex is string letters
                    ? XLHelper.GetColumnNumberFromLetter(letters) : Convert.ToInt32(ColumnIndex));
                return new Range(Sheet, row, column, row, column);
            }
            set
            {
                ((Range)this[RowIndex, ColumnIndex]).Value = value;
            }
        }

        public Range Cells => this;
        public Range Columns => new Range(Sheet, top, left, bottom, right, false, true);
        public int Row => top;
        public int Count => countRows ? bottom - top + 1
            : countColumns ? right - left + 1 : (bottom - top + 1) * (right - left + 1);
        public Interior Interior => new Interior(XLRange);

        private IXLRange XLRange => Sheet.Range(top, left, bottom, right);

        /// <summary>
        /// One cell gives a double, a string, a bool or null when empty; several give a 1-based
        /// object[,]. Text that reads as a number is kept as a number, as Excel does.
        /// </summary>
        public dynamic Value
        {
            get
            {
                if (top == bottom && left == right)
                {
                    return ToObject(Sheet.Cell(top, left).Value);
                }
                Array values = Array.CreateInstance(typeof(object), new[] { bottom - top + 1, right - left + 1 }, new[] { 1, 1 });
                foreach (IXLCell cell in XLRange.CellsUsed(XLCellsUsedOptions.Contents))
                {
                    values.SetValue(ToObject(cell.Value), cell.Address.RowNumber - top + 1, cell.Address.ColumnNumber - left + 1);
                }
                return values;
            }
            set
            {
                object plain = value;
                if (plain is string text)
                {
                    plain = text.Length == 0 ? null
                        : double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out double number) ? (object)number : text;
                }
                XLRange.Value = XLCellValue.FromObject(plain, CultureInfo.CurrentCulture);
            }
        }

        public dynamic Value2
        {
            get { return Value; }
            set { Value = value; }
        }

        public dynamic get_Value(object RangeValueDataType) => Value;

        public dynamic Formula
        {
            get
            {
                IXLCell cell = Sheet.Cell(top, left);
                return cell.HasFormula ? "=" + cell.FormulaA1 : cell.Value.ToString(CultureInfo.CurrentCulture);
            }
        }

        public void Show()
        {
        }

        /// <summary>Going up: the last filled cell above this one in its column, else row 1.</summary>
        public Range End(XlDirection Direction)
        {
            IXLCell last = Sheet.Column(left).CellsUsed(XLCellsUsedOptions.Contents, c => c.Address.RowNumber <= top).LastOrDefault();
            int row = last == null ? 1 : last.Address.RowNumber;
            return new Range(Sheet, row, left, row, left);
        }

        public Range SpecialCells(XlCellType Type, object Value)
        {
            IXLCell last = Sheet.LastCellUsed(XLCellsUsedOptions.Contents) ?? Sheet.Cell(1, 1);
            return new Range(Sheet, last.Address.RowNumber, last.Address.ColumnNumber, last.Address.RowNumber, last.Address.ColumnNumber);
        }

        /// <summary>Inserts empty rows here; this row and those below move down.</summary>
        public dynamic Insert(XlInsertShiftDirection Shift, object CopyOrigin)
        {
            Sheet.Row(top).InsertRowsAbove(bottom - top + 1);
            return true;
        }

        /// <summary>Copies values and formats onto the destination.</summary>
        public dynamic Copy(Range Destination)
        {
            XLRange.CopyTo(Destination.XLRange);
            return true;
        }

        private static object ToObject(XLCellValue value)
        {
            if (value.IsBlank) return null;
            if (value.IsNumber) return value.GetNumber();
            if (value.IsBoolean) return value.GetBoolean();
            if (value.IsDateTime) return value.GetDateTime();
            return value.ToString(CultureInfo.CurrentCulture);
        }
    }

    public class Interior
    {
        private readonly IXLRange range;

        internal Interior(IXLRange range)
        {
            this.range = range;
        }

        /// <summary>The fill, as an XlRgbColor or an Excel colour number.</summary>
        public dynamic Color
        {
            set
            {
                int bgr = Convert.ToInt32(value);
                range.Style.Fill.BackgroundColor = XLColor.FromArgb(bgr & 0xFF, (bgr >> 8) & 0xFF, (bgr >> 16) & 0xFF);
            }
        }
    }
}
