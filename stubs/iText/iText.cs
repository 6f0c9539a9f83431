// Stand-in for iText 7 (itext7 is AGPL): only the layout API that Helpers/PDFReporterHelper.cs calls,
// handing on to iTextSharp.LGPLv2.Core (iText 4) so that a real PDF is written. Elements keep their
// settings and are turned into iText 4 objects at Document.Add, so fonts set on a cell after its
// paragraphs were added are still inherited.
using Its = iTextSharp.text;
using ItsPdf = iTextSharp.text.pdf;

namespace iText.Kernel.Pdf
{
    public class PdfWriter : IDisposable
    {
        internal readonly Stream Stream;
        public PdfWriter(string filename) => Stream = new FileStream(filename, FileMode.Create);
        public void Dispose() => Stream.Dispose();
    }

    public class PdfDocument
    {
        internal readonly PdfWriter Writer;
        public PdfDocument(PdfWriter writer) => Writer = writer;
    }
}

namespace iText.Kernel.Font
{
    public class PdfFont
    {
        internal readonly ItsPdf.BaseFont BaseFont;
        internal PdfFont(ItsPdf.BaseFont baseFont) => BaseFont = baseFont;
    }

    public static class PdfFontFactory
    {
        public static PdfFont CreateFont(string fontProgram)
            => new PdfFont(ItsPdf.BaseFont.CreateFont(fontProgram, ItsPdf.BaseFont.CP1252, ItsPdf.BaseFont.NOT_EMBEDDED));
    }
}

namespace iText.Kernel.Colors
{
    public abstract class Color
    {
        internal abstract Its.BaseColor ToBaseColor();
    }

    public class DeviceRgb : Color
    {
        private readonly int _r, _g, _b;
        public DeviceRgb(int r, int g, int b) { _r = r; _g = g; _b = b; }
        internal override Its.BaseColor ToBaseColor() => new Its.BaseColor(_r, _g, _b);
    }

    public static class ColorConstants
    {
        public static readonly Color BLACK = new DeviceRgb(0, 0, 0);
    }
}

namespace iText.IO.Image
{
    public class ImageData
    {
        internal readonly Its.Image Image;
        internal ImageData(Its.Image image) => Image = image;
    }

    public static class ImageDataFactory
    {
        public static ImageData Create(string filename) => new ImageData(Its.Image.GetInstance(Path.GetFullPath(filename)));
    }
}

namespace iText.Layout.Borders
{
    public abstract class Border
    {
        public static readonly Border NO_BORDER = null;
        internal readonly float Width;
        protected Border(float width) => Width = width;
    }

    public class SolidBorder : Border
    {
        public SolidBorder(float width) : base(width) { }
    }
}

namespace iText.Layout.Properties
{
    public enum TextAlignment { LEFT = Its.Element.ALIGN_LEFT, CENTER = Its.Element.ALIGN_CENTER, RIGHT = Its.Element.ALIGN_RIGHT }

    public enum HorizontalAlignment { CENTER = Its.Element.ALIGN_CENTER }

    public class UnitValue
    {
        internal readonly float Value;
        private UnitValue(float value) => Value = value;
        public static UnitValue[] CreatePercentArray(float[] columnWidths) => columnWidths.Select(w => new UnitValue(w)).ToArray();
    }
}

namespace iText.Layout.Element
{
    using iText.IO.Image;
    using iText.Kernel.Colors;
    using iText.Kernel.Font;
    using iText.Layout.Borders;
    using iText.Layout.Properties;

    public abstract class BlockElement<T> where T : BlockElement<T>
    {
        internal PdfFont Font;
        internal float? FontSize;
        internal TextAlignment? Alignment;

        public T SetFont(PdfFont font) { Font = font; return (T)this; }
        public T SetFontSize(float fontSize) { FontSize = fontSize; return (T)this; }
        public T SetTextAlignment(TextAlignment alignment) { Alignment = alignment; return (T)this; }
    }

    public class Paragraph : BlockElement<Paragraph>
    {
        private static PdfFont _defaultFont;
        private readonly string _text;
        private Color _fontColor;

        public Paragraph(string text) => _text = text;

        public Paragraph SetFontColor(Color fontColor) { _fontColor = fontColor; return this; }

        internal Its.Paragraph ToPdf(Cell parent)
        {
            var baseFont = (Font ?? parent?.Font ?? (_defaultFont ??= PdfFontFactory.CreateFont("Helvetica"))).BaseFont;
            var font = new Its.Font(baseFont, FontSize ?? parent?.FontSize ?? 12, Its.Font.NORMAL, (_fontColor ?? ColorConstants.BLACK).ToBaseColor());
            return new Its.Paragraph(_text, font) { Alignment = (int)(Alignment ?? parent?.Alignment ?? TextAlignment.LEFT) };
        }
    }

