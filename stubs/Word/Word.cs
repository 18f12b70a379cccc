// A plain stand-in for Word, a host program that is not to be had here: just the members the
// quotation export calls, holding the text, tables and shapes it is given in memory. Nothing is
// shown or saved.
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Word
{
    public enum WdHeaderFooterIndex { wdHeaderFooterPrimary }
    public enum WdFieldType { wdFieldPage }
    public enum WdParagraphAlignment { wdAlignParagraphLeft, wdAlignParagraphCenter, wdAlignParagraphRight }
    public enum WdColorIndex { wdAuto, wdGray25 }
    public enum WdColor { wdColorAutomatic, wdColorGray25 }
    public enum WdCellVerticalAlignment { wdCellAlignVerticalTop, wdCellAlignVerticalCenter }
    public enum WdBorderType { wdBorderLeft, wdBorderBottom }
    public enum WdLineStyle { wdLineStyleSingle, wdLineStyleNone }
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
        public Range Content { get; }
        public Tables Tables { get; } = new Tables();
        public Shapes Shapes { get; } = new Shapes();

        public Document()
        {
            Content = new Range(this);
        }

        public List<Paragraph> AllParagraphs { get; } = new List<Paragraph>();
    }

    public class Section
    {
        public Dictionary<WdHeaderFooterIndex, HeaderFooter> Headers { get; } = new Dictionary<WdHeaderFooterIndex, HeaderFooter> { [WdHeaderFooterIndex.wdHeaderFooterPrimary] = new HeaderFooter() };
        public Dictionary<WdHeaderFooterIndex, HeaderFooter> Footers { get; } = new Dictionary<WdHeaderFooterIndex, HeaderFooter> { [WdHeaderFooterIndex.wdHeaderFooterPrimary] = new HeaderFooter() };
    }

    public class HeaderFooter
    {
        public Range Range { get; } = new Range(null);
    }

    /// <summary>
    /// A stretch of text with its formatting. The vertical position it reports is its paragraph's
    /// line on the page, 14 points a line below a 72-point margin.
    /// </summary>
    public class Range
    {
        private readonly Document document;

        public Range(Document document)
        {
            this.document = document;
        }

        public string Text { get; set; } = "";
        public int Start { get; private set; }
        public int End { get; private set; }
        public Font Font { get; } = new Font();
        public ParagraphFormat ParagraphFormat { get; } = new ParagraphFormat();
        public Fields Fields { get; } = new Fields();
        public Borders Borders { get; } = new Borders();
        public Paragraphs Paragraphs => new Paragraphs(document);
        public int ParagraphIndex { get; set; }

        public Dictionary<WdInformation, float> Information => new Dictionary<WdInformation, float>
        {
            [WdInformation.wdVerticalPositionRelativeToPage] = 72 + 14 * ParagraphIndex
        };

        public void SetRange(int start, int end)
        {
            Start = start;
            End = end;
        }

        public void InsertParagraphAfter()
        {
            Text += "\r";
        }
    }

    public class Font
    {
        public float Size { get; set; } = 11;
        public int Bold { get; set; }
        public string Name { get; set; } = "Calibri";
        public WdColorIndex ColorIndex { get; set; }
    }

    public class ParagraphFormat
    {
        public WdParagraphAlignment Alignment { get; set; }
    }

    public class Field
    {
        public WdFieldType Type { get; set; }
    }

    public class Fields : List<Field>
    {
        public Field Add(Range range, WdFieldType type)
        {
            Field field = new Field { Type = type };
            Add(field);
            return field;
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

    public class Paragraphs
    {
        private readonly Document document;

        public Paragraphs(Document document)
        {
            this.document = document;
        }

        public Paragraph Add(ref object range)
        {
            Paragraph paragraph = new Paragraph { Range = new Range(document) { ParagraphIndex = document.AllParagraphs.Count + 1 } };
            document.AllParagraphs.Add(paragraph);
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
        public Range Range { get; } = new Range(null);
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
        public Range Range { get; set; }
    }

    public class Tables : List<Table>
    {
        public Table Add(Range range, int numRows, int numColumns, ref object defaultTableBehavior, ref object autoFitBehavior)
        {
            Table table = new Table { Range = range };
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
