// Plain stand-in for the Word host program (its interop assembly), written here from the callers:
// a document of paragraphs and tables kept in memory. Making the application visible writes each
// document as text (table cells separated by tabs) to <temp>/Word/DocumentN.txt (the next free N)
// and prints the file's name, so the user finds the exported text there.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Office.Interop.Word
{
    public enum WdParagraphAlignment
    {
        wdAlignParagraphCenter = 1
    }

    public class Application
    {
        private bool visible;

        public Documents Documents { get; } = new Documents();

        public bool Visible
        {
            get => visible;
            // In Word, showing the application opens its window. In this stub it only writes each
            // document's paragraph and cell text to a new file in the temp Word folder, and
            // alignment and borders never reach the output.
            set
            {
                visible = value;
                if (!value) return;
                var folder = Path.Combine(Path.GetTempPath(), "Word");
                Directory.CreateDirectory(folder);
                foreach (var doc in Documents.List)
                {
                    var n = 1;
                    while (File.Exists(Path.Combine(folder, "Document" + n + ".txt"))) n++;
                    var file = Path.Combine(folder, "Document" + n + ".txt");
                    File.WriteAllText(file, doc.ToText());
                    Console.WriteLine("Word: " + file);
                }
            }
        }
    }

    public class Documents
    {
        internal readonly List<Document> List = new List<Document>();

        /// <summary>
        /// This stub ignores all four arguments, while Word bases the new document on the given
        /// template.
        /// </summary>
        public Document Add(ref object template, ref object newTemplate, ref object documentType, ref object visible)
        {
            var doc = new Document();
            List.Add(doc);
            return doc;
        }
    }

    public class Document
    {
        // Paragraphs and tables in document order.
        internal readonly List<object> Blocks = new List<object>();

        public Document()
        {
            Content = new Range(this, null);
            Tables = new Tables(this);
        }

        public Range Content { get; }
        public Tables Tables { get; }

        internal string ToText()
        {
            return string.Join(Environment.NewLine, Blocks.Select(b => b is Table t
                ? string.Join(Environment.NewLine, t.Rows.List.Select(r => string.Join("\t", r.Cells.List.Select(c => c.Range.Text))))
                : ((Paragraph)b).Range.Text)) + Environment.NewLine;
        }
    }

    public class Range
    {
        private readonly Document doc;
        private readonly Paragraph owner;

        internal Range(Document doc, Paragraph owner)
        {
            this.doc = doc;
            this.owner = owner;
        }

        public string Text { get; set; } = "";
        public ParagraphFormat ParagraphFormat { get; } = new ParagraphFormat();
        public Paragraphs Paragraphs => new Paragraphs(doc);

        internal int Position => owner == null ? doc.Blocks.Count - 1 : doc.Blocks.IndexOf(owner);

        public void InsertParagraphAfter()
        {
            doc.Blocks.Insert(Position + 1, new Paragraph(doc));
        }
    }

    public class ParagraphFormat
    {
        public WdParagraphAlignment Alignment { get; set; }
    }

    public class Paragraphs
    {
        private readonly Document doc;

        internal Paragraphs(Document doc)
        {
            this.doc = doc;
        }

        /// <summary>
        /// The range argument is ignored and the paragraph always goes to the end of the document,
        /// whereas Word adds it before the given range.
        /// </summary>
        public Paragraph Add(ref object range)
        {
            var p = new Paragraph(doc);
            doc.Blocks.Add(p);
            return p;
        }
    }

    public class Paragraph
    {
        internal Paragraph(Document doc)
        {
            Range = new Range(doc, this);
        }

        public Range Range { get; }
    }

    public class Tables
    {
        private readonly Document doc;

        internal Tables(Document doc)
        {
            this.doc = doc;
        }

        /// <summary>Places the table after the paragraph that follows the range.</summary>
        public Table Add(Range range, int numRows, int numColumns, ref object defaultTableBehavior, ref object autoFitBehavior)
        {
            var t = new Table(doc, numColumns);
            for (var i = 0; i < numRows; i++) t.Rows.Add();
            doc.Blocks.Insert(Math.Min(range.Position + 2, doc.Blocks.Count), t);
            return t;
        }
    }

    public class Table
    {
        public Table(Document doc, int columns)
        {
            Rows = new Rows(doc, columns);
        }

        public Borders Borders { get; } = new Borders();
        public Rows Rows { get; }

        public Cell Cell(int row, int column) => Rows.List[row - 1].Cells.List[column - 1];
    }

    public class Borders
    {
        public int Enable { get; set; }
    }

    public class Rows : IEnumerable
    {
        private readonly Document doc;
        private readonly int columns;
        internal readonly List<Row> List = new List<Row>();

        internal Rows(Document doc, int columns)
        {
            this.doc = doc;
            this.columns = columns;
        }

        public int Count => List.Count;

        /// <summary>
        /// beforeRow is ignored and the row is always appended, whereas Word inserts the new row
        /// above the given row.
        /// </summary>
        public Row Add(ref object beforeRow) => Add();

        internal Row Add()
        {
            var row = new Row();
            for (var i = 0; i < columns; i++) row.Cells.List.Add(new Cell(doc));
            List.Add(row);
            return row;
        }

        public IEnumerator GetEnumerator() => List.GetEnumerator();
    }

    public class Row
    {
        public Cells Cells { get; } = new Cells();
    }

    public class Cells : IEnumerable
    {
        internal readonly List<Cell> List = new List<Cell>();

        public IEnumerator GetEnumerator() => List.GetEnumerator();
    }

    public class Cell
    {
        internal Cell(Document doc)
        {
            Range = new Range(doc, null);
        }

        public Range Range { get; }
        public bool WordWrap { get; set; }
    }
}
