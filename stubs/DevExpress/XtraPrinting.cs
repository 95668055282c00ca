// Stands in for DevExpress (no registry serves it): XtraPrinting documents of text bricks, preview and print, on Windows Forms.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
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

        private Form MakePreviewForm()
        {
            Form form = new Form { Text = "Preview", Size = new Size(800, 900) };
            PrintPreviewControl preview = new PrintPreviewControl { Dock = DockStyle.Fill, Document = MakeDocument() };
            form.Controls.Add(preview);
            form.FormClosed += (s, e) => preview.Document.Dispose();
            return form;
        }

        // A document that draws the bricks page by page, each page showing its slice of the laid out bricks.
        private PrintDocument MakeDocument()
        {
            PrintDocument document = new PrintDocument();
            try
            {
                document.DefaultPageSettings.Margins = new Margins(50, 50, 50, 50);
            }
            catch (Exception)
            {
                // No printer settings here: the printing run gives its own margins.
            }
            int page = 0;
            document.BeginPrint += (s, e) => page = 0;
            document.PrintPage += (s, e) =>
            {
                float top = page * PageHeight;
                Graphics g = e.Graphics;
                g.SetClip(new RectangleF(e.MarginBounds.Left, e.MarginBounds.Top, ClientPageSize.Width, PageHeight));
                g.TranslateTransform(e.MarginBounds.Left, e.MarginBounds.Top - top);
                foreach (TextBrick brick in bricks)
                {
                    if (brick.Rect.Bottom > top && brick.Rect.Top < top + PageHeight)
                        DrawBrick(g, brick);
                }
                page++;
                e.HasMorePages = page * PageHeight < Bottom;
            };
            return document;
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

        // Adds a text brick below what was drawn before; rect's Y is relative to that point.
        // A brick that would cross a page end starts on the next page.
        public TextBrick DrawString(string text, RectangleF rect)
        {
            float pageHeight = ps.PageHeight;
            float y = ps.Bottom + rect.Y;
            float offset = y % pageHeight;
            if (rect.Height <= pageHeight && offset + rect.Height > pageHeight)
                y += pageHeight - offset;
            TextBrick brick = new TextBrick { Text = text, Rect = new RectangleF(rect.X, y, rect.Width, rect.Height), Font = Font };
            brick.StringFormat = StringFormat;
            brick.BackColor = BackColor;
            brick.BorderWidth = BorderWidth;
            ps.Bricks.Add(brick);
            return brick;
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