    public class Image
    {
        private readonly ImageData _data;
        private float? _width, _height;
        private HorizontalAlignment? _alignment;

        public Image(ImageData data) => _data = data;

        public Image SetWidth(float width) { _width = width; return this; }
        public Image SetHeight(float height) { _height = height; return this; }
        // Auto-scale only shrinks an image wider than its cell; the sizes BrataVan sets always fit.
        public Image SetAutoScale(bool autoScale) => this;
        public Image SetHorizontalAlignment(HorizontalAlignment alignment) { _alignment = alignment; return this; }

        // An iText 4 cell refits a bare image to its aspect ratio, so the image goes in as a chunk
        // of its own paragraph, which keeps both given sizes.
        internal Its.Paragraph ToPdf(TextAlignment? parentAlignment)
        {
            var image = Its.Image.GetInstance(_data.Image);
            float w = image.Width, h = image.Height;
            image.ScaleAbsolute(_width ?? (_height.HasValue ? w * _height.Value / h : w), _height ?? (_width.HasValue ? h * _width.Value / w : h));
            return new Its.Paragraph(new Its.Chunk(image, 0, 0, true)) { Alignment = (int?)_alignment ?? (int)(parentAlignment ?? TextAlignment.LEFT) };
        }
    }

    public class Cell : BlockElement<Cell>
    {
        private readonly ItsPdf.PdfPCell _cell = new ItsPdf.PdfPCell();
        private readonly List<object> _children = new List<object>();

        public Cell Add(Paragraph paragraph) { _children.Add(paragraph); return this; }
        public Cell Add(Image image) { _children.Add(image); return this; }
        public Cell SetBorder(Border border)
        {
            if (border == null) _cell.Border = Its.Rectangle.NO_BORDER;
            else _cell.BorderWidth = border.Width;
            return this;
        }
        public Cell SetPadding(float padding) { _cell.Padding = padding; return this; }
        public Cell SetPaddingTop(float padding) { _cell.PaddingTop = padding; return this; }
        public Cell SetBackgroundColor(Color color) { _cell.BackgroundColor = color.ToBaseColor(); return this; }

        internal ItsPdf.PdfPCell ToPdf()
        {
            var cell = new ItsPdf.PdfPCell(_cell);
            foreach (var child in _children)
                cell.AddElement(child is Paragraph p ? p.ToPdf(this) : ((Image)child).ToPdf(Alignment));
            return cell;
        }
    }

    public class Table
    {
        private readonly ItsPdf.PdfPTable _table;
        private readonly List<Cell> _cells = new List<Cell>();
        private Border _border;

        public Table(UnitValue[] columnWidths) => _table = new ItsPdf.PdfPTable(columnWidths.Select(u => u.Value).ToArray());
        public Table(int numColumns) => _table = new ItsPdf.PdfPTable(numColumns);

        public Table UseAllAvailableWidth() { _table.WidthPercentage = 100; return this; }
        public Table SetBorder(Border border) { _border = border; return this; }
        public Table SetMarginBottom(float margin) { _table.SpacingAfter = margin; return this; }
        public Table AddCell(Cell cell) { _cells.Add(cell); return this; }

        internal ItsPdf.PdfPTable ToPdf()
        {
            // Cells are appended on every call, so adding one Table to a document twice repeats
            // its rows, unlike iText 7.
            foreach (var cell in _cells) _table.AddCell(cell.ToPdf());
            // iText 4 drops an incomplete last row; pad it with borderless cells as iText 7 shows it.
            _table.DefaultCell.Border = Its.Rectangle.NO_BORDER;
            _table.CompleteRow();
            if (_border == null) return _table;
            // PdfPTable has no outer border of its own: wrap it in a one-cell table that draws it.
            var outer = new ItsPdf.PdfPTable(1) { WidthPercentage = _table.WidthPercentage, SpacingAfter = _table.SpacingAfter };
            outer.AddCell(new ItsPdf.PdfPCell(_table) { BorderWidth = _border.Width, Padding = 0 });
            return outer;
        }
    }
}

namespace iText.Layout
{
    using iText.Kernel.Pdf;
    using iText.Layout.Element;

    public class Document
    {
        private readonly Its.Document _document = new Its.Document(Its.PageSize.A4, 36, 36, 36, 36);

        public Document(PdfDocument pdfDoc)
        {
            ItsPdf.PdfWriter.GetInstance(_document, pdfDoc.Writer.Stream);
            _document.Open();
        }

        public Document Add(Table table) { _document.Add(table.ToPdf()); return this; }
        public Document Add(Paragraph paragraph) { _document.Add(paragraph.ToPdf(null)); return this; }
        public void Close() => _document.Close();
    }
}
