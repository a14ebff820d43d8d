// Compile-level stand-in for Telerik UI for WPF (a commercial UI library NuGet does not serve):
// the workbook model of Telerik.Windows.Documents.Spreadsheet that the Excel export fills. It keeps
// no cell values, and XlsxFormatProvider.Export throws NotSupportedException: the stand-in writes
// no xlsx files.
using System;
using System.IO;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders;

namespace Telerik.Windows.Documents.Spreadsheet.Model
{
    public class Workbook
    {
        public WorksheetCollection Worksheets { get; } = new WorksheetCollection();
    }

    public class WorksheetCollection
    {
        public Worksheet Add()
        {
            return new Worksheet();
        }
    }

    public class Worksheet
    {
        public string Name { get; set; }

        public Cells Cells { get; } = new Cells();
    }

    public class Cells
    {
        public CellSelection this[int rowIndex, int columnIndex]
        {
            get { return new CellSelection(); }
        }
    }

    public class CellSelection
    {
        public void SetValue(string value)
        {
        }

        public void SetFormat(CellValueFormat format)
        {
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
            throw new NotSupportedException("The Telerik stand-in writes no xlsx files.");
        }
    }
}
