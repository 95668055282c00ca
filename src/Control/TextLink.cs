/*
 * Prints one block of text as a printing link. CreateDocument builds nothing when the text is
 * empty. CreateDetail measures the text against the printable page width and draws it left-aligned
 * in a single full-width box, with a transparent background, no border and the default system
 * font.
 */
using System;
using torbetra.Common.ControlModel;
using DevExpress.XtraPrinting;
using System.Drawing;

namespace torbetra.Common.Control
{
    class TextLink : DevExpress.XtraPrinting.Link
    {
        internal string Text
        {
            get;
            set;
        }

        public TextLink(string text)
        {
            this.Text = text;
        }

        public override void CreateDocument(DevExpress.XtraPrinting.PrintingSystem ps)
        {
            if (this.Text == String.Empty)
                return;

            base.CreateDocument(ps);
        }

        protected override void CreateDetail(DevExpress.XtraPrinting.BrickGraphics graph)
        {
            base.CreateDetail(graph);

            // The page width is the width limit for measuring, so the returned height covers the
            // text wrapped to that width.
            SizeF size = graph.MeasureString(this.Text, (int)graph.ClientPageSize.Width);

            RectangleF TextBoxRect = new RectangleF(0, 0, graph.ClientPageSize.Width, size.Height);

            graph.StringFormat = new BrickStringFormat(StringAlignment.Near);
            graph.BackColor = Color.Transparent;
            graph.BorderWidth = 0;
            graph.Font = SystemFonts.DefaultFont;

            graph.DrawString(this.Text, TextBoxRect);
        }
    }
}
