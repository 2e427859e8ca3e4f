// Stand-in for Microsoft.Office.Interop.Word: Word is a host program that can't be had here. It holds only
// the members that ExportToWord calls and prints to standard output what the export writes into the
// document (paragraphs with their style, table cells), so that a run shows the result.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Word
{
    public enum WdNumberType { wdNumberListNum = 2, wdNumberAllNumbers = 3 }
    public enum WdCollapseDirection { wdCollapseEnd = 0, wdCollapseStart = 1 }
    public enum WdBreakType { wdPageBreak = 7 }
    public enum WdParagraphAlignment { wdAlignParagraphLeft = 0, wdAlignParagraphCenter = 1 }

    public class BuildingBlock
    {
    }

    public class Application
    {
        public bool Visible;
        public Documents Documents = new Documents();
    }

    public class ApplicationClass : Application
    {
    }

    public class Documents
    {
        public Document Add(ref object template, ref object newTemplate, ref object documentType, ref object visible)
        {
            Console.WriteLine("Word: new document");
            return new Document();
        }
    }

    public class Document
    {
        public Range Content = new Range();
        public Bookmarks Bookmarks = new Bookmarks();
        public Tables Tables = new Tables();
    }

    public class Bookmarks
    {
        /// <summary>
        /// The name is ignored, and each call returns a new bookmark over an empty range; Word
        /// itself returns the document's bookmark of that name and raises an error when there is
        /// none.
        /// </summary>
        public Bookmark get_Item(ref object name)
        {
            return new Bookmark();
        }
    }

    public class Bookmark
    {
        public Range Range = new Range();
    }

    public class ParagraphFormat
    {
        public WdParagraphAlignment Alignment;
    }

    public class Range
    {
        private string m_text = "";
        private string m_cell;
        public int Bold;
        public ParagraphFormat ParagraphFormat = new ParagraphFormat();
        public Paragraphs Paragraphs = new Paragraphs();
        public object Style;

        public Range()
        {
        }

        public Range(string cell)
        {
            m_cell = cell;
        }

        public string Text
        {
            get { return m_text; }
            set
            {
                m_text = value;
                if (m_cell != null) Console.WriteLine("Word: " + m_cell + " = " + value);
            }
        }

        public void set_Style(ref object style)
        {
            Style = style;
        }

        public void InsertParagraphAfter()
        {
            Console.WriteLine("Word: paragraph [" + Style + "] " + m_text);
        }

        public void InsertBreak(ref object type)
        {
            Console.WriteLine("Word: page break");
        }
    }

    public class Paragraphs
    {
        public Paragraph Add(ref object range)
        {
            return new Paragraph();
        }
    }

    public class Paragraph
    {
        public Range Range = new Range();
    }

    public class Tables
    {
        private int m_count;

        /// <summary>
        /// The range and column count are ignored; in Word, Tables.Add inserts the table at the
        /// given range.
        /// </summary>
        public Table Add(Range range, int numRows, int numColumns, ref object defaultTableBehavior, ref object autoFitBehavior)
        {
            m_count++;
            return new Table(m_count, numRows);
        }
    }

    public class Table
    {
        private int m_number;
        private Dictionary<string, Cell> m_cells = new Dictionary<string, Cell>();
        public Rows Rows = new Rows();

        public Table(int number, int numRows)
        {
            m_number = number;
            for (int i = 0; i < numRows; i++) Rows.Add();
        }

        /// <summary>
        /// Any row and column give a cell here, while Word raises an error for a cell outside the
        /// table.
        /// </summary>
        public Cell Cell(int row, int column)
        {
            string key = row + "," + column;
            if (!m_cells.ContainsKey(key)) m_cells[key] = new Cell("table " + m_number + " cell (" + key + ")");
            return m_cells[key];
        }
    }

    public class Rows
    {
        private int m_count;

        public Row Add(ref object beforeRow)
        {
            return Add();
        }

        internal Row Add()
        {
            m_count++;
            return new Row(m_count);
        }
    }

    public class Row
    {
        public int Index;
        public int AllowBreakAcrossPages;

        public Row(int index)
        {
            Index = index;
        }
    }

    public class Cell
    {
        public Range Range;

        public Cell(string name)
        {
            Range = new Range(name);
        }
    }
}
