// A plain stand-in for Word, a host program that is not to be had here: just the members the
// quotation export calls, holding the text, tables and shapes it is given in memory. Nothing is
// shown or saved.
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Word
{
    public enum WdHeaderFooterIndex { wdHeaderFooterPrimary }
    public enum WdFieldType { wdFieldPage }
    public enum WdParagraphAlignment { wdAlignParagraphLeft, wdAlignParagraphCenter, wdAlignParagraphRight }
    public enum WdColorIndex { wdGray25 }
    public enum WdColor { wdColorGray25 }
    public enum WdCellVerticalAlignment { wdCellAlignVerticalCenter }
    public enum WdBorderType { wdBorderLeft, wdBorderBottom }
    public enum WdLineStyle { wdLineStyleNone }
    public enum WdInformation { wdVerticalPositionRelativeToPage }

    public class Application
    {
        public bool ShowAnimation { get; set; }
        public bool Visible { get; set; }
        public Documents Documents { get; } = new Documents();
    }

    public class Documents : List<Document>
    {
        public Document Add(ref object template, ref object newTemplate, ref object documentType, ref object visible)
        {
            Document document = new Document();
            Add(document);
            return document;
        }
    }

    public class Document
    {
        public List<Section> Sections { get; } = new List<Section> { new Section() };
        public Range Content { get; } = new Range();
        public Tables Tables { get; } = new Tables();
        public Shapes Shapes { get; } = new Shapes();
    }

    public class Section
    {
        public Dictionary<WdHeaderFooterIndex, HeaderFooter> Headers { get; } = new Dictionary<WdHeaderFooterIndex, HeaderFooter> { [WdHeaderFooterIndex.wdHeaderFooterPrimary] = new HeaderFooter() };
        public Dictionary<WdHeaderFooterIndex, HeaderFooter> Footers { get; } = new Dictionary<WdHeaderFooterIndex, HeaderFooter> { [WdHeaderFooterIndex.wdHeaderFooterPrimary] = new HeaderFooter() };
    }

    public class HeaderFooter
    {
        public Range Range { get; } = new Range();
    }

    /// <summary>
    /// A stretch of text with its formatting. The vertical position it reports is its paragraph's
    /// line on the page, 14 points a line below a 72-point margin.
    /// </summary>
    public class Range
    {
        public string Text { get; set; } = "";
        public Font Font { get; } = new Font();
        public ParagraphFormat ParagraphFormat { get; } = new ParagraphFormat();
        public Fields Fields { get; } = new Fields();
        public Borders Borders { get; } = new Borders();
        public Paragraphs Paragraphs { get; } = new Paragraphs();
        public int ParagraphIndex { get; set; }

        public Dictionary<WdInformation, float> Information => new Dictionary<WdInformation, float>
        {
            [WdInformation.wdVerticalPositionRelativeToPage] = 72 + 14 * ParagraphIndex
        };

        public void SetRange(int start, int end)
        {
            // This cuts the Range's own text. In Word, SetRange only moves the range's bounds over
            // the document and leaves the text unchanged.
            Text = Text.Substring(start, end - start);
        }

        public void InsertParagraphAfter()
        {
            Text += "\r";
        }
    }

    public class Font
    {
        public float Size { get; set; }
        public int Bold { get; set; }
        public string Name { get; set; }
        public WdColorIndex ColorIndex { get; set; }
    }

    public class ParagraphFormat
    {
        public WdParagraphAlignment Alignment { get; set; }
    }

    public class Fields : List<WdFieldType>
    {
        /// <summary>
        /// The range is ignored and only the type is kept, unlike Word, which inserts the field
        /// into the range.
        /// </summary>
        public void Add(Range range, WdFieldType type)
        {
            Add(type);
        }
    }

    public class Border
    {
        public WdLineStyle LineStyle { get; set; }
    }

    public class Borders
    {
        private readonly Dictionary<WdBorderType, Border> borders = new Dictionary<WdBorderType, Border>();

        public int Enable { get; set; }

        public Border this[WdBorderType type] => borders.TryGetValue(type, out Border border) ? border : borders[type] = new Border();
    }

    public class Paragraph
    {
        public Range Range { get; set; }
    }

    public class Paragraphs : List<Paragraph>
    {
        public Paragraph Add(ref object range)
        {
            Paragraph paragraph = new Paragraph { Range = new Range { ParagraphIndex = Count + 1 } };
            Add(paragraph);
            return paragraph;
        }
    }

    public class Shading
    {
        public WdColor BackgroundPatternColor { get; set; }
    }

    public class Cell
    {
        public int RowIndex { get; set; }
        public Range Range { get; } = new Range();
        public Shading Shading { get; } = new Shading();
        public WdCellVerticalAlignment VerticalAlignment { get; set; }
    }

    public class Row
    {
        public List<Cell> Cells { get; } = new List<Cell>();
    }

    public class Table
    {
        public Borders Borders { get; } = new Borders();
        public List<Row> Rows { get; } = new List<Row>();
    }

    public class Tables : List<Table>
    {
        /// <summary>
        /// The range and both behaviours are ignored. Rows and Cells are zero-based lists, unlike
        /// Word's collections, which count from 1.
        /// </summary>
        public Table Add(Range range, int numRows, int numColumns, ref object defaultTableBehavior, ref object autoFitBehavior)
        {
            Table table = new Table();
            for (int r = 1; r <= numRows; r++)
            {
                Row row = new Row();
                for (int c = 1; c <= numColumns; c++)
                    row.Cells.Add(new Cell { RowIndex = r });
                table.Rows.Add(row);
            }
            Add(table);
            return table;
        }
    }

    public class Shape
    {
        public float BeginX { get; set; }
        public float BeginY { get; set; }
        public float EndX { get; set; }
        public float EndY { get; set; }
    }

    public class Shapes : List<Shape>
    {
        public Shape AddLine(float beginX, float beginY, float endX, float endY, ref object anchor)
        {
            Shape shape = new Shape { BeginX = beginX, BeginY = beginY, EndX = endX, EndY = endY };
            Add(shape);
            return shape;
        }
    }
}
