// Stands in for DevExpress (no registry serves it): XtraPrinting documents of text bricks, preview and print, on Windows Forms.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraPrinting
{
    public class BrickStringFormat
    {
        public BrickStringFormat(StringAlignment alignment) => Value = new StringFormat { Alignment = alignment };

        public StringFormat Value { get; }
    }

    public class TextBrick
    {
        internal Color BackColor = Color.Transparent;
        internal float BorderWidth;

        public string Text { get; set; }
        public RectangleF Rect { get; set; }
        public Font Font { get; set; }
        public BrickStringFormat StringFormat { get; set; }
    }

    // The document: text bricks laid out down pages of ClientPageSize.
    public class PrintingSystem : Component
    {
        private readonly List<TextBrick> bricks = new List<TextBrick>();

        public IList<TextBrick> Bricks => bricks;

        // Page size less margins, in hundredths of an inch (letter paper with half-inch margins).
        public SizeF ClientPageSize { get; set; } = new SizeF(750, 1000);
        public float PageHeight => ClientPageSize.Height;

        // What a reader of the document sees: the bricks' text in order, a line each.
        public string Text => string.Join(Environment.NewLine, bricks.Select(b => b.Text));
        internal float Bottom => bricks.Count == 0 ? 0 : bricks.Max(b => b.Rect.Bottom);
        public void ShowPreview() => MakePreviewForm().Show();

        public void ShowPreviewDialog()
        {
            using (Form form = MakePreviewForm())
                form.ShowDialog();
        }

        public void Print()
        {
            using (PrintDocument document = MakeDocument())
                document.Print();
        }

        private int PageCount => Math.Max(1, (int)Math.Ceiling(Bottom / PageHeight));

        // A PrintPreviewControl over the document; with no printer installed (it needs one to lay out
        // pages and, on Mono, stops on a message box) the same pages drawn on a scrolling panel.
        private Form MakePreviewForm()
        {
            Form form = new Form { Text = "Preview", Size = new Size(850, 900) };
            if (PrinterSettings.InstalledPrinters.Count > 0)
            {
                PrintPreviewControl preview = new PrintPreviewControl { Dock = DockStyle.Fill, Document = MakeDocument() };
                form.FormClosed += (s, e) => preview.Document.Dispose();
                form.Controls.Add(preview);
                return form;
            }
            int pages = PageCount;
            Size page = new Size((int)ClientPageSize.Width + 100, (int)PageHeight + 100);
            Panel sheets = new Panel { Size = new Size(page.Width, pages * (page.Height + 10)), BackColor = Color.Gray };
            sheets.Paint += (s, e) =>
            {
                for (int i = 0; i < pages; i++)
                {
                    e.Graphics.FillRectangle(Brushes.White, 0, i * (page.Height + 10), page.Width, page.Height);
                    DrawPage(e.Graphics, i, new Point(50, i * (page.Height + 10) + 50));
                }
            };
            Panel scroller = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
            scroller.Controls.Add(sheets);
            form.Controls.Add(scroller);
            return form;
        }

        // A document that draws the bricks page by page.
        private PrintDocument MakeDocument()
        {
            PrintDocument document = new PrintDocument();
            document.DefaultPageSettings.Margins = new Margins(50, 50, 50, 50);
            int page = 0;
            document.BeginPrint += (s, e) => page = 0;
            document.PrintPage += (s, e) =>
            {
                DrawPage(e.Graphics, page++, e.MarginBounds.Location);
                e.HasMorePages = page < PageCount;
            };
            return document;
        }

        // Draws the bricks that fall on the page, the page's client area starting at origin.
        private void DrawPage(Graphics g, int page, Point origin)
        {
            float top = page * PageHeight;
            GraphicsState state = g.Save();
            g.SetClip(new RectangleF(origin.X, origin.Y, ClientPageSize.Width, PageHeight));
            g.TranslateTransform(origin.X, origin.Y - top);
            foreach (TextBrick brick in bricks)
            {
                if (brick.Rect.Bottom > top && brick.Rect.Top < top + PageHeight)
                    DrawBrick(g, brick);
            }
            g.Restore(state);
        }

        private static void DrawBrick(Graphics g, TextBrick brick)
        {
            if (brick.BackColor.A > 0)
            {
                using (Brush back = new SolidBrush(brick.BackColor))
                    g.FillRectangle(back, brick.Rect);
            }
            if (brick.BorderWidth > 0)
            {
                using (Pen pen = new Pen(Color.Black, brick.BorderWidth))
                    g.DrawRectangle(pen, brick.Rect.X, brick.Rect.Y, brick.Rect.Width, brick.Rect.Height);
            }
            StringFormat format = brick.StringFormat == null ? StringFormat.GenericDefault : brick.StringFormat.Value;
            g.DrawString(brick.Text ?? string.Empty, brick.Font ?? SystemFonts.DefaultFont, Brushes.Black, brick.Rect, format);
        }
    }

    public class BrickGraphics
    {
        private readonly PrintingSystem ps;

        internal BrickGraphics(PrintingSystem ps) => this.ps = ps;
        public SizeF ClientPageSize => ps.ClientPageSize;
        public BrickStringFormat StringFormat { get; set; } = new BrickStringFormat(StringAlignment.Near);
        public Color BackColor { get; set; } = Color.Transparent;
        public float BorderWidth { get; set; }
        public Font Font { get; set; } = SystemFonts.DefaultFont;

        // Measures in hundredths of an inch, the document's unit, wrapping words at the width.
        public SizeF MeasureString(string text, int width)
        {
            using (Bitmap bitmap = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.PageUnit = GraphicsUnit.Inch;
                g.PageScale = 0.01f;
                return g.MeasureString(text ?? string.Empty, Font, width, StringFormat.Value);
            }
        }

        // Adds the text below what was drawn before, a brick per line; rect's Y is relative to that
        // point. A line that would cross a page end starts on the next page.
        public TextBrick DrawString(string text, RectangleF rect)
        {
            float pageHeight = ps.PageHeight;
            float y = ps.Bottom + rect.Y;
            TextBrick first = null;
            foreach (string line in (text ?? string.Empty).Replace("\r\n", "\n").Split('\n'))
            {
                float height = MeasureString(line.Length == 0 ? " " : line, (int)rect.Width).Height;
                float offset = y % pageHeight;
                if (height <= pageHeight && offset + height > pageHeight)
                    y += pageHeight - offset;
                TextBrick brick = new TextBrick { Text = line, Rect = new RectangleF(rect.X, y, rect.Width, height), Font = Font };
                brick.StringFormat = StringFormat;
                brick.BackColor = BackColor;
                brick.BorderWidth = BorderWidth;
                ps.Bricks.Add(brick);
                first = first ?? brick;
                y += height;
            }
            return first;
        }
    }

    public class Link : Component
    {
        private bool created;

        public PrintingSystem PrintingSystem { get; set; }

        public virtual void CreateDocument(PrintingSystem ps)
        {
            PrintingSystem = ps;
            ps.Bricks.Clear();
            CreateDetail(new BrickGraphics(ps));
            created = true;
        }

        public void CreateDocument() => CreateDocument(PrintingSystem ?? new PrintingSystem());
        public void ShowPreview() => EnsureDocument().ShowPreview();
        public void ShowPreviewDialog() => EnsureDocument().ShowPreviewDialog();

        protected virtual void CreateDetail(BrickGraphics graph)
        {
        }

        private PrintingSystem EnsureDocument()
        {
            if (!created)
                CreateDocument();
            if (PrintingSystem == null)
                PrintingSystem = new PrintingSystem();
            return PrintingSystem;
        }
    }
}
