// Stand-in for Telerik UI for WPF (a commercial UI library NuGet does not serve):
// the workbook model of Telerik.Windows.Documents.Spreadsheet that the Excel export fills, and
// XlsxFormatProvider, which writes it as an .xlsx file through the Open XML SDK
// (DocumentFormat.OpenXml): each worksheet with its cell values, a value that reads as a number as
// a number unless its cell has the text format "@", any other value as text.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders;

namespace Telerik.Windows.Documents.Spreadsheet.Model
{
    public class Workbook
    {
        public WorksheetCollection Worksheets { get; } = new WorksheetCollection();
    }

    public class WorksheetCollection
    {
        internal List<Worksheet> Items { get; } = new List<Worksheet>();

        public Worksheet Add()
        {
            Worksheet worksheet = new Worksheet { Name = "Sheet" + (Items.Count + 1) };
            Items.Add(worksheet);
            return worksheet;
        }
    }

    public class Worksheet
    {
        public string Name { get; set; }

        public Cells Cells { get; } = new Cells();
    }

    public class Cells
    {
        /// <summary>
        /// The cells used, by row and then column.
        /// </summary>
        internal SortedDictionary<(int Row, int Column), CellSelection> Used { get; } = new SortedDictionary<(int Row, int Column), CellSelection>();

        public CellSelection this[int rowIndex, int columnIndex]
        {
            get
            {
                CellSelection cell;
                if (!Used.TryGetValue((rowIndex, columnIndex), out cell))
                {
                    cell = new CellSelection();
                    Used[(rowIndex, columnIndex)] = cell;
                }
                return cell;
            }
        }
    }

    public class CellSelection
    {
        internal string Value { get; private set; }

        internal CellValueFormat Format { get; private set; }

        public void SetValue(string value)
        {
            Value = value;
        }

        public void SetFormat(CellValueFormat format)
        {
            Format = format;
        }
    }

    public class CellValueFormat
    {
        public CellValueFormat(string formatString)
        {
            FormatString = formatString;
        }

        public string FormatString { get; }
    }
}

namespace Telerik.Windows.Documents.Spreadsheet.FormatProviders
{
    public interface IWorkbookFormatProvider
    {
        void Export(Model.Workbook workbook, Stream output);
    }
}

namespace Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx
{
    public class XlsxFormatProvider : IWorkbookFormatProvider
    {
        public void Export(Model.Workbook workbook, Stream output)
        {
            using (SpreadsheetDocument document = SpreadsheetDocument.Create(output, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook))
            {
                WorkbookPart workbookPart = document.AddWorkbookPart();
                workbookPart.Workbook = new Workbook(new Sheets());
                uint sheetId = 1;
                foreach (Model.Worksheet worksheet in workbook.Worksheets.Items)
                {
                    SheetData sheetData = new SheetData();
                    foreach (var row in worksheet.Cells.Used.Where(c => c.Value.Value != null).GroupBy(c => c.Key.Row))
                    {
                        sheetData.AppendChild(new Row(row.Select(c => Cell(c.Key.Row, c.Key.Column, c.Value))) { RowIndex = (uint)row.Key + 1 });
                    }
                    WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                    worksheetPart.Worksheet = new Worksheet(sheetData);
                    workbookPart.Workbook.Sheets.AppendChild(new Sheet { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = sheetId++, Name = worksheet.Name });
                }
            }
        }

        private static Cell Cell(int row, int column, Model.CellSelection selection)
        {
            Cell cell = new Cell { CellReference = ColumnName(column) + (row + 1) };
            decimal number;
            // Only the "@" text format is read here, and the stub writes no styles, so any other
            // format set on a cell leaves no trace in the file; Telerik's XlsxFormatProvider, by
            // contrast, exports cell formats.
            if (selection.Format?.FormatString != "@" && decimal.TryParse(selection.Value, NumberStyles.Number, CultureInfo.CurrentCulture, out number))
            {
                cell.DataType = CellValues.Number;
                cell.CellValue = new CellValue(number.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                cell.DataType = CellValues.InlineString;
                cell.InlineString = new InlineString(new Text(selection.Value));
            }
            return cell;
        }

        /// <summary>
        /// The letters of a column: A for 0, Z for 25, AA for 26.
        /// </summary>
        private static string ColumnName(int column)
        {
            string name = "";
            for (int rest = column + 1; rest > 0; rest = (rest - 1) / 26)
            {
                name = (char)('A' + (rest - 1) % 26) + name;
            }
            return name;
        }
    }
}
