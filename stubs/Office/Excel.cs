// Stand-in for Microsoft.Office.Interop.Excel: Excel is a host program that can't be had here. It holds only
// the members that ExportToExcel calls and prints to standard output what the export writes into the
// workbook (sheet, cell and value), so that a run shows the result.
using System;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlWBATemplate
    {
        xlWBATWorksheet = -4167
    }

    public class Application
    {
        public bool Visible;
        public Workbooks Workbooks = new Workbooks();
    }

    public class ApplicationClass : Application
    {
    }

    public class Workbooks
    {
        public Workbook Add(object template)
        {
            Console.WriteLine("Excel: new workbook");
            return new Workbook();
        }
    }

    public class Workbook
    {
        public Sheets Worksheets = new Sheets();
    }

    public class Sheets
    {
        private System.Collections.Generic.List<Worksheet> m_sheets = new System.Collections.Generic.List<Worksheet>();

        public Sheets()
        {
            m_sheets.Add(new Worksheet());
        }

        public object get_Item(object index)
        {
            return m_sheets[Convert.ToInt32(index) - 1];
        }

        public object Add(object before, object after, object count, object type)
        {
            Worksheet sheet = new Worksheet();
            m_sheets.Insert(0, sheet);
            return sheet;
        }
    }

    public class Worksheet
    {
        public string Name = "Sheet1";
        public Range Cells;

        public Worksheet()
        {
            Cells = new Range(this);
        }

        public Range get_Range(object cell1, object cell2)
        {
            return new Range(this);
        }
    }

    public class Range
    {
        private Worksheet m_sheet;
        public Font Font = new Font();
        public object ColumnWidth;

        public Range(Worksheet sheet)
        {
            m_sheet = sheet;
        }

        public Range Cells
        {
            get { return this; }
        }

        public object this[object row, object column]
        {
            get { return null; }
            set { Console.WriteLine("Excel: sheet '" + m_sheet.Name + "' cell (" + row + "," + column + ") = " + value); }
        }
    }

    public class Font
    {
        public object Bold;
        public object Size;
    }
}
